/*
 * Stores view classes in SQLite tables by reflection, building SQL as strings run through SqlSugar
 * with named parameters. Columns are all properties except Id and those marked ForeignKey; each
 * ForeignKey property is a list of child rows whose named column holds the parent's Id. InitTables
 * must run before the other methods, as Program does at startup.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.Text.Json;
using CALNELIA.AppCore.Dataview.Extras;
using SqlSugar;

namespace CALNELIA.AppCore.Dataview;

/// <summary>数据视图服务：表名为类名去掉 DV</summary>
public class DataviewService
{
    private readonly ISqlSugarClient Db;

    private readonly IServiceProvider Services;

    public DataviewService(ISqlSugarClient db, IServiceProvider services)
    {
        Db = db;
        Services = services;
    }

    /// <summary>
    /// Example: MsMemberDV gives "MsMember" with its quotes, while Region stays "Region".
    /// </summary>
    private static string TableName(Type type) => "\"" + (type.Name.EndsWith("DV") ? type.Name[..^2] : type.Name) + "\"";

    private static string? ForeignKey(PropertyInfo property) => property.GetCustomAttribute<ForeignKeyAttribute>()?.Name;

    private static IEnumerable<PropertyInfo> Columns(Type type) => type.GetProperties().Where(p => p.Name != "Id" && ForeignKey(p) == null);

    private static IEnumerable<PropertyInfo> SubViews(Type type) => type.GetProperties().Where(p => ForeignKey(p) != null);

    public void InitTables(IEnumerable<Type> types)
    {
        foreach (Type type in types)
        {
            string columns = string.Concat(Columns(type).Select(p => $", \"{p.Name}\""));
            Db.ExecuteCommand($"CREATE TABLE IF NOT EXISTS {TableName(type)} (\"Id\" INTEGER PRIMARY KEY AUTOINCREMENT{columns})");
        }
    }

    /// <summary>
    /// Keys match case-insensitively, so "id" from camel-cased JSON finds Id. A missing key gives
    /// the default pair, whose Value is null.
    /// </summary>
    public object? GetMapValue(Dictionary<string, object> data, string key) => data.FirstOrDefault(item => item.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value;

    public string? GetPrimaryKeyValue(Type type, Dictionary<string, object> data)
    {
        string? value = GetMapValue(data, "Id")?.ToString();
        // Example: {"id": 5} gives "5", while a missing Id, "" or 0 give null, which callers read
        // as a new row.
        return string.IsNullOrEmpty(value) || value == "0" ? null : value;
    }

    public T ToData<T>(Dictionary<string, object> data) => JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(data), JsonSerializerOptions.Web)!;

    public long SaveData(object data)
    {
        Type type = data.GetType();
        long id = Convert.ToInt64(type.GetProperty("Id")!.GetValue(data) ?? 0L);
        // Only non-null properties are written, so an update leaves the columns of null properties
        // as they are.
        Dictionary<string, object?> values = Columns(type).Where(p => p.GetValue(data) != null).ToDictionary(p => p.Name, p => p.GetValue(data));
        if (id == 0)
        {
            string names = string.Join(", ", values.Keys.Select(k => $"\"{k}\""));
            id = Db.ExecuteScalar<long>($"INSERT INTO {TableName(type)} ({names}) VALUES ({string.Join(", ", values.Keys.Select(k => "@" + k))}); SELECT last_insert_rowid()", values);
        }
        else if (values.Count > 0)
        {
            string sets = string.Join(", ", values.Keys.Select(k => $"\"{k}\" = @{k}"));
            // Id is added after the SET list is built, so it only selects the row and is never
            // assigned.
            values["Id"] = id;
            Db.ExecuteCommand($"UPDATE {TableName(type)} SET {sets} WHERE \"Id\" = @Id", values);
        }
        foreach (PropertyInfo subView in SubViews(type))
        {
            // A null list leaves that parent's children untouched, while an empty list deletes
            // them all.
            if (subView.GetValue(data) is IList rows)
            {
                Type subType = subView.PropertyType.GetGenericArguments()[0];
                Db.ExecuteCommand($"DELETE FROM {TableName(subType)} WHERE \"{ForeignKey(subView)}\" = @id", new { id });
                foreach (object row in rows)
                {
                    // Old children were all deleted above. Clearing Id makes the recursive call
                    // insert each posted row anew, so child ids change on every save. The foreign
                    // key takes the parent id, which for a new parent is the one just generated.
                    subType.GetProperty("Id")!.SetValue(row, null);
                    subType.GetProperty(ForeignKey(subView)!)!.SetValue(row, id);
                    SaveData(row);
                }
            }
        }
        return id;
    }

    public DvQueryable<T> Queryable<T>() => new DvQueryable<T>(this);

    public List<object> Query(Type type, Dictionary<string, object?> conditions, bool onlyMainView)
    {
        // Example: {Account: "admin"} gives WHERE "Account" = @Account. No conditions select every
        // row, and a null value matches nothing, since = NULL is never true in SQL.
        string where = conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions.Keys.Select(k => $"\"{k}\" = @{k}"));
        List<object> rows = Db.SqlQuery(type, $"SELECT * FROM {TableName(type)}{where}", conditions);
        // Child queries pass true, so only one level of children is loaded.
        foreach (PropertyInfo subView in onlyMainView ? [] : SubViews(type))
        {
            foreach (object row in rows)
            {
                IList list = (IList)Activator.CreateInstance(subView.PropertyType)!;
                Dictionary<string, object?> foreignKey = new Dictionary<string, object?>() { [ForeignKey(subView)!] = type.GetProperty("Id")!.GetValue(row) };
                Query(subView.PropertyType.GetGenericArguments()[0], foreignKey, true).ForEach(item => list.Add(item));
                subView.SetValue(row, list);
            }
        }
        return rows;
    }

    public async Task Delete<T>(List<long> ids)
    {
        // Rows are loaded one id at a time before anything is removed, so a filter that throws
        // ends the method before any DELETE runs.
        List<T> rows = ids.SelectMany(id => Queryable<T>().SetPrimaryKeyValue(id).ToList()).ToList();
        foreach (IDvDeleteFilter<T> filter in Services.GetServices<IDvDeleteFilter<T>>())
        {
            await filter.DeleteHandler(rows, Db);
        }
        Db.ExecuteCommand($"DELETE FROM {TableName(typeof(T))} WHERE \"Id\" IN @ids", new { ids });
        foreach (PropertyInfo subView in SubViews(typeof(T)))
        {
            // Only direct children are removed, matched by foreign key against the same ids.
            Db.ExecuteCommand($"DELETE FROM {TableName(subView.PropertyType.GetGenericArguments()[0])} WHERE \"{ForeignKey(subView)}\" IN @ids", new { ids });
        }
    }
}
