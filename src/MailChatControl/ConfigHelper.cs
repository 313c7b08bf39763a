namespace MailChatControl
{
    /// <summary>
    /// 程序设置
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// One instance per process; MCServer reads Mail and MCProtect only from here.
        /// </summary>
        private static readonly ConfigHelper mInstance = new ConfigHelper();

        public static ConfigHelper Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// 禁言使用旧接口：禁言、取消禁言分开请求
        /// </summary>
        public bool UseOldAction { get; set; }

        /// <summary>
        /// 移除群成员时使用 remove_list 参数
        /// </summary>
        public bool UseGroupRemoveMemberPassId { get; set; }

        public MCProtect MCProtect { get; } = new MCProtect();

        /// <summary>
        /// 登录账户的邮箱
        /// </summary>
        public MCMail Mail { get; private set; }

        /// <summary>
        /// A changed Email or MacAddress makes MCServer drop its cached keys on the next request.
        /// </summary>
        public void UpdateMailInfo(MCMail mcmMail)
        {
            Mail = mcmMail;
        }
    }

    /// <summary>
    /// 安全设置
    /// </summary>
    public class MCProtect
    {
        /// <summary>
        /// 是否保存密码
        /// </summary>
        public bool IsSavePassword { get; set; }
    }
}
