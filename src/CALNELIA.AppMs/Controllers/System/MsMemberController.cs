/*
 * Manages member records on top of the MsMemberDV data view. Save wraps the inherited save so that
 * a new member submitted without a password gets a generated one, which is mailed after a
 * successful save. AccountApply lets anonymous callers create a member with Valid 0.
 * AccountApplyApprove later updates that member with a validity flag, roles and departments, and
 * on approval a generated password sent by email. SendPasswordEmail hands resets to the member
 * service.
 */
using Furion.DynamicApiController;
using CALNELIA.AppCore.ApiResult;
using CALNELIA.AppCore.Dataview;
using CALNELIA.AppMs.Bos;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Filters;
using CALNELIA.AppMs.Services;
using CALNELIA.AppMs.SingleApp.Vos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using CALNELIA.AppCore.Support.VerificationCodeProvider;
using System.Net.Mail;
using Microsoft.AspNetCore.Http.Features;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    /// <summary>
    /// 管理系统成员管理控制器
    /// </summary>
    [MsOperate]
    [ApiDescriptionSettings("MsApi", Order = 99)]
    public class MsMemberController : DataviewApiController<MsMemberDV>
    {
        private readonly IMsMemberService MemberService;

        public MsMemberController(IMsMemberService msMemberService)
        {
            MemberService = msMemberService;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="data">要保存的数据</param>
        /// <returns>返回保存成功之后的id</returns>
        public override ApiResult<long> Save(Dictionary<string, object> data)
        {
            string? password = DvService.GetMapValue(data, "Password")?.ToString();
            // An empty primary key marks the data as a new member rather than an update.
            string primaryKeyValue = DvService.GetPrimaryKeyValue(typeof(MsMemberDV), data) ?? "";

            // 自动建立密码 - 新增账号并且没有提交密码
            string createdPassword = "";
            // Example: with no id and no Password, a generated pair is created; the first element
            // is kept in plain form for the email and the second replaces Password in the data
            // being saved. Updates without a password leave Password untouched.
            if (string.IsNullOrEmpty(primaryKeyValue) && string.IsNullOrEmpty(password))
            {
                (createdPassword, data["Password"]) = MemberService.CreatePassword();
            }

            // Mail is sent only after this save reports success, so a failed insert sends nothing.
            ApiResult<long> resultVO = base.Save(data);
            
            // 新创建的账户成功之后发送邮件
            if(!string.IsNullOrEmpty(createdPassword) && resultVO.IsSuccess())
            {
                MemberBO member = MemberService.GetBaseMemberInfo(resultVO.Data);
                if(!string.IsNullOrEmpty(member.Email))
                {
                    MemberService.SendPasswordEmail(member.Email, createdPassword);
                }

            }

            return resultVO;
        }

        /// <summary>
        /// 帐户申请
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("apply/account")]
        [AllowAnonymous]
        public ApiResult<object> AccountApply(ApplyAccountVO data)
        {
            // NickName falls back to Name, and Valid 0 stores the applicant as invalid until
            // approval sets it to 1.
            MsMemberDV saveData = new MsMemberDV() 
            {
                Account = data.Account,
                Email = data.Email,
                Name = data.Name,
                NickName = data.NickName ?? data.Name,
                Phone = data.Phone,
                Valid = 0
            };

            DvService.SaveData(saveData);
            return ApiResult<object>.OK();
        }

        /// <summary>
        /// 帐户申请审批
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("apply/account/approve")]        
        public ApiResult<string> AccountApplyApprove(AccountApplyApproveVO data)
        {
            (string password, string hash) = MemberService.CreatePassword();

            // ApproveResult "1" stores the hash and Valid 1, while "0" stores Valid 0 with no
            // password; int.Parse throws on non-numeric text. Missing roles, departments or memo
            // are sent as empty values.
            DvService.SaveData(new MsMemberDV()
            { 
                Id = long.Parse(data.Id),
                Password = data.ApproveResult == "1" ? hash : null,
                Valid = int.Parse(data.ApproveResult),
                Memo = data.Memo ?? "",
                Depts = data.Depts ?? new List<MsDeptMemberDV>() { },
                Roles = data.Roles ?? new List<MsMemberRoleDV>() { },
            });

            // The member is re-read by id after saving to obtain its email address.
            MsMemberDV? member = DvService.Queryable<MsMemberDV>().OnlyMainView(false).SetPrimaryKeyValue(data.Id).First();
            if(data.ApproveResult == "1" && member != null && !string.IsNullOrEmpty(member.Email))
            {
                MemberService.SendPasswordEmail(member.Email, password);
            }
            // The plain password from CreatePassword is returned in the result.
            return ApiResult<string>.OK(password);
        }

        /// <summary>
        /// 发送密码邮件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("{id}/password/reset")]
        async public Task<ApiResult<string>> SendPasswordEmail(long id)
        {
            
            return ApiResult<string>.OK(await MemberService.ResetPassword(id));
        }
    }
}
