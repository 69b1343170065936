/*
 * Exposes the inherited data-view endpoints for the MsMenuDV view, ordered at 90 within the MsApi
 * group.
 */
using Furion.DynamicApiController;
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Filters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    [MsOperate]
    [ApiDescriptionSettings("MsApi", Order = 90)]
    public class MsMenuController : DataviewApiController<MsMenuDV>
    {
    }
}
