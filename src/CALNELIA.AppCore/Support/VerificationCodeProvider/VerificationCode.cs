/*
 * Issues four-digit codes and checks them on marked actions, keyed in the memory cache by scene
 * and client IP. Get stores a code for five minutes and returns it. The attribute then reads a
 * property named Field from the action's arguments and compares it with the stored code, removing
 * the code on every check, so each code allows one attempt.
 */
using System.Reflection;
using CALNELIA.AppCore.ApiResult;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Caching.Memory;

namespace CALNELIA.AppCore.Support.VerificationCodeProvider;

/// <summary>校验验证码，用后即失效</summary>
public class OpenVerificationCodeAttribute : ActionFilterAttribute
{
    private readonly string Scene;

    private readonly string Field;

    public OpenVerificationCodeAttribute(string scene, string field)
    {
        Scene = scene;
        Field = field;
    }

    public static string CacheKey(string scene, HttpContext context) => $"VerificationCode:{scene}:{context.Connection.RemoteIpAddress}";

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        IMemoryCache cache = context.HttpContext.RequestServices.GetRequiredService<IMemoryCache>();
        string key = CacheKey(Scene, context.HttpContext);
        object? code = context.ActionArguments.Values
            .Select(argument => argument?.GetType().GetProperty(Field, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance)?.GetValue(argument))
            .FirstOrDefault(value => value != null);
        // The code is taken from the first argument with a non-null value for that property. A
        // missing value, an expired entry and a mismatch all fail alike.
        bool valid = code != null && cache.TryGetValue(key, out string? kept) && kept == code.ToString();
        cache.Remove(key);
        if (!valid)
        {
            throw Oops.Bah("验证码错误");
        }
    }
}

/// <summary>取得验证码（以文本返回）</summary>
[AllowAnonymous]
public class VerificationCodeController : ControllerBase, IDynamicApiController
{
    [HttpGet]
    public ApiResult<string> Get(string scene, [FromServices] IMemoryCache cache)
    {
        // Next(10000) gives 0 to 9999, padded to four digits; for example, 42 becomes "0042".
        string code = Random.Shared.Next(10000).ToString("D4");
        cache.Set(OpenVerificationCodeAttribute.CacheKey(scene, HttpContext), code, TimeSpan.FromMinutes(5));
        return ApiResult<string>.OK(code);
    }
}
