/*
 * Holds the signed-in user read back from the auth cookie and a member's basic fields. Mapster
 * fills both from MsMemberDV by property name.
 */
namespace CALNELIA.AppMs.Bos;

/// <summary>登录用户</summary>
public class AuthUserBO
{
    public long Id { get; set; }
    public string? Account { get; set; }
    public string? Name { get; set; }
    public int? IsSuper { get; set; }
}

/// <summary>成员基本信息</summary>
public class MemberBO
{
    public long Id { get; set; }
    public string? Account { get; set; }
    public string? Name { get; set; }
    public string? Email { get; set; }
    public int? IsSuper { get; set; }
}
