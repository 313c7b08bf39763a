/*
 * Holds the signed-in user's identity and keys. Assigning UserInfo stores the server's JSON and
 * copies its userKey and userName into UserKey and UserName.
 */
using Newtonsoft.Json.Linq;

namespace MailChatControl
{
    /// <summary>
    /// 登录用户的信息和密钥
    /// </summary>
    public class MCUserInfo
    {
        private JObject mjoUserInfo;

        /// <summary>
        /// 设备ID(MAC)
        /// </summary>
        public string DeviceId { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string DeviceKey { get; set; }

        public string UserKey { get; set; }

        public string AuthKey { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 服务器返回的用户信息，从中取得 userKey 和 userName
        /// </summary>
        public JObject UserInfo
        {
            get { return mjoUserInfo; }
            set
            {
                mjoUserInfo = value;
                // A missing or null key overwrites any earlier UserKey or UserName with null.
                // Assigning null to UserInfo throws inside CheckGetValue.
                UserKey = value.CheckGetValue("userKey");
                UserName = value.CheckGetValue("userName");
            }
        }
    }
}
