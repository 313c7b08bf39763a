/*
 * Tests the chat calls of the server under test. Each test signs in and checks the status codes
 * and JSON it gets back against messages m1 to m10 and group g-100, which are expected to exist
 * already. Every call goes through the Server and SignIn members inherited from StubTest. The Ids
 * and Log helpers turn a "messages" array into a list of message ids, so orderings can be compared
 * directly. Status 0 is treated as success and 1 as refusal throughout.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using Xunit;

namespace MailChatControl.Tests
{
    public class ChatTests : StubTest
    {
        /// <summary>
        /// Static, so one instance serves every test in the class; the tests only read it.
        /// </summary>
        private static readonly MCChat ChatWithLi = new MCChat { ChatType = MCContactType.PrivateChat, PrivateChat = LI };

        /// <summary>
        /// Maps each entry of the "messages" array to its "id" string and keeps the server's order;
        /// a result without that key makes Select throw.
        /// </summary>
        private static IEnumerable<string> Ids(JObject joResult)
        {
            return joResult["messages"].Select(m => (string)m["id"]);
        }

        private IEnumerable<string> Log(MCChat chat, MCMessageType type, long lonMin, long lonMax, bool blnAsc, int inCount, string strKeyword)
        {
            return Ids(Server.ChatLog(chat, type, lonMin, lonMax, blnAsc, inCount, strKeyword).ResultData);
        }

        [Fact]
        public void ChatList()
        {
            SignIn(ZHANG, "zhang123");
            // Rebuilt on each call so it reflects the state after each change; it maps each chat's
            // rid to its top flag, and a duplicate rid would throw in ToDictionary.
            System.Func<Dictionary<string, bool>> chats = () =>
                Server.ChatGetChats(0).ResultData["chats"].ToDictionary(c => (string)c["rid"], c => (bool)c["top"]);
            Assert.Equal(new[] { LI, WANG }, chats().Keys);
            // A nonzero argument narrows the list: only WANG's chat is expected back.
            Assert.Equal(new[] { WANG }, Server.ChatGetChats(1700000004500).ResultData["chats"].Select(c => (string)c["rid"]));

            Assert.Equal(0, Server.ChatSetTop(MCContactType.PrivateChat, LI, true).Status);
            Assert.True(chats()[LI]);
            Assert.Equal(0, Server.ChatDelete(MCContactType.PrivateChat, WANG).Status);
            Assert.Equal(new[] { LI }, chats().Keys);

            // Joining g-100 before the resets brings the group's messages within reach of the
            // all-chat search, so the count of 5 and the empty result after ChatResetAll cover
            // more than the reset private chat.
            Server.ChatJoinGroup("g-100");
            Assert.Equal(0, Server.ChatReset(MCContactType.PrivateChat, LI).Status);
            Assert.Empty(Log(ChatWithLi, MCMessageType.Unknow, 0, 0, true, 0, null));
            Assert.Equal(5, Server.ChatSearchAll("", 20).ResultData["messages"].Count());
            Assert.Equal(0, Server.ChatResetAll().Status);
            Assert.Empty(Server.ChatSearchAll("", 20).ResultData["messages"]);
        }

        [Fact]
        public void MessagesOfAPrivateChatAndAGroupChat()
        {
            SignIn(ZHANG, "zhang123");

            Assert.Equal(new[] { "m1", "m2", "m3", "m4" }, Log(ChatWithLi, MCMessageType.Unknow, 0, 0, true, 10, null));
            // Passing false gives newest first, and the count of 2 caps the list, so only the
            // latest two come back.
            Assert.Equal(new[] { "m4", "m3" }, Log(ChatWithLi, MCMessageType.Unknow, 0, 0, false, 2, null));
            Assert.Equal(new[] { "m2", "m3" }, Log(ChatWithLi, MCMessageType.Unknow, 1700000002000, 1700000003000, true, 10, null));
            Assert.Equal(new[] { "m3", "m2" }, Log(ChatWithLi, MCMessageType.Text, 0, 0, false, 10, "会议"));
            Assert.Equal(new[] { "m4" }, Ids(Server.RunSucceedChatLog(ChatWithLi, MCMessageType.File, 0, 0, true, 10, null).ResultData));
            JArray stats = Server.ChatLogStats(ChatWithLi, MCMessageType.Unknow).ResultData;
            // Each stats row pairs a content_type with how many messages have it.
            Assert.Equal(new[] { "1:3", "3:1" }, stats.Select(s => s["content_type"] + ":" + s["count"]));

            MCChat group = new MCChat { ChatType = MCContactType.ImpromptuChat, ChatId = "g-100" };
            // Before joining, the group log is expected to be empty; the same query after
            // ChatJoinGroup returns three messages.
            Assert.Empty(Log(group, MCMessageType.Unknow, 0, 0, true, 10, null));
            Server.ChatJoinGroup("g-100");
            Assert.Equal(new[] { "m6", "m7", "m8" }, Log(group, MCMessageType.Unknow, 0, 0, true, 10, null));
            Assert.Equal(new[] { "m8" }, Log(group, MCMessageType.Image, 0, 0, true, 10, null));
            // The search spans both the group and the private chat, newest first, and is cut to
            // the requested 4.
            Assert.Equal(new[] { "m8", "m7", "m4", "m3" }, Ids(Server.ChatSearchAll("会议", 4).ResultData));
        }

        [Fact]
        public void SingleMessageRecallAndDelete()
        {
            SignIn(ZHANG, "zhang123");

            Assert.Equal("你好，张三", (string)Server.ChatGetSingleMessage(1, LI, "m1").ResultData["content"]);
            Assert.Equal(1, Server.ChatGetSingleMessage(1, WANG, "m9").Status);
            Assert.Equal(0, Server.ChatRecall(MCContactType.PrivateChat, LI, "m2").Status);
            Assert.Equal(1, Server.ChatRecall(MCContactType.PrivateChat, LI, "m1").Status);
            Assert.Equal(0, Server.UserChatDeleteMessage(true, WANG, "m10").Status);
            Assert.Equal(0, Server.ChatDeleteMessage("", "m5").Status);
            // A second delete of the same message returns 1, and so does the user-scoped delete of
            // it.
            Assert.Equal(1, Server.ChatDeleteMessage("", "m5").Status);
            Assert.Equal(1, Server.UserChatDeleteMessage(true, WANG, "m5").Status);
            // The recalled m2 and the deleted m5 and m10 no longer appear in ZHANG's search, which
            // lists newest first.
            Assert.Equal(new[] { "m4", "m3", "m1" }, Ids(Server.ChatSearchAll("", 10).ResultData));

            // deleted for the user only: the peer still has it
            SignIn(WANG, "wang123");
            Assert.Contains("m10", Ids(Server.ChatSearchAll("", 10).ResultData));
        }

        [Fact]
        public void MergedHistory()
        {
            SignIn(ZHANG, "zhang123");

            MCServerResult created = Server.ChatCreateHostory(LI, "会议安排", new List<string> { "m1", "m2", "m3" });
            // The history_id from the create call is the only link to the saved history; the
            // history keeps the summary and the messages in the order given.
            JObject history = Server.ChatGetHistory(created.ResultData.CheckGetValue("history_id")).ResultData;

            Assert.Equal("会议安排", (string)history["summary"]);
            Assert.Equal(new[] { "m1", "m2", "m3" }, Ids(history));
            Assert.Equal(1, Server.ChatGetHistory("unknown").Status);
        }
    }
}
