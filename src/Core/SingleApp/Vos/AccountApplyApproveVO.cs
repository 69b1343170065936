using Furion.FriendlyException;
using CALNELIA.AppMs.Dataviews;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace CALNELIA.AppMs.SingleApp.Vos
{
    /// <summary>
    /// 帐号申请审批VO
    /// </summary>
    public class AccountApplyApproveVO
    {
        #region VO 属性
        /// <summary>
        /// 待审批人
        /// </summary>
        [Required(ErrorMessage = "待审批人不能为空")]
        [JsonPropertyName("id"), Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// 审批结果
        /// </summary>
        [Required(ErrorMessage = "审批结果不能为空")]
        [Range(0, 1, ErrorMessage = "审批结果数据有误")]
        [JsonPropertyName("approveResult"), Newtonsoft.Json.JsonProperty("approveResult")]
        public string ApproveResult { get; set; } = string.Empty;
        #endregion

        #region 非VO属性

        /// <summary>
        /// 角色
        /// </summary>
        [JsonPropertyName("roles"), Newtonsoft.Json.JsonProperty("roles")]
        public List<MsMemberRoleDV>? Roles { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [JsonPropertyName("depts"), Newtonsoft.Json.JsonProperty("depts")]
        public List<MsDeptMemberDV>? Depts { get; set; }

        /// <summary>
        /// 备注情况
        /// </summary>
        [JsonPropertyName("memo"), Newtonsoft.Json.JsonProperty("memo")]
        public string? Memo { get; set; }
        #endregion
    }
}
