/*
 * Checks the account-level calls of the server under test: bound mail accounts, mail settings,
 * contacts, OA binding, app calls and system notices. Each test signs in as one of the fixed users
 * and asserts on status codes or result data. AppCalls also reads Stub.Data to see what the
 * requests carried. Changes made in one step are read back by a later call in the same test, so
 * the order of the assertions matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using Xunit;

namespace MailChatControl.Tests
{
    public class MailAndUserTests : StubTest
    {
        [Fact]
        public void BoundMailAccounts()
        {
            SignIn(ZHANG, "zhang123");

            // The address added with true is later expected to report mail status true.
            Assert.True(Server.UserAddMail("a@qq.test", "pa", true).ResultData);
            Assert.True(Server.UserAddMail("b@qq.test", "pb", false).ResultData);
            Assert.Equal(1, Server.UserAddMail("", "p", true).Status);
            // Bound addresses are listed after the account's own address, in the order they were
            // added.
            Assert.Equal(new[] { "zhang@163.test", "a@qq.test", "b@qq.test" }, Server.UserEmail().ResultData.Select(m => m.Email));
            Assert.Equal(0, Server.UserResendAuth("a@qq.test").Status);
            Assert.Equal(1, Server.UserResendAuth(STRANGER).Status);
            // Validation returns the address on the right password and status 1 on a wrong one.
            Assert.Equal("b@qq.test", Server.UserValidateMail("b@qq.test", "pb").ResultData);
            Assert.Equal(1, Server.UserValidateMail("b@qq.test", "wrong").Status);
            Assert.True(Server.UserGetMailStatus("a@qq.test").ResultData);

            Assert.True(Server.UserDeleteMail("a@qq.test").ResultData);
            // Deleting an address that is no longer bound returns 1, and the address drops out of
            // the list.
            Assert.Equal(1, Server.UserDeleteMail("a@qq.test").Status);
            Assert.Equal(new[] { "zhang@163.test", "b@qq.test" }, Server.UserEmail().ResultData.Select(m => m.Email));
        }

        [Fact]
        public void MailInformationAndSettings()
        {
            SignIn(ZHANG, "zhang123");
            // Reads the record, changes three fields locally and writes the whole object back with
            // MailSetInfo; MailSetting and UserGetMailStatus then reflect the change.
            MCMail mail = Server.MailGetInfo("zhang@163.test").ResultData;
            mail.Password = "newpass";
            mail.Reply = "外出，稍后回复";
            mail.AlwaysOffline = true;

            Assert.Equal(0, Server.MailSetInfo(mail).Status);

            Assert.Equal(1, Server.MailGetInfo(STRANGER).Status);
            JObject setting = Server.MailSetting("zhang@163.test").ResultData;
            Assert.Equal("外出，稍后回复", (string)setting["reply"]);
            Assert.True((bool)setting["alwaysOffline"]);
            // After the save with AlwaysOffline set, the mail status of this address is expected
            // to be false.
            Assert.False(Server.UserGetMailStatus("zhang@163.test").ResultData);
            Assert.Equal(ZHANG, (string)Server.MailGetInfos(0, null).ResultData["email"]);
            Assert.True((bool)Server.MailGetInfos(0).ResultData["beian"]);
            Assert.Equal("http://avatar.test/zhang.png", Server.MailSetAvatar("http://avatar.test/zhang.png").ResultData);
            // Of the three domains passed, only one is expected as a key.
            Assert.Equal(new[] { "mailchat.test" }, Server.UserOfficeBeian(new List<string> { "other.test", "mailchat.test", "x.test" }).ResultData.Keys);
            Assert.Equal(new[] { "项目讨论", "日常沟通", "技术支持" }, Server.ChatTopic().ResultData);
            Assert.Equal(1, Server.ChatUserIM(LI).ResultData);
            Assert.Equal(0, Server.ChatUserIM(STRANGER).ResultData);
        }

        [Fact]
        public void Contacts()
        {
            SignIn(ZHANG, "zhang123");

            Func<JObject, IEnumerable<string>> emails = jo => jo["users"].Select(u => (string)u["email"]);
            // The numeric argument selects which contacts come back: the later value yields only
            // WANG unless the flag is true, in which case it yields three.
            Assert.Equal(new[] { LI, WANG }, emails(Server.ContactEIS(1700000050000).ResultData));
            Assert.Equal(new[] { WANG }, emails(Server.ContactAsyncEIS(1700000150000, false).ResultData));
            Assert.Equal(3, emails(Server.ContactAsyncEIS(1700000150000, true).ResultData).Count());
            Assert.Equal(3, emails(Server.ContactResetORG().ResultData).Count());
            Assert.Equal(new[] { "friend1@qq.test", "friend2@163.test" }, emails(Server.PersonalContactAsync().ResultData));
        }

        [Fact]
        public void OAWithAndWithoutBinding()
        {
            SignIn(ZHANG, "zhang123");
            // ZHANG is expected to have an OA binding and LI none, so the same calls give opposite
            // results after switching users.
            Assert.True(Server.OAUserCheck());
            Assert.Equal("oa-1001", (string)Server.OAHasBinding().ResultData["oaId"]);
            Assert.Equal("loginName", Server.OACheckParameter().ResultData.CheckGetValue("account"));

            SignIn(LI, "li123");
            Assert.False(Server.OAUserCheck());
            Assert.Equal(1, Server.OAHasBinding().Status);
        }

        [Fact]
        public void AppCalls()
        {
            SignIn(LI, "li123");
            // Milliseconds since the Unix epoch in UTC, taken before the calls so that
            // AppSystemTime can be checked to fall within one minute after it.
            long before = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

            Assert.Equal(0, Server.WriteAppLog("E100", ZHANG, "启动失败").Status);
            Assert.True(Server.AppReport(LI, false, "连接超时"));

            // Index 0 reads the first entry recorded under appLogs and, below, under appReports.
            Assert.Equal("E100", (string)Stub.Data["appLogs"][0]["err_code"]);
            Assert.Equal(ZHANG, (string)Stub.Data["appLogs"][0]["object_user_id"]);
            Assert.Equal("1", (string)Stub.Data["appReports"][0]["isSuccessful"]);
            Assert.Equal("连接超时", (string)Stub.Data["appReports"][0]["errorInfo"]);
            Assert.Equal("3.2.1", (string)Server.AppUpdate().ResultData["version"]);
            Assert.InRange(Server.AppSystemTime().ResultData, before, before + 60000);
            Assert.Equal(30, (int)Server.GetAppConfig().ResultData["heartbeat"]);
        }

        [Fact]
        public void SystemNotices()
        {
            SignIn(ZHANG, "zhang123");
            Func<int, int, IEnumerable<string>> subjects = (count, skip) =>
                Server.GetSystemNotices(count, skip).ResultData["notices"].Select(n => (string)n["subject"]);

            // Notices go to LI, with the first flag set, to ZHANG with the second flag set, and
            // with a null recipient; ZHANG's list holds the last three, newest first.
            Assert.Equal(0, Server.SendSystemNotice("给李四", "c", LI, false, false).Status);
            Assert.Equal(0, Server.SendSystemNotice("全域", "c", LI, true, false).Status);
            Assert.Equal(0, Server.SendSystemNotice("测试", "c", ZHANG, false, true).Status);
            // The id of this notice is kept so it can be marked read below.
            string id = Server.SendSystemNotice("给自己", "c", null, false, false).ResultData.CheckGetValue("id");

            Assert.Equal(new[] { "给自己", "测试", "全域" }, subjects(20, 0));
            // A count of 1 after skipping 1 returns only the second entry.
            Assert.Equal(new[] { "测试" }, subjects(1, 1));
            Assert.Equal(3, Server.GetUnreadSystemNoticesCount());
            // Reading a known id lowers the unread count from 3 to 2; an unknown id returns false
            // and leaves the count alone.
            Assert.True(Server.ReadNotice(id));
            Assert.False(Server.ReadNotice("unknown"));
            Assert.Equal(2, Server.GetUnreadSystemNoticesCount());

            SignIn(LI, "li123");
            // LI sees the flagged notice and the one addressed to LI, while ZHAO sees none of the
            // four.
            Assert.Equal(new[] { "全域", "给李四" }, subjects(20, 0));
            SignIn(ZHAO, "zhao123");
            Assert.Empty(subjects(20, 0));
        }
    }
}
