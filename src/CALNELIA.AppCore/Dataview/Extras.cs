/*
 * Lets registered delete filters see rows before DataviewService removes them. AddMkDvFilter
 * registers a filter class as a singleton under each interface it implements.
 */
using SqlSugar;

namespace CALNELIA.AppCore.Dataview.Extras;

/// <summary>数据视图删除过滤器，抛出异常即阻止删除</summary>
public interface IDvDeleteFilter<T>
{
    Task DeleteHandler(List<T> result, ISqlSugarClient dbClient);
}

public static class DvFilterExtensions
{
    public static void AddMkDvFilter<TFilter>(this IServiceCollection services) where TFilter : class
    {
        foreach (Type type in typeof(TFilter).GetInterfaces())
        {
            services.AddSingleton(type, typeof(TFilter));
        }
    }
}
