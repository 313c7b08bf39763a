namespace MailChatControl
{
    /// <summary>
    /// 聊天类型(chatType): 1：私聊 2：讨论组
    /// </summary>
    public enum ChatType
    {
        /// <summary>
        /// Sent as chatType; ChatSetTop maps PrivateChat to PRIVATE_CHAT and every other contact
        /// type to Normal.
        /// </summary>
        PRIVATE_CHAT = 1,
        Normal = 2
    }
}
