/*
 * Tests group creation, membership, listing, invitations and administration through the server
 * under test, always signed in as ZHANG. Most groups are made fresh with CreateGroup, while g-100
 * is expected to exist with ZHANG invited. Membership changes return a check id rather than the
 * member list, so Members resolves that id through ChatCheckAsync before comparing. Two tests flip
 * ConfigHelper.Instance switches, which are process-wide, and then assert the same outcomes under
 * the other setting.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using Xunit;

namespace MailChatControl.Tests
{
    public class GroupTests : StubTest
    {
        /// <summary>
        /// Passing null as the first argument creates a new group; the creator is expected first in
        /// Members, ahead of the listed members.
        /// </summary>
        private MCGroup CreateGroup(string strName, params string[] members)
        {
            return Server.ChatCreateGroup(null, strName, members.ToList()).ResultData;
        }

        private IEnumerable<string> Members(MCServerResult changed)
        {
            // The add and remove calls are expected to return a string-typed result that holds a
            // check id; the cast throws if another result type comes back.
            string checkId = ((MCServerResult<string>)changed).ResultData;
            return Server.ChatCheckAsync(checkId).ResultData["members"].Select(m => (string)m);
        }

        [Fact]
        public void CreateChangeAndDescribeAGroup()
        {
            SignIn(ZHANG, "zhang123");
            MCGroup group = CreateGroup("新群", LI, WANG);
            Assert.Equal(new[] { ZHANG, LI, WANG }, group.Members);
            Assert.Equal(ZHANG, group.Owner);

            // With an existing gid the call changes that group, and the members are expected to
            // become ZHANG plus those passed. With the trailing true, passing WANG leaves the
            // members as they were.
            Assert.Equal(new[] { ZHANG, LI }, Server.ChatCreateGroup(group.Gid, "改名", new List<string> { LI }).ResultData.Members);
            Assert.Equal(new[] { ZHANG, LI }, Server.ChatCreateGroup(group.Gid, "再改名", new List<string> { WANG }, true).ResultData.Members);
            Assert.Equal(new[] { ZHANG, LI, WANG, ZHAO }, Members(Server.ChatGroupAddMember(group.Gid, new List<string> { WANG, ZHAO })));
            Assert.Equal(new[] { ZHANG, LI, WANG }, Members(Server.ChatGroupRemoveMember(group.Gid, new List<string> { ZHAO })));
            // This is a singleton setting, not scoped to this test; the removal after it must
            // still give the expected members.
            ConfigHelper.Instance.UseGroupRemoveMemberPassId = true;
            Assert.Equal(new[] { ZHANG, LI }, Members(Server.ChatGroupRemoveMember(group.Gid, new List<string> { WANG })));

            Assert.Equal(0, Server.ChatGroupRename(group.Gid, "第三个名字").Status);
            Assert.Equal(0, Server.ChatGroupNotice(group.Gid, "周五开会").Status);
            MCGroup info = Server.ChatGetGroupInfo(group.Gid).ResultData;
            Assert.Equal("第三个名字", info.Name);
            Assert.Equal("周五开会", info.Notice);
            Assert.Equal(1, Server.ChatGetGroupInfo("unknown").Status);
        }

        [Fact]
        public void ListJoinLeaveAndDeleteGroups()
        {
            SignIn(ZHANG, "zhang123");
            MCGroup first = CreateGroup("第一个", LI);
            // Taken between the two creations, so ChatGetGroups from this time on is expected to
            // list only the second group.
            long time = Server.AppSystemTime().ResultData;
            MCGroup second = CreateGroup("第二个", WANG);
            System.Func<JObject, IEnumerable<string>> gids = jo => jo["groups"].Select(g => (string)g["gid"]);

            Assert.Equal(new[] { second.Gid }, gids(Server.ChatGetGroups(ZHANG, time).ResultData));
            Assert.Equal(new[] { first.Gid, second.Gid }, gids(Server.ChatGetAllGroups(ZHANG).ResultData));

            Assert.Equal("g-100", (string)Server.ChatGetInvitations().ResultData.Single()["group"]["gid"]);
            Assert.Contains(ZHANG, Server.ChatJoinGroup("g-100").ResultData.Members);
            // Joining a group already joined returns 1, and once joined, the invitation list is
            // empty.
            Assert.Equal(1, Server.ChatJoinGroup("g-100").Status);
            Assert.Empty(Server.ChatGetInvitations().ResultData);
            // ZHANG, now a member of g-100, is refused the delete but may leave; deleting the
            // group ZHANG created succeeds.
            Assert.Equal(1, Server.ChatDeleteGroup("g-100").Status);
            Assert.Equal(0, Server.ChatLeaveGroup("g-100").Status);
            Assert.Equal(0, Server.ChatDeleteGroup(first.Gid).Status);
            Assert.Equal(new[] { second.Gid }, gids(Server.ChatGetAllGroups(ZHANG).ResultData));
        }

        [Fact]
        public void GroupAdministration()
        {
            SignIn(ZHANG, "zhang123");
            string gid = CreateGroup("管理", LI, WANG).Gid;

            Assert.Equal(0, Server.SetGroupAdmin(gid, LI).Status);
            Assert.Equal(new[] { LI }, Server.ChatGetGroupInfo(gid).ResultData.Admins);
            Assert.Equal(0, Server.SetGroupAdmin(gid, LI, true).Status);
            Assert.Empty(Server.ChatGetGroupInfo(gid).ResultData.Admins);
            Assert.Equal(0, Server.UpdateGroupAdmin(gid, new List<string> { LI, WANG }).Status);
            Assert.Equal(new[] { LI, WANG }, Server.ChatGetGroupInfo(gid).ResultData.Admins);
            Assert.Equal(0, Server.UpdateGroupSetting(gid, "allowInvite", "0").Status);
            Assert.Equal("0", Server.ChatGetGroupInfo(gid).ResultData.Settings["allowInvite"]);
            Assert.Equal(0, Server.GroupSetBanAll(gid, true).Status);
            Assert.True(Server.ChatGetGroupInfo(gid).ResultData.BannedAll);

            // Under UseOldAction the test bans and unbans in separate calls; it sets the flag back
            // to false before banning and unbanning in one call.
            ConfigHelper.Instance.UseOldAction = true;
            Server.GroupSetBanMembers(gid, new List<string> { LI, WANG }, null);
            Assert.Equal(new[] { LI, WANG }, Server.GetGroupBannedList(gid).ResultData);
            Server.GroupSetBanMembers(gid, null, new List<string> { LI });
            Assert.Equal(new[] { WANG }, Server.GetGroupBannedList(gid).ResultData);
            ConfigHelper.Instance.UseOldAction = false;
            Server.GroupSetBanMembers(gid, new List<string> { LI }, new List<string> { WANG });
            Assert.Equal(new[] { LI }, Server.GetGroupBannedList(gid).ResultData);

            // ZHAO was never added to this group, and the transfer to ZHAO is refused; once LI
            // owns the group, ZHANG's further transfer returns 1.
            Assert.Equal(1, Server.TransferGroup(gid, ZHAO).Status);
            Assert.Equal(0, Server.TransferGroup(gid, LI).Status);
            Assert.Equal(LI, Server.ChatGetGroupInfo(gid).ResultData.Owner);
            Assert.Equal(1, Server.TransferGroup(gid, WANG).Status);
        }
    }
}
