// 替身：代替 SqlSugar ORM，经 Dapper 在 SQLite 上执行 SQL
using Dapper;
using Microsoft.Data.Sqlite;

namespace SqlSugar;

/// <summary>数据库客户端</summary>
public interface ISqlSugarClient
{
    List<object> SqlQuery(Type type, string sql, object? param = null);

    T ExecuteScalar<T>(string sql, object? param = null);

    int ExecuteCommand(string sql, object? param = null);
}

public class SqlSugarClient : ISqlSugarClient
{
    private readonly string ConnectionString;

    /// <summary>
    /// This stub takes a plain SQLite connection string, while SqlSugar's client is built from a
    /// ConnectionConfig.
    /// </summary>
    public SqlSugarClient(string connectionString)
    {
        ConnectionString = connectionString;
    }

    public List<object> SqlQuery(Type type, string sql, object? param = null)
    {
        using SqliteConnection connection = new SqliteConnection(ConnectionString);
        return connection.Query(type, sql, param).ToList();
    }

    public T ExecuteScalar<T>(string sql, object? param = null)
    {
        using SqliteConnection connection = new SqliteConnection(ConnectionString);
        return connection.ExecuteScalar<T>(sql, param)!;
    }

    public int ExecuteCommand(string sql, object? param = null)
    {
        using SqliteConnection connection = new SqliteConnection(ConnectionString);
        return connection.Execute(sql, param);
    }
}
