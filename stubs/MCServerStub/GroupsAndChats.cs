// Stand-in for the MailChat backend: groups, group administration, chats, messages and merged history.
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;

namespace MCServerStub
{
    public partial class StubServer
    {
        private const string GROUP_PATH = "index3_appendEmail/";

        private void RegisterGroups()
        {
            mdicRoutes[GROUP_PATH + "saveGroup.action"] = r =>
            {
                JObject group;
                if (string.IsNullOrEmpty(r["gid"]))
                {
                    group = new JObject
                    {
                        ["gid"] = NewId("g"), ["name"] = r["name"], ["owner"] = r.User["email"], ["members"] = new JArray(r.User["email"]),
                        ["admins"] = new JArray(), ["notice"] = "", ["settings"] = new JObject(), ["bannedAll"] = false, ["banned"] = new JArray()
                    };
                    ((JArray)Data["groups"]).Add(group);
                }
                else if ((group = Group(r["gid"])) == null)
                {
                    return Fail("群组不存在");
                }
                else if (r["rename"] == null)
                {
                    group["members"] = new JArray(group["owner"]);
                }

                group["name"] = r["name"];
                if (r["rename"] == null)
                {
                    AddMembers(group, List(r["list"]));
                }
                return Ok(Touch(group));
            };
            mdicRoutes[GROUP_PATH + "addMembers.action"] = r => GroupSet(r, g => AddMembers(g, List(r["addlist"])), true);
            mdicRoutes[GROUP_PATH + "removeMembers.action"] = r => GroupSet(r, g =>
            {
                HashSet<string> remove = new HashSet<string>(List(r["removelist"] ?? r["remove_list"]).Select(m => (string)m));
                g["members"] = new JArray(g["members"].Where(m => !remove.Contains((string)m)));
            }, true);
            mdicRoutes[GROUP_PATH + "getAsynOperationResult.action"] = r =>
            {
                JToken operation = Data["operations"][r["checkIdentity"] ?? ""];
                return operation == null ? Fail("没有此操作") : OkD(operation);
            };
            mdicRoutes[GROUP_PATH + "updateGroup.action"] = r => GroupSet(r, g => g["name"] = r["name"]);
            mdicRoutes[GROUP_PATH + "updateGroupNoticeAdmin.action"] = r => GroupSet(r, g => g["notice"] = r["adminNotice"]);
            mdicRoutes[GROUP_PATH + "updateInvitation.action"] = r =>
            {
                JObject invitation = Invitations(r.User).FirstOrDefault(i => (string)i["group"]["gid"] == r["gid"]);
                if (invitation == null)
                {
                    return Fail("没有此群组的邀请");
                }
                invitation.Remove();
                if (Group(r["gid"]) == null)
                {
                    ((JArray)Data["groups"]).Add(invitation["group"]);
                }
                JObject group = Group(r["gid"]);
                AddMembers(group, new JArray(r.User["email"]));
                return Ok(Touch(group));
            };
            mdicRoutes[GROUP_PATH + "quitGroup.action"] = r =>
            {
                JObject group = Group(r["gid"]);
                JToken member = group == null ? null : group["members"].FirstOrDefault(m => (string)m == (string)r.User["email"]);
                if (member == null)
                {
                    return Fail("不是此群组的成员");
                }
                member.Remove();
                Touch(group);
                return Ok(null);
            };
            mdicRoutes[GROUP_PATH + "dismissGroup.action"] = r =>
            {
                JObject group = Group(r["gid"]);
                if (group == null || (string)group["owner"] != (string)r.User["email"])
                {
                    return Fail("只有群主可以解散群组");
                }
                group.Remove();
                return Ok(null);
            };
            mdicRoutes[GROUP_PATH + "getGroups2PCClient.action"] = r => Ok(new JObject
            {
                ["groups"] = new JArray(Data["groups"].Where(g => IsMember(g, r.User) && (long)g["time"] > Long(r["time"])))
            });
            mdicRoutes[GROUP_PATH + "getInvitations2PCClient.action"] = r => Ok(new JArray(Invitations(r.User)));
            mdicRoutes[GROUP_PATH + "getGroup2Display.action"] = r =>
            {
                JObject group = Group(r["id"]);
                return group == null ? Fail("群组不存在") : Ok(group);
            };

            // 群组管理
            mdicRoutes[GROUP_PATH + "newOwner.action"] = r =>
            {
                JObject group = Group(r["gid"]);
                if (group == null || (string)group["owner"] != (string)r.User["email"] || !group["members"].Any(m => (string)m == r["rid"]))
                {
                    return Fail("只有群主可以转给群成员");
                }
                group["owner"] = r["rid"];
                Touch(group);
                return Ok(null);
            };
            mdicRoutes[GROUP_PATH + "managerGroup.action"] = r => GroupSet(r, g =>
            {
                List<string> admins = g["admins"].Select(a => (string)a).Where(a => a != r["uid"]).ToList();
                if (r["remove"] != "y")
                {
                    admins.Add(r["uid"]);
                }
                g["admins"] = new JArray(admins);
            });
            mdicRoutes[GROUP_PATH + "updateGroupMangerSetting.action"] = r => GroupSet(r, g => g["admins"] = List(r["mangers"]));
            mdicRoutes[GROUP_PATH + "setGroupSetting.action"] = r => GroupSet(r, g => g["settings"][r["key"]] = r["value"]);
            mdicRoutes[GROUP_PATH + "openGroupBanned.action"] = r => GroupSet(r, g =>
            {
                if (r["banedType"] == "1")
                {
                    g["bannedAll"] = r["value"] == "1";
                    return;
                }
                HashSet<string> unban = new HashSet<string>(List(r["unBanedMember"]).Select(m => (string)m));
                g["banned"] = new JArray(g["banned"].Select(m => (string)m).Concat(List(r["banedMember"]).Select(m => (string)m))
                    .Distinct().Where(m => !unban.Contains(m)));
            });
            mdicRoutes[GROUP_PATH + "closeGroupBanned.action"] = r =>
            {
                JObject group = Group(r["gid"]);
                return group == null ? Fail("群组不存在") : Ok(group["banned"]);
            };
        }

