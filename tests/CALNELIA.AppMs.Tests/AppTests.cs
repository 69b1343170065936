/*
 * Integration tests that host the whole app in memory through WebApplicationFactory, giving each
 * test its own temporary SQLite file and a RecordingEmailProvider in place of the real mail
 * sender. The helpers send JSON requests and read the "data" or "message" field of the reply. They
 * fetch verification codes from the API, then log in by resetting a password and reading the new
 * one from the recorded mail. The shared Client carries the login from one request to the next, so
 * calls made after LoginAdmin run as admin.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppCore.Support.EmailProvider;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Entity;
using CALNELIA.AppMs.Enums;
using CALNELIA.AppMs.Jobs;
using CALNELIA.AppMs.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace CALNELIA.AppMs.Tests;

/// <summary>记录邮件：收件人与正文</summary>
public class RecordingEmailProvider : AbsEmailProvider
{
    /// <summary>
    /// Each entry is the recipient directly followed by the body, with no separator, so tests match
    /// the address with StartsWith and cut the password out with LastPassword.
    /// </summary>
    public List<string> Sent { get; } = new List<string>();

    public override Task Send(string to, string subject, string body)
    {
        Sent.Add(to + body);
        return Task.CompletedTask;
    }
}

/// <summary>每个测试一个临时数据库</summary>
public class AppTests
{
    /// <summary>
    /// xUnit builds a new AppTests for every test, so each test starts with an empty mail list and
    /// a fresh database.
    /// </summary>
    private readonly RecordingEmailProvider Mails = new RecordingEmailProvider();

    private readonly WebApplicationFactory<Program> Factory;

    private readonly HttpClient Client;

    public AppTests()
    {
        // GetTempFileName creates a new empty file, so every test gets its own database. The mail
        // singleton is added in ConfigureTestServices, after the app's own registrations, so
        // GetRequiredService resolves to Mails.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
            .UseSetting("ConnectionStrings:Default", "Data Source=" + Path.GetTempFileName())
            .ConfigureTestServices(services => services.AddSingleton<AbsEmailProvider>(Mails)));
        Client = Factory.CreateClient();
    }

    private DataviewService DvService => Factory.Services.GetRequiredService<DataviewService>();

    /// <summary>
    /// Splits the newest mail on the full-width colon and takes the second piece; for a body of
    /// "text：secret" this gives "secret".
    /// </summary>
    private string LastPassword => Mails.Sent.Last().Split('：')[1];

    /// <summary>
    /// A null body sends a GET, anything else a JSON POST. The reply is parsed as JSON whatever its
    /// status, so checks on 401 or 403 call Client directly instead.
    /// </summary>
    private async Task<JsonElement> Send(string url, object? body = null)
    {
        HttpResponseMessage response = body == null ? await Client.GetAsync(url) : await Client.PostAsJsonAsync(url, body);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    private async Task<JsonElement> Data(string url, object? body = null) => (await Send(url, body)).GetProperty("data");

    private async Task<string?> Message(string url, object body) => (await Send(url, body)).GetProperty("message").GetString();

    /// <summary>
    /// The password goes over the wire as the uppercase hex MD5 of its UTF-8 bytes. When no code is
    /// passed, a fresh Login code is fetched before the request is sent.
    /// </summary>
    private async Task<string?> Login(string account, string password, string? code = null) => await Message("api/ms-login/login",
        new { account, password = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(password))), vCode = code ?? await Code("Login") });

    /// <summary>
    /// The endpoint returns the code itself in "data", so tests can send it straight back.
    /// </summary>
    private async Task<string> Code(string scene) => (await Data("api/verification-code/get?scene=" + scene)).GetString()!;

    private async Task<string?> ModifyPassword(string account) => await Message("api/ms-login/modify-password", new { account, vCode = await Code("ModifyPassword") });

    /// <summary>
    /// Relies on a seeded admin account: resetting the password mails a new one, which is then used
    /// to log in.
    /// </summary>
    private async Task LoginAdmin()
    {
        await ModifyPassword("admin");
        await Login("admin", LastPassword);
    }

    [Fact]
    public async Task ModifyPasswordLoginInfoLogout()
    {
        Assert.Equal("成员不存在", await ModifyPassword("nobody"));
        // The reset must produce exactly one mail, addressed to admin@localhost.
        await ModifyPassword("admin");
        Assert.StartsWith("admin@localhost", Mails.Sent.Single());
        string code = await Code("Login");
        Assert.Equal("帐号或密码错误", await Login("admin", "wrong", code));
        // The code was already used by the failed attempt above, so even the right password is
        // refused; codes work for one attempt only.
        Assert.Equal("验证码错误", await Login("admin", LastPassword, code));
        Assert.Equal("OK", await Login("admin", LastPassword));
        Assert.Equal("admin", (await Data("api/ms-login/get-login-info")).GetProperty("account").GetString());
        await Send("api/ms-login/logout");
        Assert.Equal(HttpStatusCode.Unauthorized, (await Client.GetAsync("api/ms-login/get-login-info")).StatusCode);
        // Both failed attempts are recorded as well as the successful one, in order.
        Assert.Equal([0, 0, 1], DvService.Queryable<MsMemberLoginRecord>().ToList().Select(record => record.Success));
    }

    [Fact]
    public async Task MemberSaveApplyApproveResetDelete()
    {
        Assert.Equal("邮件地址格式有误", await Message("api/ms-member/apply/account", new { account = "li", name = "李四", email = "bad" }));
        await Send("api/ms-member/apply/account", new { account = "li", name = "李四", email = "li@localhost" });
        // An account created by application stays disabled (Valid 0) until it is approved.
        Assert.Equal(0, DvService.Queryable<MsMemberDV>().Where("Account", "li").First()!.Valid);
        await LoginAdmin();
        long id = (await Data("api/ms-member/save", new { account = "zhang", email = "zhang@localhost" })).GetInt64();
        Assert.StartsWith("zhang@localhost", Mails.Sent.Last());
        // Reset returns the new password and also mails it; the check below compares the two.
        string reset = (await Data($"api/ms-member/{id}/password/reset", new { })).GetString()!;
        await Send("api/ms-member/apply/account/approve", new { id = $"{id}", approveResult = "0" });
        Assert.Equal((reset, "帐号未启用"), (LastPassword, await Login("zhang", reset)));
        // Id "2" is li: admin is 1 and li applied before zhang was saved.
        string password = (await Data("api/ms-member/apply/account/approve", new { id = "2", approveResult = "1",
            roles = new[] { new { role = "editor" } }, depts = new[] { new { deptId = 7 } } })).GetString()!;
        Assert.Equal("超管不允许删除！", await Message("api/ms-member/delete", new[] { 1 }));
        await Send("api/ms-member/delete", new[] { id });
        Assert.Equal(["admin", "li"], DvService.Queryable<MsMemberDV>().ToList().Select(member => member.Account));
        // The password returned by approval works, and the roles and departments given at approval
        // appear in the login info.
        await Login("li", password);
        MsMemberDV li = (await Data("api/ms-login/get-login-info")).Deserialize<MsMemberDV>(JsonSerializerOptions.Web)!;
        Assert.Equal((7L, "editor"), (li.Depts![0].DeptId, li.Roles![0].Role));
    }

    [Fact]
    public async Task DataviewCrudReadOnlyLogsAndOperateLog()
    {
        await LoginAdmin();
        long id = (await Data("api/ms-dept/save", new { name = "研发部", parentId = 3 })).GetInt64();
        // The update omits parentId, yet the check below still finds 3, so fields left out of a
        // save keep their stored values.
        await Send("api/ms-dept/save", new { id, name = "测试部" });
        MsDeptDV dept = (await Data("api/ms-dept/query")).Deserialize<List<MsDeptDV>>(JsonSerializerOptions.Web)!.Single();
        Assert.Equal(("测试部", 3L), (dept.Name, dept.ParentId));
        await Send("api/ms-dept/delete", new[] { id });
        Assert.Equal(0, (await Data("api/ms-dept/query")).GetArrayLength());
        // The operate log refuses inserts and the login records refuse updates.
        Assert.Equal("不允许新增数据", await Message("api/ms-operate-log/save", new { name = "x" }));
        Assert.Equal("不允许修改数据", await Message("api/ms-memberlogin-record/save", new { id = 1, account = "x" }));
        List<MsOperateLog> logs = DvService.Queryable<MsOperateLog>().ToList();
        // Five entries: two dept saves, the delete, and both refused saves, so requests are logged
        // even when they fail.
        Assert.Equal(["Save", "Save", "Delete", "Save", "Save"], logs.Select(log => log.Name));
        Assert.Equal(("/api/ms-dept/save", 1L), (logs[0].Path, logs[0].MemberId));
    }

    [Fact]
    public async Task MaterialUpload()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await Client.GetAsync("api/ms-material/query")).StatusCode);
        await LoginAdmin();
        Assert.Equal("上传文件不合法！", (await Upload("a.exe")).GetProperty("message").GetString());
        // The upload reply has "path" at the top level, not under "data", and fetching that path
        // returns the uploaded content.
        Assert.Equal("abc", await Client.GetStringAsync((await Upload("a.mp3")).GetProperty("path").GetString()));
        Assert.Equal(MsMaterialTypeEnum.音频, DvService.Queryable<Material>().First()!.Type);
        // The rejected .exe upload is logged as well as the accepted one.
        Assert.Equal(["素材-上传", "素材-上传"], DvService.Queryable<MsOperateLog>().ToList().Select(log => log.Name));
    }

    private async Task<JsonElement> Upload(string filename)
    {
        // The field name must be "file"; only the filename varies, and its extension decides
        // acceptance and material type.
        MultipartFormDataContent form = new MultipartFormDataContent() { { new StringContent("abc"), "file", filename } };
        return await (await Client.PostAsync("api/ms-material/upload", form)).Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task IpDenyListAndWhitelist()
    {
        IIpAccessControlService service = Factory.Services.GetRequiredService<IIpAccessControlService>();
        DvService.SaveData(new DenyAccessIpList() { Ip = "10.0.0.1" });
        DvService.SaveData(new AccessIpWhitelist() { Ip = "10.0.0.1" });
        DvService.SaveData(new AccessIpWhitelist() { Ip = "10.0.0.3" });
        Assert.Equal([false, false, true], new[] { "10.0.0.1", "10.0.0.2", "10.0.0.3" }.Select(service.IsAllowed));
        // The test client's address is not whitelisted, so even a call that needs no login gets
        // 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await Client.GetAsync("api/verification-code/get?scene=Login")).StatusCode);
    }

    [Fact]
    public async Task LogClearRemovesLogsOlderThanLogKeepDays()
    {
        DvService.SaveData(new MsOperateLog() { Name = "old", CreateTime = DateTime.Now.AddDays(-91) });
        DvService.SaveData(new MsOperateLog() { Name = "new", CreateTime = DateTime.Now.AddDays(-89) });
        DvService.SaveData(new MsMemberLoginRecord() { CreateTime = DateTime.Now.AddDays(-91) });
        // Runs the job directly, without waiting for the daily scheduler and with no cancellation
        // token.
        await ActivatorUtilities.CreateInstance<LogClear>(Factory.Services).ExecuteAsync(default);
        // The 89-day entry survives and the 91-day one is removed, so the keep limit lies between
        // them.
        Assert.Equal(["new"], DvService.Queryable<MsOperateLog>().ToList().Select(log => log.Name));
        Assert.Empty(DvService.Queryable<MsMemberLoginRecord>().ToList());
    }
}
