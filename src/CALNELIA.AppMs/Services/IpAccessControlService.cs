/*
 * Decides whether a client IP may enter. A match in DenyAccessIpList refuses it; otherwise an
 * empty whitelist admits everyone, and a non-empty one admits only listed IPs. Both tables are
 * read on every call.
 */
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Entity;

namespace CALNELIA.AppMs.Services;

/// <summary>IP 访问控制</summary>
public interface IIpAccessControlService
{
    bool IsAllowed(string? ip);
}

/// <summary>禁止名单中的 IP 不允许；白名单不为空时只允许其中的 IP</summary>
public class IpAccessControlServiceImpl : IIpAccessControlService
{
    private readonly DataviewService DvService;

    public IpAccessControlServiceImpl(DataviewService dvService)
    {
        DvService = dvService;
    }

    public bool IsAllowed(string? ip)
    {
        if (DvService.Queryable<DenyAccessIpList>().Where("Ip", ip).First() != null)
        {
            return false;
        }
        List<AccessIpWhitelist> whitelist = DvService.Queryable<AccessIpWhitelist>().ToList();
        return whitelist.Count == 0 || whitelist.Any(item => item.Ip == ip);
    }
}
