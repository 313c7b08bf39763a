/*
 * Message content kinds, numbered from 0 to 3 as content_type values.
 */
namespace MailChatControl
{
    /// <summary>
    /// 消息内容类型（content_type）
    /// </summary>
    public enum MCMessageType
    {
        Unknow = 0,
        Text = 1,
        Image = 2,
        File = 3
    }
}
