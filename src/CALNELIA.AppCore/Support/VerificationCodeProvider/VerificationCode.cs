using System.Reflection;
using CALNELIA.AppCore.ApiResult;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Caching.Memory;

namespace CALNELIA.AppCore.Support.VerificationCodeProvider;

/// <summary>校验验证码：参数中名为 field 的属性须等于按场景和客户端 IP 保存的验证码，校验后即失效</summary>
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
        bool valid = code != null && cache.TryGetValue(key, out string? kept) && kept == code.ToString();
        cache.Remove(key);
        if (!valid)
        {
            Oops.Bah("验证码错误");
        }
    }
}

/// <summary>验证码接口：api/verification-code/get?scene=Login，验证码以文本返回</summary>
[AllowAnonymous]
public class VerificationCodeController : IDynamicApiController
{
    private readonly IMemoryCache Cache;

    private readonly IHttpContextAccessor HttpContextAccessor;

    public VerificationCodeController(IMemoryCache cache, IHttpContextAccessor httpContextAccessor)
    {
        Cache = cache;
        HttpContextAccessor = httpContextAccessor;
    }

    [HttpGet]
    public ApiResult<string> Get(string scene)
    {
        string code = Random.Shared.Next(10000).ToString("D4");
        Cache.Set(OpenVerificationCodeAttribute.CacheKey(scene, HttpContextAccessor.HttpContext!), code, TimeSpan.FromMinutes(5));
        return ApiResult<string>.OK(code);
    }
}
