/*
 * Gives any view type T generic query, save and delete endpoints that pass all work to
 * DataviewService, resolved from the request's services on each use. Save treats a missing, empty
 * or 0 Id as an insert and anything else as an update, and a subclass can override AllowInsert or
 * AllowUpdate to refuse either.
 */
using CALNELIA.AppCore.ApiResult;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;

namespace CALNELIA.AppCore.Dataview;

/// <summary>数据视图接口：查询、保存、删除</summary>
public class DataviewApiController<T> : ControllerBase, IDynamicApiController where T : class
{
    public virtual bool AllowInsert { get; set; } = true;

    public virtual bool AllowUpdate { get; set; } = true;

    protected DataviewService DvService => HttpContext.RequestServices.GetRequiredService<DataviewService>();

    [HttpGet]
    public ApiResult<List<T>> Query() => ApiResult<List<T>>.OK(DvService.Queryable<T>().ToList());

    [HttpPost]
    public virtual ApiResult<long> Save(Dictionary<string, object> data)
    {
        bool insert = DvService.GetPrimaryKeyValue(typeof(T), data) == null;
        if (insert ? !AllowInsert : !AllowUpdate)
        {
            return ApiResult<long>.Fail(insert ? "不允许新增数据" : "不允许修改数据");
        }
        return ApiResult<long>.OK(DvService.SaveData(DvService.ToData<T>(data)));
    }

    [HttpPost]
    public async Task<ApiResult<object>> Delete(List<long> ids)
    {
        await DvService.Delete<T>(ids);
        return ApiResult<object>.OK();
    }
}
