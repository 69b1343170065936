/*
 * Serves MsMemberLoginRecord entries through the data-view base with AllowInsert and AllowUpdate
 * overridden to false. This switches off inserting and updating these records through the
 * inherited endpoints.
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
    public class MsMemberloginRecordController : DataviewApiController<MsMemberLoginRecord>
    {
        /// <summary>
        /// 允许插入数据
        /// </summary>
        public override bool AllowInsert { get; set; } = false;

        /// <summary>
        /// 允许更新数据  
        /// </summary>
        public override bool AllowUpdate { get; set; } = false;
    }
}
