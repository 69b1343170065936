/*
 * Writes an operate-log row after each non-GET action that carries this attribute on its class,
 * its method or both. When several apply, only the last one in the endpoint metadata writes. The
 * member id comes from the cookie user and is null when no one is signed in.
 */
using CALNELIA.AppCore.Authentication;
using CALNELIA.AppMs.Bos;
using CALNELIA.AppMs.Entity;
using CALNELIA.AppMs.Services;
using Microsoft.AspNetCore.Mvc.Filters;

namespace CALNELIA.AppMs.Filters;

/// <summary>操作日志：非 GET 动作后由最后一个标注记录</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class MsOperateAttribute : ActionFilterAttribute
{
    private readonly string Name;

    public MsOperateAttribute(string name = "")
    {
        Name = name;
    }

    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        await next();
        List<MsOperateAttribute> operates = context.ActionDescriptor.EndpointMetadata.OfType<MsOperateAttribute>().ToList();
        if (HttpMethods.IsGet(context.HttpContext.Request.Method) || operates.Last() != this)
        {
            return;
        }
        // Non-empty names are joined with hyphens; for example, "Member" on the class and "Reset"
        // on the method give "Member-Reset". With no names, the action name is used.
        string name = string.Join("-", operates.Select(item => item.Name).Where(item => item != ""));
        IServiceProvider services = context.HttpContext.RequestServices;
        services.GetRequiredService<IOperateLogService>().Record(new MsOperateLog()
        {
            MemberId = services.GetRequiredService<IAuthenticationServiceProvider>().GetAuthUser<AuthUserBO>()?.Id,
            Name = name == "" ? (string)context.RouteData.Values["action"]! : name,
            Path = context.HttpContext.Request.Path,
            Ip = context.HttpContext.Connection.RemoteIpAddress?.ToString(),
            CreateTime = DateTime.Now
        });
    }
}
