/*
 * Log retention in days, 90 by default, and the super admin's email.
 */
namespace CALNELIA.AppMs;

/// <summary>管理系统选项，配置节 MsApp</summary>
public class MsAppOptions
{
    public int LogKeepDays { get; set; } = 90;

    public string? SuperAdminEmail { get; set; }
}
