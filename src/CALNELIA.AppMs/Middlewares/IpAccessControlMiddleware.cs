using CALNELIA.AppCore.ApiResult;
using CALNELIA.AppMs.Services;

namespace CALNELIA.AppMs.Middlewares;

/// <summary>IP 访问控制：不允许的客户端 IP 回应 403</summary>
public class IpAccessControlMiddleware
{
    private readonly RequestDelegate Next;

    public IpAccessControlMiddleware(RequestDelegate next)
    {
        Next = next;
    }

    public async Task InvokeAsync(HttpContext context, IIpAccessControlService ipAccessControlService)
    {
        if (ipAccessControlService.IsAllowed(context.Connection.RemoteIpAddress?.ToString()))
        {
            await Next(context);
            return;
        }
        context.Response.StatusCode = StatusCodes.Status403Forbidden;
        await context.Response.WriteAsJsonAsync(ApiResult<object>.Fail("IP禁止访问", 403));
    }
}

public static class IpAccessControlMiddlewareExtensions
{
    public static void UseIpAccessControlMiddleware(this IApplicationBuilder builder)
    {
        builder.UseMiddleware<IpAccessControlMiddleware>();
    }
}
