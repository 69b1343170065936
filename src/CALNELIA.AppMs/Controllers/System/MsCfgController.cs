/*
 * Publishes the base data-view API for MsCfg entities, listed in the MsApi group and carrying the
 * MsOperate attribute.
 */
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Filters;
using CALNELIA.AppMs.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Furion.DynamicApiController;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    [MsOperate]
    [ApiDescriptionSettings("MsApi")]
    public class MsCfgController : DataviewApiController<MsCfg>
    {
    }
}
