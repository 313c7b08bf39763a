namespace MailChatControl
{
    /// <summary>
    /// 聊天
    /// </summary>
    public class MCChat
    {
        /// <summary>
        /// The chat log requests send PrivateChat as rid for private chats and ChatId for the group
        /// types.
        /// </summary>
        public MCContactType ChatType { get; set; }

        /// <summary>
        /// 私聊对方的邮箱
        /// </summary>
        public string PrivateChat { get; set; }

        /// <summary>
        /// 群组ID
        /// </summary>
        public string ChatId { get; set; }
    }
}