        private JObject Group(string strGid)
        {
            return Data["groups"].Children<JObject>().FirstOrDefault(g => (string)g["gid"] == strGid);
        }

        private JObject Touch(JObject group)
        {
            group["time"] = Now();
            return group;
        }

        private static bool IsMember(JToken group, JObject user)
        {
            return group != null && group["members"].Any(m => (string)m == (string)user["email"]);
        }

        private static void AddMembers(JObject group, JArray members)
        {
            group["members"] = new JArray(group["members"].Concat(members).Select(m => (string)m).Distinct());
        }

        private IEnumerable<JObject> Invitations(JObject user)
        {
            return Data["invitations"].Children<JObject>().Where(i => (string)i["to"] == (string)user["email"]);
        }

        /// <summary>
        /// 修改群组；blnCheck 时记下修改后的成员，返回检查ID（getAsynOperationResult）
        /// </summary>
        private Answer GroupSet(Request r, Action<JObject> change, bool blnCheck = false)
        {
            JObject group = Group(r["gid"]);
            if (group == null)
            {
                return Fail("群组不存在");
            }
            change(group);
            Touch(group);
            if (!blnCheck)
            {
                return Ok(null);
            }
            string id = NewId("op");
            Data["operations"][id] = new JObject { ["gid"] = group["gid"], ["members"] = group["members"].DeepClone() };
            return Ok(id);
        }

