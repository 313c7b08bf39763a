/*
 * Tests the net-disk calls and the file, image and avatar transfers of the server under test,
 * using real files in a temporary folder. Each test instance creates its own folder in the
 * constructor and removes it in Dispose. WriteFile fills the files there with a fixed byte
 * pattern. Uploads hand back an md5 or a fileKey that later calls use to find the same content,
 * and downloads are compared byte for byte with the source.
 */
using System;
using System.IO;
using System.Linq;

using Newtonsoft.Json.Linq;
using Tools;
using Xunit;

namespace MailChatControl.Tests
{
    public class NetDiskAndFileTests : StubTest
    {
        /// <summary>
        /// A fresh GUID per test instance keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        private readonly string mstrFolder = Path.Combine(Path.GetTempPath(), "mailchat-" + Guid.NewGuid().ToString("N"));

        public NetDiskAndFileTests()
        {
            Directory.CreateDirectory(mstrFolder);
        }

        public override void Dispose()
        {
            // The base cleanup runs first; the recursive delete then removes every file the test
            // wrote.
            base.Dispose();
            Directory.Delete(mstrFolder, true);
        }

        private string WriteFile(string strName, int inSize)
        {
            string path = Path.Combine(mstrFolder, strName);
            // Byte i is i*7 mod 251, so bytes run 0, 7, 14 and so on, and byte 36 is 252 mod 251 =
            // 1; contents are deterministic, and a shifted or truncated download fails the
            // comparison.
            File.WriteAllBytes(path, Enumerable.Range(0, inSize).Select(i => (byte)(i * 7 % 251)).ToArray());
            return path;
        }

        private static string[] Names(MCServerResult result)
        {
            return result.ResultData["files"].Select(f => (string)f["name"]).ToArray();
        }

        [Fact]
        public void NetDisk()
        {
            SignIn(ZHANG, "zhang123");
            string md5 = Server.ChatUploadFile(WriteFile("报告.txt", 3000), null).ResultData.CheckGetValue("md5");

            // One call creates the nested path, so intermediate folders such as 2024 show up in
            // the listings below.
            Assert.Equal(0, Server.CreateNetDiskPath(ZHANG, "/文档/2024/报告").Status);
            Assert.True(Server.GetNetDiskUploadInfo(ZHANG, "/文档/报告.txt", md5).ResultData.Exist);
            Assert.False(Server.GetNetDiskUploadInfo(ZHANG, "/文档/新.txt", "00000000000000000000000000000000").ResultData.Exist);
            // For the known md5, a 3000-byte file in 3 chunks reports chunks 0, 1 and 2; an
            // unknown md5 reports none.
            Assert.Equal(new[] { 0, 1, 2 }, Server.GetNetDiskUploadChunks(ZHANG, "/文档/报告.txt", md5, 3000, 3).ResultData["chunks"].Select(c => (int)c));
            Assert.Empty(Server.GetNetDiskUploadChunks(ZHANG, "/文档/新.txt", "0000", 3000, 3).ResultData["chunks"]);

            Assert.Equal(new[] { "文档" }, Names(Server.GetNetDiskDirs(ZHANG)));
            Assert.Equal(new[] { "文档" }, Names(Server.GetNetDiskFiles(ZHANG, false)));
            // With true only the folder is listed; with false the file beside it appears as well.
            Assert.Equal(new[] { "2024" }, Names(Server.GetNetDiskFiles(ZHANG, true, "/文档")));
            Assert.Equal(new[] { "2024", "报告.txt" }, Names(Server.GetNetDiskFiles(ZHANG, false, "/文档")));
            MCNetDiskFile file = Server.GetNetDiskFileInfo(ZHANG, "/文档/报告.txt").ResultData;
            Assert.Equal(3000, file.Size);
            Assert.Equal(md5, file.Md5);

            // Renaming a folder moves everything under it: the nested folder is found under the
            // new name, and the old path returns 1.
            Assert.Equal(0, Server.RenameNetDisk(ZHANG, "/文档", "资料", true).Status);
            Assert.True(Server.GetNetDiskFileInfo(ZHANG, "/资料/2024/报告").ResultData.IsDir);
            Assert.Equal(1, Server.GetNetDiskFileInfo(ZHANG, "/文档/报告.txt").Status);
            Assert.Equal(1, Server.RenameNetDisk(ZHANG, "/文档", "别的", true).Status);
            Assert.Equal(0, Server.DeleteNetDisk(ZHANG, "/资料/2024", true).Status);
            Assert.Equal(new[] { "报告.txt" }, Names(Server.GetNetDiskFiles(ZHANG, false, "/资料")));
            // A path that was already deleted returns 1.
            Assert.Equal(1, Server.DeleteNetDisk(ZHANG, "/资料/2024", true).Status);

            Assert.Contains("token=", Server.GetAutoLoginUrl(ZHANG).ResultData.CheckGetValue("url"));
            Assert.Equal(0, Server.CheckIsDesktopUser(LI).Status);
            Assert.Equal(1, Server.CheckIsDesktopUser(STRANGER).Status);
            // An empty user name yields null instead of a result object.
            Assert.Null(Server.GetNetDiskDirs(""));
        }

