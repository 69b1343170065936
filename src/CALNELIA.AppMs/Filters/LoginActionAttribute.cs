/*
 * Records each login attempt on marked actions after the action runs. The account comes from the
 * LoginUserVO argument and the IP from the connection, and any exception message marks the attempt
 * as failed.
 */
using CALNELIA.AppMs.Services;
using CALNELIA.AppMs.SingleApp.Vos;
using Microsoft.AspNetCore.Mvc.Filters;

namespace CALNELIA.AppMs.Filters;

/// <summary>登录日志：登录动作执行后记录帐号、IP 及失败原因</summary>
public class LoginActionAttribute : ActionFilterAttribute
{
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        ActionExecutedContext executed = await next();
        LoginUserVO? loginUser = context.ActionArguments.Values.OfType<LoginUserVO>().FirstOrDefault();
        context.HttpContext.RequestServices.GetRequiredService<ILoginLogService>()
            .Record(loginUser?.Account ?? "", context.HttpContext.Connection.RemoteIpAddress?.ToString(), executed.Exception?.Message);
    }
}
