/*
 * Defines view classes whose names without DV give their table names. Every property is nullable,
 * and because SaveData writes only non-null values, unset fields stay unchanged on update. A
 * member's Depts and Roles are child lists linked by MemberId and are replaced as a whole whenever
 * they are set on save.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace CALNELIA.AppMs.Dataviews;

/// <summary>部门</summary>
public class MsDeptDV
{
    public long? Id { get; set; }
    public long? ParentId { get; set; }
    public string? Name { get; set; }
}

/// <summary>部门成员</summary>
public class MsDeptMemberDV
{
    public long? Id { get; set; }
    public long? DeptId { get; set; }
    public long? MemberId { get; set; }
}

/// <summary>成员角色</summary>
public class MsMemberRoleDV
{
    public long? Id { get; set; }
    public long? MemberId { get; set; }
    public string? Role { get; set; }
}

/// <summary>菜单</summary>
public class MsMenuDV
{
    public long? Id { get; set; }
    public long? ParentId { get; set; }
    public string? Name { get; set; }
    public string? Path { get; set; }
}

/// <summary>成员，密码不写出</summary>
public class MsMemberDV
{
    public long? Id { get; set; }
    public string? Account { get; set; }
    /// <summary>
    /// Password is still read from posted JSON and saved, but it never appears in responses.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWriting)]
    public string? Password { get; set; }
    public string? Name { get; set; }
    public string? NickName { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public int? Valid { get; set; }
    public int? IsSuper { get; set; }
    public string? Memo { get; set; }
    [ForeignKey("MemberId")]
    public List<MsDeptMemberDV>? Depts { get; set; }
    [ForeignKey("MemberId")]
    public List<MsMemberRoleDV>? Roles { get; set; }
}
