using Microsoft.AspNetCore.Mvc;

namespace CALNELIA.AppCore.Request;

/// <summary>不校验请求验证令牌（防伪令牌）</summary>
public class NoRequestVerificationAttribute : IgnoreAntiforgeryTokenAttribute
{
}
