/*
 * Serves the MsDeptDV data view through the generic data-view controller, grouped as MsApi and
 * marked MsOperate, and adds no members of its own.
 */
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Filters;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    [MsOperate]
    [ApiDescriptionSettings("MsApi")]
    public class MsDeptController : DataviewApiController<MsDeptDV>
    {
    }
}
