/*
 * Signs a user in with a cookie whose only claim holds the whole user object as JSON, and reads it
 * back by deserializing that claim into the type the caller asks for. The current request is
 * reached through IHttpContextAccessor, so these calls belong inside a request.
 */
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;

namespace CALNELIA.AppCore.Authentication;

/// <summary>认证服务：登录、取得登录用户、登出</summary>
public interface IAuthenticationServiceProvider
{
    Task SignIn<T>(T user);

    T? GetAuthUser<T>() where T : class;

    Task Logout(string? token);
}

/// <summary>Cookie 认证：用户以 JSON 存于一个 UserData 声明</summary>
public class CookieAuthenticationServiceProvider : IAuthenticationServiceProvider
{
    private readonly IHttpContextAccessor HttpContextAccessor;

    public CookieAuthenticationServiceProvider(IHttpContextAccessor httpContextAccessor)
    {
        HttpContextAccessor = httpContextAccessor;
    }

    public Task SignIn<T>(T user)
    {
        ClaimsIdentity identity = new ClaimsIdentity([new Claim(ClaimTypes.UserData, JsonSerializer.Serialize(user))], CookieAuthenticationDefaults.AuthenticationScheme);
        // SignInAsync with no scheme named uses the default scheme, which Program sets to cookies.
        return HttpContextAccessor.HttpContext!.SignInAsync(new ClaimsPrincipal(identity));
    }

    public T? GetAuthUser<T>() where T : class
    {
        string? data = HttpContextAccessor.HttpContext?.User.FindFirstValue(ClaimTypes.UserData);
        // No request, no cookie or no UserData claim gives null; otherwise JSON property names
        // decide which fields of T are filled.
        return data == null ? null : JsonSerializer.Deserialize<T>(data);
    }

    public Task Logout(string? token) => HttpContextAccessor.HttpContext!.SignOutAsync();
}
