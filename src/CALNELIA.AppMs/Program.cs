/*
 * Configures and starts the web app. Controllers require sign-in by default, dynamic API routes
 * are added, cookie auth answers 401 instead of redirecting, and the SqlSugar client,
 * DataviewService and providers are singletons. Before serving, it creates a table for each class
 * in the entity and dataview namespaces and adds an admin super user when none exists. Exceptions
 * become ApiResult JSON, with 400 for friendly exceptions and 500 otherwise.
 */
using CALNELIA.AppCore.ApiResult;
using CALNELIA.AppCore.Authentication;
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppCore.Support.StorageProvider;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.SingleApp;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc.Authorization;
using SqlSugar;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers(options =>
{
    // Every action needs an authenticated user unless it allows anonymous access, as
    // VerificationCodeController does.
    options.Filters.Add(new AuthorizeFilter());
    options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
}).AddJsonOptions(options => options.JsonSerializerOptions.IncludeFields = true).AddDynamicApiControllers();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie(options => options.Events.OnRedirectToLogin = context =>
{
    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
    return Task.CompletedTask;
});
builder.Services.AddHttpContextAccessor();
builder.Services.AddMemoryCache();
// All requests share one client, built from the Default connection string.
builder.Services.AddSingleton<ISqlSugarClient>(services => new SqlSugarClient(services.GetRequiredService<IConfiguration>().GetConnectionString("Default")!));
builder.Services.AddSingleton<DataviewService>();
builder.Services.AddSingleton<IAuthenticationServiceProvider, CookieAuthenticationServiceProvider>();
builder.Services.AddSingleton<AbsStorageProvider, LocalStorageProvider>();
builder.Services.AddMKMsSingleApp();

WebApplication app = builder.Build();

// 建表；没有超管时建立无密码的 admin
DataviewService dvService = app.Services.GetRequiredService<DataviewService>();
dvService.InitTables(typeof(Program).Assembly.GetTypes().Where(type => type.Namespace is "CALNELIA.AppMs.Entity" or "CALNELIA.AppMs.Dataviews"));
if (dvService.Queryable<MsMemberDV>().Where("IsSuper", 1).First() == null)
{
    // The admin gets no Password, and a null stored password never equals the given one in
    // LoginServiceImpl, so this account cannot sign in until its password is reset.
    dvService.SaveData(new MsMemberDV() { Account = "admin", Name = "admin", Email = app.Configuration["MsApp:SuperAdminEmail"], Valid = 1, IsSuper = 1 });
}

app.UseExceptionHandler(handler => handler.Run(async context =>
{
    Exception? error = context.Features.Get<IExceptionHandlerFeature>()?.Error;
    context.Response.StatusCode = error is AppFriendlyException ? StatusCodes.Status400BadRequest : StatusCodes.Status500InternalServerError;
    await context.Response.WriteAsJsonAsync(ApiResult<object>.Fail(error?.Message ?? "", context.Response.StatusCode));
}));
app.UseMKMsSingleApp();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();
