/*
 * Shapes login responses. LoginMemberDTO takes a member's fields and, when the member is loaded
 * with child views, its department and role rows, with no password.
 */
using CALNELIA.AppMs.Dataviews;

namespace CALNELIA.AppMs.Dtos;

/// <summary>登录结果</summary>
public class LoginDataDTO
{
    public long Id { get; set; }
    public string? Account { get; set; }
    public string? Name { get; set; }
}

/// <summary>登录成员信息</summary>
public class LoginMemberDTO
{
    public long Id { get; set; }
    public string? Account { get; set; }
    public string? Name { get; set; }
    public string? NickName { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public int? IsSuper { get; set; }
    public List<MsDeptMemberDV>? Depts { get; set; }
    public List<MsMemberRoleDV>? Roles { get; set; }
}
