/*
 * Holds the credentials and options of one mailbox. MacAddress can be changed only through
 * SetMacAddress, and MCServer.GetUserInfo reads it as the device id.
 */
namespace MailChatControl
{
    /// <summary>
    /// 邮箱账户
    /// </summary>
    public class MCMail
    {
        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 自动回复
        /// </summary>
        public string Reply { get; set; }

        public bool AlwaysOffline { get; set; }

        public string MacAddress { get; private set; }

        public MCMail()
        {
        }

        public MCMail(string strEmail, string strPassword, string strReply)
        {
            Email = strEmail;
            Password = strPassword;
            Reply = strReply;
        }

        public void SetMacAddress(string strMac)
        {
            MacAddress = strMac;
        }
    }
}
