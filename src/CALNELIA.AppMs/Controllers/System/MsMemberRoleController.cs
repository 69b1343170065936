/*
 * Exposes the inherited data-view endpoints for the MsMemberRoleDV view under MsApi, with the
 * MsOperate attribute.
 */
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Filters;
using Microsoft.AspNetCore.Mvc;
using Furion.DynamicApiController;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    [MsOperate]
    [ApiDescriptionSettings("MsApi")]
    public class MsMemberRoleController : DataviewApiController<MsMemberRoleDV>
    {
    }
}