        [Fact]
        public void UploadAndDownloadFilesImagesAndAvatars()
        {
            SignIn(ZHANG, "zhang123");
            // Pairs each upload call with its matching download, so the loop runs the same round
            // trip for files, images and avatars.
            var transfers = new (Func<string, HttpRequestOut, MCServerResult<JObject>> upload, Func<string, string, HttpRequestOut, bool> download)[]
            {
                (Server.ChatUploadFile, Server.ChatDownloadFile),
                (Server.ChatUploadImage, Server.ChatDownloadImage),
                (Server.ChatUploadAvatar, Server.ChatDownloadAvatar)
            };

            for (int i = 0; i < transfers.Length; i++)
            {
                string path = WriteFile("file" + i + ".bin", 150000 + i);
                string saved = Path.Combine(mstrFolder, "saved" + i + ".bin");
                // A fresh handle before each transfer limits the Timeout check to that one call.
                Server.movTimeForUpdataHandle = new MCTimeoutHandle();
                string fileKey = transfers[i].upload(path, new HttpRequestOut()).ResultData.CheckGetValue("fileKey");
                Assert.Equal(Server.DefaultProgressTimeoutValue, Server.movTimeForUpdataHandle.Timeout);
                Server.movTimeForUpdataHandle = new MCTimeoutHandle();

                Assert.True(transfers[i].download(fileKey, saved, new HttpRequestOut()));
                Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(saved));
                Assert.Equal(Server.DefaultProgressTimeoutValue, Server.movTimeForUpdataHandle.Timeout);
            }

            string avatar = WriteFile("avatar.png", 2000);
            string link = "http://x6.zalviza.cn/MCServer/index1_upload/avatar.action?fileKey="
                + Server.ChatUploadAvatar(avatar, null).ResultData.CheckGetValue("fileKey");
            string savedAvatar = Path.Combine(mstrFolder, "avatar.saved");
            // The avatar download also accepts a full link that carries the fileKey, in place of a
            // bare key.
            Assert.True(Server.ChatDownloadAvatar(link, savedAvatar, new HttpRequestOut()));
            Assert.Equal(File.ReadAllBytes(avatar), File.ReadAllBytes(savedAvatar));

            HttpRequestOut answer = new HttpRequestOut();
            Assert.False(Server.ChatDownloadFile("unknown", Path.Combine(mstrFolder, "none.bin"), answer));
            // The failed download still records the HTTP status in the answer object passed in.
            Assert.Equal(404, answer.StatusCode);
            Assert.False(Server.ChatDownloadAvatar(link.Replace("fileKey=", "fileKey=unknown"), Path.Combine(mstrFolder, "none.png"), answer));
            // An empty path makes the upload return null, and a blank save path makes the avatar
            // download return false even without an answer object.
            Assert.Null(Server.ChatUploadImage("", null));
            Assert.False(Server.ChatDownloadAvatar("key", " ", null));
        }
    }
}
