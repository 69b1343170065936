/*
 * Guards member deletion. Once registered as a data-view delete filter, DeleteHandler inspects the
 * list of MsMemberDV rows passed to it and throws if any of them is a super member; otherwise it
 * completes at once.
 */
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppCore.Dataview.Extras;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Entity;
using CALNELIA.AppMs.Services;
using SqlSugar;

namespace CALNELIA.AppMs.SingleApp.Filters
{
    /// <summary>
    /// 成员数据视图扩展
    /// </summary>
    public class MsMemberDvDeleteFilter : IDvDeleteFilter<MsMemberDV>
    {
        private readonly DataviewService DvService;

        private readonly IMsMemberService MemberService;

        public MsMemberDvDeleteFilter(DataviewService service, IMsMemberService msMemberService)
        {
            DvService = service;
            MemberService = msMemberService;
        }

        public Task DeleteHandler(List<MsMemberDV> result, ISqlSugarClient dbClient)
        {
            // With rows whose IsSuper values are 0, 1 and 0, the single 1 is enough to throw.
            if (result.Any(item => item.IsSuper == 1))
            {
                throw new Exception("超管不允许删除！");
            }
            return Task.CompletedTask;
        }
    }
}
