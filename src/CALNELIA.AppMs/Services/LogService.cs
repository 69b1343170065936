/*
 * Adds login records and operate-log rows through DataviewService. A login counts as successful
 * exactly when no error text is passed: Record("admin", ip, null) stores Success 1, and any error
 * text stores 0 along with the text.
 */
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Entity;

namespace CALNELIA.AppMs.Services;

/// <summary>登录日志</summary>
public interface ILoginLogService
{
    void Record(string account, string? ip, string? error);
}

public class LoginLogServiceImpl : ILoginLogService
{
    private readonly DataviewService DvService;

    public LoginLogServiceImpl(DataviewService dvService)
    {
        DvService = dvService;
    }

    public void Record(string account, string? ip, string? error)
    {
        DvService.SaveData(new MsMemberLoginRecord() { Account = account, Ip = ip, Success = error == null ? 1 : 0, Message = error, CreateTime = DateTime.Now });
    }
}

/// <summary>操作日志</summary>
public interface IOperateLogService
{
    void Record(MsOperateLog log);
}

public class OperateLogServiceImpl : IOperateLogService
{
    private readonly DataviewService DvService;

    public OperateLogServiceImpl(DataviewService dvService)
    {
        DvService = dvService;
    }

    public void Record(MsOperateLog log)
    {
        // A log with a non-zero Id would update that row instead of adding a new one.
        DvService.SaveData(log);
    }
}
