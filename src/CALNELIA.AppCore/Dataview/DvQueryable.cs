/*
 * Builds one query against DataviewService, which runs it and casts each row to T. Every setter
 * returns the same instance so calls chain; a field set twice keeps its last value, and child
 * lists load only after OnlyMainView(false).
 */
namespace CALNELIA.AppCore.Dataview;

/// <summary>数据视图查询，条件为相等并以 AND 连接</summary>
public class DvQueryable<T>
{
    private readonly DataviewService DvService;

    private readonly Dictionary<string, object?> Conditions = new Dictionary<string, object?>();

    private bool MainViewOnly = true;

    public DvQueryable(DataviewService dvService)
    {
        DvService = dvService;
    }

    public DvQueryable<T> OnlyMainView(bool onlyMainView)
    {
        MainViewOnly = onlyMainView;
        return this;
    }

    public DvQueryable<T> SetPrimaryKeyValue(object value) => Where("Id", Convert.ToInt64(value));

    public DvQueryable<T> Where(string field, object? value)
    {
        Conditions[field] = value;
        return this;
    }

    public List<T> ToList() => DvService.Query(typeof(T), Conditions, MainViewOnly).Cast<T>().ToList();

    /// <summary>
    /// Still loads every matching row before taking the first.
    /// </summary>
    public T? First() => ToList().FirstOrDefault();
}
