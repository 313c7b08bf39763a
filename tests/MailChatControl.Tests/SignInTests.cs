using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using Xunit;

namespace MailChatControl.Tests
{
    public class MessageCompareByIdTests
    {
        [Fact]
        public void DistinctKeepsOneMessageOfEachId()
        {
            // Ids a, b, a, c, b: Distinct with the comparer keeps the first message of each id in
            // input order, giving a, b, c.
            List<MCMessage> messages = new[] { "a", "b", "a", "c", "b" }.Select(id => new MCMessage { Id = id }).ToList();

            List<string> ids = messages.Distinct(new MessageCompareById()).Select(m => m.Id).ToList();

            Assert.Equal(new[] { "a", "b", "c" }, ids);
        }
    }

    public class SignInTests : StubTest
    {
        [Fact]
        public void FirstCallSignsInAndLaterCallsReuseTheKeys()
        {
            UseAccount(ZHANG, "zhang123");

            // No request has been made since UseAccount, so this call has to sign in before it can
            // use the keys.
            Assert.Equal(0, Server.UserNewDevice().Status);
            MCUserInfo info = Server.GetUserInfo_Cache();
            string userKey = info.UserKey;
            Assert.Equal("张三", info.UserName);
            Assert.False(string.IsNullOrEmpty(info.AuthKey));

            Assert.Equal(0, Server.ChatTopic().Status);
            Assert.Equal(userKey, Server.GetUserInfo_Cache().UserKey);
            Assert.Single(Stub.Data["sessions"].Children());

            Assert.Equal(0, Server.UserAuthentication().Status);
            Assert.Equal(0, Server.ChatTopic().Status);
        }

        [Fact]
        public void ACallBeforeTheAccountIsSetFailsWithoutThrowing()
        {
            // With no account stored there is nothing to sign in with, and the call reports FAILD
            // instead of throwing.
            ConfigHelper.Instance.UpdateMailInfo(null);

            MCServerResult<MCGroup> result = Server.ChatCreateGroup(null, "group", new List<string> { LI });

            Assert.Equal((int)MCServerResult.ENUM_SEVER_STATE.FAILD, result.Status);
        }

        [Fact]
        public void WrongPasswordOrMissingOABindingIsRefused()
        {
            MCServerResult wrong = Server.UserValidateEIS(ZHANG, "wrong");
            // The third argument asks for the OA binding check, which LI's account fails.
            MCServerResult noOA = Server.UserValidateEIS(LI, "li123", true);

            Assert.Equal((int)MCServerResult.ENUM_SEVER_STATE.FAILD, wrong.Status);
            Assert.Equal("用户名或密码错误", wrong.Message);
            Assert.Equal("该账户没有绑定OA", noOA.Message);
            Assert.Equal(0, Server.UserValidateEIS(ZHANG, "zhang123", true).Status);
        }

        [Fact]
        public void OfficeSignInGivesAnAuthKeyForTheRequestId()
        {
            SignIn(ZHANG, "zhang123");

            MCServerResult request = Server.AsyncUserVerifyOffice(ZHANG, "zhang123");
            MCServerResult<Newtonsoft.Json.Linq.JObject> result = Server.CheckAsyncResult(request.ResultData.CheckGetValue("requestSourceID"));
            Stopwatch watch = Stopwatch.StartNew();
            // The elapsed-time assertion shows that an unknown id is retried for at least the
            // given 300 before the call gives up.
            MCServerResult<Newtonsoft.Json.Linq.JObject> unknown = Server.CheckAsyncResult("unknown", 300);

            Assert.Equal(0, result.Status);
            Assert.NotNull(Stub.Data["sessions"][result.ResultData.CheckGetValue("authKey")]);
            Assert.Equal((int)MCServerResult.ENUM_SEVER_STATE.FAILD, unknown.Status);
            Assert.True(watch.ElapsedMilliseconds >= 300);
        }

        [Fact]
        public void DeviceAndSingleSignOnChecks()
        {
            SignIn(ZHANG, "zhang123");

            // The same device reports itself new only on its first check.
            Assert.True((bool)Server.UserNewDevice().ResultData["isNew"]);
            Assert.False((bool)Server.UserNewDevice().ResultData["isNew"]);
            Assert.NotNull(Server.UserPCLogin(ZHANG).ResultData.CheckGetValue("token"));
            Assert.NotNull(Server.UserOKRLogin("zhang@163.test").ResultData.CheckGetValue("token"));
            Assert.Equal(1, Server.UserPCLogin(STRANGER).Status);
            Assert.Equal(1, Server.UserOKRLogin(LI).Status);
            Assert.True((bool)Server.UserEmailPermission(ZHANG).ResultData["owner"]);
            Assert.False((bool)Server.UserEmailPermission(LI).ResultData["owner"]);
        }

        [Fact]
        public void NoAnswerFromTheServerEndsInASystemError()
        {
            SignIn(ZHANG, "zhang123");
            // Port 0 lets the OS pick a free port, and stopping the listener leaves nothing there,
            // so every proxied request is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);

            MCNetDiskResult result = Server.GetNetDiskDirs(ZHANG);

            Assert.Equal((int)MCServerResult.ENUM_SEVER_STATE.FAILD, result.Status);
            Assert.StartsWith("系统异常，稍后重试(", result.Message);
            // For "系统异常，稍后重试(601)", Split gives ["系统异常，稍后重试", "601", ""], so index 1 is the number
            // inside the parentheses.
            Assert.True(int.Parse(result.Message.Split('(', ')')[1]) >= 600);
        }
    }
}
