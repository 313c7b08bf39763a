namespace MailChatControl
{
    /// <summary>
    /// 聊天类型: 1：私聊 2：讨论组 3：部门 4：项目组
    /// </summary>
    public enum MCContactType
    {
        PrivateChat = 1,
        ImpromptuChat = 2,
        DepartmentChat = 3,
        ProjectChat = 4,
        /// <summary>
        /// ChatResetAll uses Favorite; ChatReset and ChatLogStats send type 0 and no rid for it.
        /// </summary>
        Favorite = 5
    }
}
