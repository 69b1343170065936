/*
 * Runs as a Furion job that deletes operate-log and login-record rows with a CreateTime earlier
 * than LogKeepDays before now. With the default of 90, a run at noon removes rows created before
 * noon 90 days earlier.
 */
using CALNELIA.AppMs.Entity;
using Furion.Schedule;
using Microsoft.Extensions.Options;
using SqlSugar;

namespace CALNELIA.AppMs.Jobs;

/// <summary>清除早于 LogKeepDays 天的操作日志与登录记录</summary>
public class LogClear : IJob
{
    private readonly ISqlSugarClient Db;

    private readonly MsAppOptions Options;

    public LogClear(ISqlSugarClient db, IOptions<MsAppOptions> options)
    {
        Db = db;
        Options = options.Value;
    }

    public Task ExecuteAsync(CancellationToken stoppingToken)
    {
        DateTime before = DateTime.Now.AddDays(-Options.LogKeepDays);
        foreach (string table in new[] { nameof(MsOperateLog), nameof(MsMemberLoginRecord) })
        {
            Db.ExecuteCommand($"DELETE FROM \"{table}\" WHERE \"CreateTime\" < @before", new { before });
        }
        return Task.CompletedTask;
    }
}
