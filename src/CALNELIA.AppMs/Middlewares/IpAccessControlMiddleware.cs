/*
 * Adds a middleware that asks IIpAccessControlService about the client IP on each request. Allowed
 * requests pass on; the rest get 403 and a failed ApiResult body, and later middleware is never
 * called.
 */
using CALNELIA.AppCore.ApiResult;
using CALNELIA.AppMs.Services;

namespace CALNELIA.AppMs.Middlewares;

/// <summary>IP 访问控制中间件：不允许的客户端 IP 回应 403</summary>
public static class IpAccessControlMiddleware
{
    public static void UseIpAccessControlMiddleware(this IApplicationBuilder builder)
    {
        builder.Use(async (context, next) =>
        {
            if (context.RequestServices.GetRequiredService<IIpAccessControlService>().IsAllowed(context.Connection.RemoteIpAddress?.ToString()))
            {
                await next(context);
                return;
            }
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            await context.Response.WriteAsJsonAsync(ApiResult<object>.Fail("IP禁止访问", context.Response.StatusCode));
        });
    }
}
