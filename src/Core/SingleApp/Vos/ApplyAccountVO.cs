using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace CALNELIA.AppMs.SingleApp.Vos
{
    /// <summary>
    /// 申请帐号VO
    /// </summary>
    public class ApplyAccountVO
    {
        #region VO属性

        /// <summary>
        /// 帐号
        /// </summary>
        [Required(ErrorMessage = "帐号不能为空")]
        [JsonPropertyName("account"), Newtonsoft.Json.JsonProperty("account")]
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// 邮件地址
        /// </summary>
        [Required(ErrorMessage = "邮件地址不能为空")]
        [EmailAddress(ErrorMessage = "邮件地址格式有误")]
        [JsonPropertyName("email"), Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// 名称
        /// </summary>
        [Required(ErrorMessage = "名称不能为空")]
        [JsonPropertyName("name"), Newtonsoft.Json.JsonProperty("name")]        
        public string Name { get; set; } = string.Empty;

        #endregion

        #region 非VO属性

        /// <summary>
        /// 昵称
        /// </summary>
        [JsonPropertyName("nickName"), Newtonsoft.Json.JsonProperty("nickName")]
        public string? NickName { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [JsonPropertyName("phone"), Newtonsoft.Json.JsonProperty("phone")]
        public string? Phone { get; set; }

        #endregion
    }

}
