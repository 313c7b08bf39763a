// An example caller of MailChatControl: signs in with the account on its command line, then creates
// a group and lists the groups, sends the user a notice and reads the unread count, uploads a file
// and downloads it back. Run it with http_proxy pointing at the stand-in (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MailChatControl;

namespace MailChatExample
{
    public static class Program
    {
        /// <summary>
        /// Exits with 2 on wrong usage, 1 when the first request fails, and 0 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: MailChatExample.exe EMAIL PASSWORD");
                return 2;
            }

            MCMail mail = new MCMail(args[0], args[1], null);
            // Becomes the DeviceId and seeds the DeviceKey; without it no request carries keys.
            mail.SetMacAddress("02-00-00-00-00-01");
            // Must come before every MCServer call, since each request reads the account from
            // ConfigHelper.
            ConfigHelper.Instance.UpdateMailInfo(mail);
            // Lets the first request sign in with the stored password.
            ConfigHelper.Instance.MCProtect.IsSavePassword = true;

            MCServer server = MCServer.Instance;
            // The first request also signs in, so its failure stands for a failed sign-in.
            MCServerResult<long> time = server.AppSystemTime();
            if (time.Status != (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED)
            {
                Console.WriteLine("sign-in failed: {0}", time.Message);
                return 1;
            }
            // GetUserInfo_Cache is null until a request has run, so it is read only after the call
            // above.
            Console.WriteLine("signed in as {0}; server time {1}", server.GetUserInfo_Cache().UserName, time.ResultData);

            // A null gid leaves the id to the server; ResultData is null on failure.
            MCGroup group = server.ChatCreateGroup(null, "Example group", new List<string> { "li@mailchat.test" }).ResultData;
            Console.WriteLine("created group {0} '{1}' with {2}", group.Gid, group.Name, string.Join(", ", group.Members));
            // Time 0 asks for all groups.
            var groups = server.ChatGetAllGroups(args[0]).ResultData["groups"].Select(g => (string)g["name"]);
            Console.WriteLine("groups: {0}", string.Join(", ", groups));

            server.SendSystemNotice("Hello", "A notice from the example", args[0], false, false);
            Console.WriteLine("unread notices: {0}", server.GetUnreadSystemNoticesCount());

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "MailChat example file");
            string fileKey = server.ChatUploadFile(file, null).ResultData.CheckGetValue("fileKey");
            string saved = file + ".down";
            bool downloaded = server.ChatDownloadFile(fileKey, saved, null);
            Console.WriteLine("uploaded file key {0}; downloaded back: {1}, same content: {2}",
                fileKey, downloaded, downloaded && File.ReadAllText(saved) == File.ReadAllText(file));
            File.Delete(file);
            File.Delete(saved);
            return 0;
        }
    }
}
