namespace MailChatControl
{
    /// <summary>
    /// 网盘上传信息
    /// </summary>
    public class MCNetDiskUploadResult
    {
        /// <summary>
        /// Returned by GetNetDiskUploadInfo for the path and MD5 that were sent.
        /// </summary>
        public string Path { get; set; }

        public string Md5 { get; set; }

        /// <summary>
        /// 服务器已有此MD5的文件
        /// </summary>
        public bool Exist { get; set; }
    }
}
