/*
 * Defines the plain tables Program creates at startup. The class name is the table name, Id is the
 * auto-numbered key and every other property is a column. The IP lists feed the per-request access
 * check, and login records and operate logs are written after actions and pruned by LogClear.
 */
using CALNELIA.AppMs.Enums;

namespace CALNELIA.AppMs.Entity;

/// <summary>IP 白名单</summary>
public class AccessIpWhitelist
{
    public long? Id { get; set; }
    public string? Ip { get; set; }
}

/// <summary>禁止访问的 IP</summary>
public class DenyAccessIpList
{
    public long? Id { get; set; }
    public string? Ip { get; set; }
}

/// <summary>系统配置</summary>
public class MsCfg
{
    public long? Id { get; set; }
    public string? Name { get; set; }
    public string? Value { get; set; }
}

/// <summary>素材分组</summary>
public class MaterialGroup
{
    public long? Id { get; set; }
    public string? Name { get; set; }
}

/// <summary>素材</summary>
public class Material
{
    public long? Id { get; set; }
    public long? MaterialGroupId { get; set; }
    public MsMaterialTypeEnum? Type { get; set; }
    public string? Desc { get; set; }
    public string? Path { get; set; }
}

/// <summary>成员登录记录</summary>
public class MsMemberLoginRecord
{
    public long? Id { get; set; }
    public string? Account { get; set; }
    public string? Ip { get; set; }
    /// <summary>
    /// Success is 1 when the login threw nothing and 0 otherwise, in which case Message holds the
    /// error.
    /// </summary>
    public int? Success { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// Set from local time, which LogClear also compares against.
    /// </summary>
    public DateTime? CreateTime { get; set; }
}

/// <summary>操作日志</summary>
public class MsOperateLog
{
    public long? Id { get; set; }
    public long? MemberId { get; set; }
    public string? Name { get; set; }
    public string? Path { get; set; }
    public string? Ip { get; set; }
    public DateTime? CreateTime { get; set; }
}

/// <summary>权限点定义</summary>
public class MsPermissionPointDef
{
    public long? Id { get; set; }
    public string? Code { get; set; }
    public string? Name { get; set; }
}

/// <summary>地区</summary>
public class Region
{
    public long? Id { get; set; }
    public long? ParentId { get; set; }
    public string? Name { get; set; }
}
