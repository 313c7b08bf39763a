namespace MailChatControl
{
    /// <summary>
    /// 聊天消息
    /// </summary>
    public class MCMessage
    {
        /// <summary>
        /// Only the id is modelled; message bodies come back as raw JObject.
        /// </summary>
        public string Id { get; set; }
    }
}
