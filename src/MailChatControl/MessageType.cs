/*
 * Integer codes for message kinds: 3 for private chat, 4 for group chat.
 */
namespace MailChatControl
{
    /// <summary>
    /// 3 个人对个人的聊天;4个人对群组的聊天
    /// </summary>
    public static class MessageType
    {
        public const int PRIVATE_MESSAGE = 3;

        public const int GROUP_MESSAGE = 4;
    }
}
