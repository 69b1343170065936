/*
 * Finds a member by account and returns it mapped to AuthUserBO. The given password is compared,
 * ignoring case, with the stored lowercase MD5 hex, so callers pass the hash and not the plain
 * text. An unknown account and a wrong password give the same error, and a member whose Valid is
 * not 1 is refused.
 */
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Bos;
using CALNELIA.AppMs.Dataviews;
using Furion.FriendlyException;
using Mapster;

namespace CALNELIA.AppMs.Services;

/// <summary>登录</summary>
public interface ILoginService
{
    AuthUserBO Login(string account, string password);
}

/// <summary>密码为 MD5，不分大小写</summary>
public class LoginServiceImpl : ILoginService
{
    private readonly DataviewService DvService;

    public LoginServiceImpl(DataviewService dvService)
    {
        DvService = dvService;
    }

    public AuthUserBO Login(string account, string password)
    {
        MsMemberDV? member = DvService.Queryable<MsMemberDV>().Where("Account", account).First();
        if (member == null || !password.Equals(member.Password, StringComparison.OrdinalIgnoreCase))
        {
            throw Oops.Bah("帐号或密码错误");
        }
        if (member.Valid != 1)
        {
            throw Oops.Bah("帐号未启用");
        }
        return member.Adapt<AuthUserBO>();
    }
}
