/*
 * Singleton whose only member returns the ConfigHelper singleton, so both paths reach the same
 * settings object.
 */
namespace MailChatControl
{
    /// <summary>
    /// 配置
    /// </summary>
    public class MCConfig
    {
        private static readonly MCConfig mInstance = new MCConfig();

        public static MCConfig Instance
        {
            get { return mInstance; }
        }

        public ConfigHelper ConfigHelper
        {
            get { return ConfigHelper.Instance; }
        }
    }
}