        private void RegisterChats()
        {
            mdicRoutes["index3_chat/getAllChatSync.action"] = r =>
            {
                JObject top = r.User["top"] as JObject ?? new JObject();
                var chats = Visible(r.User).GroupBy(m => ChatKey(m, r.User))
                    .Where(c => !Hidden(r.User, "deleted").Any(d => (string)d == c.Key) && c.Max(m => (long)m["time"]) > Long(r["time"]))
                    .Select(c => new JObject
                    {
                        ["type"] = (int)c.First()["type"], ["rid"] = c.Key.Substring(2), ["top"] = (bool?)top[c.Key] ?? false,
                        ["time"] = c.Max(m => (long)m["time"])
                    });
                return Ok(new JObject { ["chats"] = new JArray(chats) });
            };
            mdicRoutes["index3_chat/changeChatStatus.action"] = r =>
            {
                JObject top = Ensure<JObject>(r.User, "top");
                top[(r["chatType"] == "1" ? "3:" : "4:") + r["rid"]] = r["status"] == "1";
                return Ok(null);
            };
            mdicRoutes[GROUP_PATH + "deleteChat.action"] = r =>
            {
                Hidden(r.User, "deleted").Add(r["peer"] != null ? "3:" + r["peer"] : "4:" + r["gid"]);
                return Ok(null);
            };
            mdicRoutes["index3_chat/clearChat.action"] = r =>
            {
                JArray hidden = Hidden(r.User, "cleared");
                foreach (JObject message in Visible(r.User).Where(m => r["type"] == "0" || ChatKey(m, r.User) == r["type"] + ":" + r["rid"]).ToList())
                {
                    hidden.Add(message["id"]);
                }
                return Ok(null);
            };
            mdicRoutes["index3_chat/getChatMessage.action"] = r =>
            {
                long lonMin = Long(r["min_time"]), lonMax = Long(r["max_time"]);
                var messages = Chat(r).Where(m => (long)m["time"] >= lonMin && (lonMax <= 0 || (long)m["time"] <= lonMax))
                    .Where(m => string.IsNullOrEmpty(r["keyword"]) || ((string)m["content"]).Contains(r["keyword"]));
                messages = r["asc"] == "y" ? messages.OrderBy(m => (long)m["time"]) : messages.OrderByDescending(m => (long)m["time"]);
                int count = int.Parse(r["count"] ?? "0");
                return OkD(new JObject { ["messages"] = new JArray(count > 0 ? messages.Take(count) : messages) });
            };
            mdicRoutes["index3_chat/getStatistic.action"] = r => Ok(new JArray(Chat(r).GroupBy(m => (int)m["content_type"]).OrderBy(g => g.Key)
                .Select(g => new JObject { ["content_type"] = g.Key, ["count"] = g.Count() })));
            mdicRoutes["index3/chat/search.action"] = r => Ok(new JObject
            {
                ["messages"] = new JArray(Visible(r.User).Where(m => ((string)m["content"]).Contains(r["keyword"] ?? ""))
                    .OrderByDescending(m => (long)m["time"]).Take(int.Parse(r["count"])))
            });
            mdicRoutes["index3_chat/getSingleChatMessage.action"] = r =>
            {
                JObject message = Visible(r.User).FirstOrDefault(m => (string)m["id"] == r["id"]);
                return message == null ? Fail("没有此消息") : Ok(message);
            };
            mdicRoutes["index3_chat/withdrawMessage.action"] = r =>
            {
                JObject message = Visible(r.User).FirstOrDefault(m => (string)m["id"] == r["jobId"]);
                if (message == null || (string)message["from"] != (string)r.User["email"])
                {
                    return Fail("只能撤回自己的消息");
                }
                message.Remove();
                return Ok(null);
            };
            mdicRoutes["common_sso_deleteMessage.action"] = r =>
            {
                JObject message = Visible(r.User).FirstOrDefault(m => (string)m["id"] == (r["msgId"] ?? r["jobId"]));
                if (message == null)
                {
                    return Fail("没有此消息");
                }
                Hidden(r.User, "cleared").Add(message["id"]);
                return Ok(null);
            };
            mdicRoutes["index3/chat/createHistory.action"] = r =>
            {
                HashSet<string> ids = new HashSet<string>(List(r["message_list"]).Select(i => (string)i));
                string id = NewId("h");
                Data["histories"][id] = new JObject
                {
                    ["summary"] = r["summary"],
                    ["messages"] = new JArray(Visible(r.User).Where(m => ids.Contains((string)m["id"])).Select(m => m.DeepClone()))
                };
                return Ok(new JObject { ["history_id"] = id });
            };
            mdicRoutes["index3/chat/getHistory.action"] = r =>
            {
                JToken history = Data["histories"][r["history_id"] ?? ""];
                return history == null ? Fail("没有此合并记录") : Ok(history);
            };
        }

        /// <summary>
        /// 用户能看到的消息：私聊的双方、群组的成员，除去已清空、删除的
        /// </summary>
        private IEnumerable<JObject> Visible(JObject user)
        {
            string email = (string)user["email"];
            JArray cleared = Hidden(user, "cleared");
            return Data["messages"].Children<JObject>().Where(m => !cleared.Any(c => (string)c == (string)m["id"]) && ((string)m["from"] == email
                || ((int)m["type"] == 3 ? (string)m["rid"] == email : IsMember(Group((string)m["rid"]), user))));
        }

        /// <summary>
        /// 请求中的聊天(rid, type)的消息，type 为空或 0 时为全部；content_type 过滤
        /// </summary>
        private IEnumerable<JObject> Chat(Request r)
        {
            string type = r["type"] ?? "0";
            return Visible(r.User).Where(m => (type == "0" || ChatKey(m, r.User) == type + ":" + r["rid"])
                && (r["content_type"] == null || (string)m["content_type"] == r["content_type"]));
        }

        private static string ChatKey(JObject message, JObject user)
        {
            string peer = (int)message["type"] == 4 || (string)message["from"] == (string)user["email"] ? (string)message["rid"] : (string)message["from"];
            return message["type"] + ":" + peer;
        }

        private static JArray Hidden(JObject user, string strKind)
        {
            return Ensure<JArray>(user, strKind);
        }
    }
}
