/*
 * Handles sign-in, password reset, current-user lookup and sign-out for members. Login checks
 * credentials through LoginService, then registers the resulting AuthUserBO with the
 * authentication provider. GetLoginInfo reads that same user back, so it only succeeds after a
 * sign-in, and Logout clears it. Password resets and member details go through IMsMemberService.
 */
using Furion.DynamicApiController;
using CALNELIA.AppCore.Authentication;
using CALNELIA.AppMs.Bos;
using CALNELIA.AppMs.Filters;
using CALNELIA.AppMs.Services;
using CALNELIA.AppMs.SingleApp.Vos;
using CALNELIA.AppCore.Support.VerificationCodeProvider;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Mapster;
using CALNELIA.AppMs.Dtos;
using CALNELIA.AppCore.ApiResult;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    [ApiDescriptionSettings("MsApi", Order = 100)]
    public class MsLoginController : IDynamicApiController
    {
        /// <summary>
        /// Holds the signed-in user: Login writes it, GetLoginInfo reads it and Logout clears it.
        /// </summary>
        private readonly IAuthenticationServiceProvider AuthServiceProvider;

        private readonly ILoginService LoginService;

        private readonly IMsMemberService MemberService;

        public MsLoginController(IAuthenticationServiceProvider msAppAuthService, ILoginService loginService, IMsMemberService memberService) 
        {
            AuthServiceProvider = msAppAuthService;
            MemberService = memberService;
            LoginService = loginService;
        }

        /// <summary>
        /// 成员登录
        /// </summary>
        /// <param name="loginUserVO">登录VO</param>
        /// <returns></returns>
        [HttpPost]
        [LoginAction]
        [AllowAnonymous]
        [OpenVerificationCode("Login", "vCode")]
        public async Task<ApiResult<LoginDataDTO>> Login([FromBody] LoginUserVO loginUserVO)
        {
             // Account and password go to LoginService, and the returned AuthUserBO is both signed
             // in and mapped into the response.
             AuthUserBO authUser = LoginService.Login(loginUserVO.Account, loginUserVO.Password);

             // Sign-in is awaited before responding so that GetLoginInfo on a later request can
             // find this user.
             await AuthServiceProvider.SignIn<AuthUserBO>(authUser);

             return ApiResult<LoginDataDTO>.OK(authUser.Adapt<LoginDataDTO>());
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="data">帐号</param>
        /// <returns></returns>
        [HttpPost]        
        [AllowAnonymous]
        [OpenVerificationCode("ModifyPassword", "vCode")]
        public async Task<ApiResult<object>> ModifyPassword([FromBody] ResetPasswordVO data)
        {
            // Only Account is used here; VCode is not read by this method.
            await MemberService.ResetPassword(data.Account);
            return ApiResult<object>.OK();
        }

        /// <summary>
        /// 获取登录信息
        /// </summary>
        /// <returns>登录信息</returns>
        [HttpGet]
        [Authorize]
        public ApiResult<LoginMemberDTO> GetLoginInfo()
        {

            AuthUserBO? authUser =  AuthServiceProvider.GetAuthUser<AuthUserBO>();
            if (authUser == null)
            {
                // Reached when the provider holds no user for this request even though the
                // Authorize attribute is present.
                throw new UnauthorizedAccessException("登陆异常！");
            }

            // The auth user is mapped to MemberBO before the member service builds the full login
            // info.
            return ApiResult<LoginMemberDTO>.OK(MemberService.GetLoginMemberInfo(authUser.Adapt<MemberBO>()));
        }
        
        /// <summary>
        /// 登出
        /// </summary>
        /// <returns>登录信息</returns>
        [HttpGet]
        [AllowAnonymous]
        public ApiResult<LoginMemberDTO> Logout()
        {
            AuthServiceProvider.Logout(null);
            return ApiResult<LoginMemberDTO>.OK();
        }
    }
}
