/*
 * Exposes the inherited data-view endpoints for Region entities, listed in the MsApi group and
 * marked with the MsOperate attribute.
 */
using CALNELIA.AppCore.Dataview;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Furion.DynamicApiController;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Filters;
using CALNELIA.AppMs.Entity;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    [MsOperate]
    [ApiDescriptionSettings("MsApi")]
    public class MsRegionController : DataviewApiController<Region>
    {
    }
}
