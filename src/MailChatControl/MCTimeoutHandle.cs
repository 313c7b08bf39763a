/*
 * Holds one timeout value. It stays 0 until SetTimeout sets it.
 */
namespace MailChatControl
{
    /// <summary>
    /// 超时句柄：上传、下载有进度时重新设置超时
    /// </summary>
    public class MCTimeoutHandle
    {
        public int Timeout { get; private set; }

        public void SetTimeout(int inTimeout)
        {
            Timeout = inTimeout;
        }
    }
}
