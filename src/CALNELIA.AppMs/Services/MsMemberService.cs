/*
 * Manages member lookups and passwords. A reset finds the member by id or account, generates a
 * random ten-character password and stores only its lowercase MD5 hex. It then emails the plain
 * text when the member has an email and returns it. GetLoginMemberInfo also loads the member's
 * department and role rows before mapping.
 */
using System.Security.Cryptography;
using System.Text;
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppCore.Support.EmailProvider;
using CALNELIA.AppMs.Bos;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Dtos;
using Furion.FriendlyException;
using Mapster;

namespace CALNELIA.AppMs.Services;

/// <summary>成员</summary>
public interface IMsMemberService
{
    (string password, string hash) CreatePassword();

    MemberBO GetBaseMemberInfo(long id);

    LoginMemberDTO GetLoginMemberInfo(MemberBO member);

    Task SendPasswordEmail(string email, string password);

    Task<string> ResetPassword(long id);

    Task<string> ResetPassword(string account);
}

/// <summary>密码保存为明文密码的小写 MD5</summary>
public class MsMemberServiceImpl : IMsMemberService
{
    private readonly DataviewService DvService;

    private readonly AbsEmailProvider EmailProvider;

    public MsMemberServiceImpl(DataviewService dvService, AbsEmailProvider emailProvider)
    {
        DvService = dvService;
        EmailProvider = emailProvider;
    }

    public (string password, string hash) CreatePassword()
    {
        // The alphabet leaves out I, O, l, o, 0 and 1.
        string password = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789", 10);
        return (password, Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(password))));
    }

    public MemberBO GetBaseMemberInfo(long id) => DvService.Queryable<MsMemberDV>().SetPrimaryKeyValue(id).First()!.Adapt<MemberBO>();

    public LoginMemberDTO GetLoginMemberInfo(MemberBO member) => DvService.Queryable<MsMemberDV>().OnlyMainView(false).SetPrimaryKeyValue(member.Id).First()!.Adapt<LoginMemberDTO>();

    public Task SendPasswordEmail(string email, string password) => EmailProvider.Send(email, "密码通知", $"您的密码为：{password}");

    public Task<string> ResetPassword(long id) => ResetPassword(DvService.Queryable<MsMemberDV>().SetPrimaryKeyValue(id).First());

    public Task<string> ResetPassword(string account) => ResetPassword(DvService.Queryable<MsMemberDV>().Where("Account", account).First());

    private async Task<string> ResetPassword(MsMemberDV? member)
    {
        if (member == null)
        {
            throw Oops.Bah("成员不存在");
        }
        (string password, string hash) = CreatePassword();
        // Only Id and Password are non-null, so SaveData updates just the password column and
        // keeps child rows, since Depts and Roles are null.
        DvService.SaveData(new MsMemberDV() { Id = member.Id, Password = hash });
        if (!string.IsNullOrEmpty(member.Email))
        {
            // The email is sent after the hash is saved, so a failed send still leaves the new
            // password stored and lets the exception propagate.
            await SendPasswordEmail(member.Email, password);
        }
        return password;
    }
}
