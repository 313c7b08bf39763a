/*
 * Data holder for one net-disk file or folder entry: path, name, folder flag, size, MD5 and time.
 */
namespace MailChatControl
{
    /// <summary>
    /// 网盘文件、文件夹
    /// </summary>
    public class MCNetDiskFile
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public bool IsDir { get; set; }

        public long Size { get; set; }

        public string Md5 { get; set; }

        public long Time { get; set; }
    }
}
