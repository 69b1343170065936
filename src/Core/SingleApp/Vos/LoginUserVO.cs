using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace CALNELIA.AppMs.SingleApp.Vos
{
    /// <summary>
    /// 登录请求vo
    /// </summary>
    public class LoginUserVO
    {

        /// <summary>
        /// 帐号
        /// </summary>
        [Required(ErrorMessage = "帐号不能为空")]
        [JsonPropertyName("account"), Newtonsoft.Json.JsonProperty("account")]
        public string Account { get; set; } = "";



        /// <summary>
        /// 密码
        /// </summary>
        [Required(ErrorMessage = "密码不能为空"), MinLength(16, ErrorMessage = "密码格式有误")]
        [JsonPropertyName("password"), Newtonsoft.Json.JsonProperty("password")]
        public string Password { get; set; } = "";




        /// <summary>
        /// 验证码
        /// </summary>
        [Required(ErrorMessage = "验证码不能为空")]
        [JsonPropertyName("vCode"), Newtonsoft.Json.JsonProperty("vCode")]
        public string VCode { get; set; } = "";
    }
}
