// Stand-in for the MailChat backend: sign-in, mail accounts and user, contacts, OA, app and notices.
using System;
using System.Linq;

using Newtonsoft.Json.Linq;

namespace MCServerStub
{
    public partial class StubServer
    {
        private void RegisterSignIn()
        {
            mdicLoginRoutes["sso/osyncUser/osyncUsersearchUserAndLogin1.do"] = r =>
            {
                JObject user = Login(r);
                return user == null ? Fail(LoginFailure(r)) : Ok(new JObject { ["authKey"] = NewSession(user) });
            };
            mdicLoginRoutes["sso/osyncUser/osyncUsersearchUserAndLogin2.do"] = r =>
            {
                JObject user = Login(r);
                if (user == null)
                {
                    return Fail(LoginFailure(r));
                }
                string id = NewId("req");
                Data["requests"][id] = NewSession(user);
                return Ok(new JObject { ["requestSourceID"] = id });
            };
            mdicRoutes["sso/osyncUser/osyncUserstartSynOrg.do"] = r =>
            {
                JToken authKey = Data["requests"][r["requestSourceID"] ?? ""];
                return authKey == null ? Fail("没有此请求") : OkD(new JObject { ["authKey"] = authKey });
            };

            // 同一地址：用户认证(access_token)、验证邮箱(emailaccount)、邮箱信息(email)
            mdicLoginRoutes["common_appendEmail_getUserInfo4PCClient.action"] = r =>
            {
                if (r["emailaccount"] != null || r["email"] != null)
                {
                    return Handle(new Request { Path = "getUserInfo4PCClient/mail", Form = r.Form });
                }
                JObject session = Data["sessions"][r["access_token"] ?? ""] as JObject;
                if (session == null)
                {
                    return Fail("authKey 无效");
                }
                if (string.IsNullOrEmpty((string)session["userKey"]))
                {
                    // 第一次发给会话，之后答同一个
                    session["userKey"] = Guid.NewGuid().ToString("N");
                }
                JObject user = Account((string)session["email"]);
                return Ok(new JObject { ["userKey"] = session["userKey"], ["userName"] = user["name"], ["email"] = user["email"] });
            };
            mdicRoutes["getUserInfo4PCClient/mail"] = r =>
            {
                if (r["emailaccount"] != null)
                {
                    JObject mail = Mail(r.User, r["emailaccount"]);
                    return mail != null && (string)mail["password"] == r["emailpaasword"] ? Ok(mail["email"]) : Fail("邮箱或密码错误");
                }
                JObject found = Mail(r.User, r["email"]);
                return found == null ? Fail("没有绑定此邮箱") : Ok(MailInfo(found));
            };

            mdicRoutes["index1_auth_isNewDevice.action"] = r =>
            {
                JArray devices = Ensure<JArray>(r.User, "devices");
                bool isNew = !devices.Any(d => (string)d == r["deviceKey"]);
                if (isNew)
                {
                    devices.Add(r["deviceKey"]);
                }
                return Ok(new JObject { ["isNew"] = isNew });
            };
            mdicRoutes["index1_sso_pcLogin.action"] = r => Token(r);
            mdicRoutes["index3_userLoginCheckForPC.action"] = r => Token(r);
            mdicRoutes["index1_appendEmail/getEmailPermissions.action"] = r => Ok(new JObject
            {
                ["email"] = r["emailaccount"],
                ["owner"] = Mail(r.User, r["emailaccount"]) != null
            });
        }

        private JObject Login(Request r)
        {
            JObject user = Account(r["emailaccount"]);
            bool blnMatch = user != null && (string)user["password"] == r["emailpaasword"];
            return blnMatch && (r["oa_only"] != "y" || user["oa"].HasValues) ? user : null;
        }

        private string LoginFailure(Request r)
        {
            JObject user = Account(r["emailaccount"]);
            return user != null && (string)user["password"] == r["emailpaasword"] ? "该账户没有绑定OA" : "用户名或密码错误";
        }

        private string NewSession(JObject user)
        {
            string authKey = Guid.NewGuid().ToString("N");
            Data["sessions"][authKey] = new JObject { ["email"] = user["email"], ["userKey"] = null };
            return authKey;
        }

        private Answer Token(Request r)
        {
            if (Mail(r.User, r["email"]) == null)
            {
                return Fail("不是此用户的邮箱");
            }
            string token = Guid.NewGuid().ToString("N");
            Data["tokens"][token] = r["email"];
            return Ok(new JObject { ["token"] = token });
        }

        private static JObject MailInfo(JObject mail)
        {
            return new JObject { ["email"] = mail["email"], ["reply"] = mail["reply"], ["alwaysOffline"] = mail["alwaysOffline"] };
        }

        private void RegisterUser()
        {
            // 邮箱账户
            mdicRoutes["index1_getAuthEmails.action"] = r => Ok(new JArray(r.User["mails"].Select(m => MailInfo((JObject)m))));
            mdicRoutes["index1_appendEmail2AuthUser.action"] = r =>
            {
                string email = r["emailAccount"] ?? r["emailaccount"];
                if (string.IsNullOrWhiteSpace(email))
                {
                    return Fail("邮箱地址为空");
                }
                JObject mail = r.User["mails"].Children<JObject>().FirstOrDefault(m => (string)m["email"] == email);
                if (mail == null)
                {
                    ((JArray)r.User["mails"]).Add(mail = new JObject { ["email"] = email, ["reply"] = "", ["alwaysOffline"] = false });
                }
                mail["password"] = r["emailPassword"] ?? r["emailpaasword"];
                return Ok(true);
            };
            mdicRoutes["index1_deleteEmailFromAuthUser.action"] = r =>
            {
                JToken mail = r.User["mails"].FirstOrDefault(m => (string)m["email"] == r["emailAccount"]);
                if (mail == null)
                {
                    return Fail("没有绑定此邮箱");
                }
                mail.Remove();
                return Ok(true);
            };
            mdicRoutes["SendMail_Familiar_Device.action"] = r =>
                r.User["mails"].Any(m => (string)m["email"] == r["emailAccount"]) ? Ok(null) : Fail("没有绑定此邮箱");
            mdicRoutes["index1_getUserSwitch.action"] = r =>
            {
                JObject mail = Mail(r.User, r["email"]);
                return mail == null ? Fail("没有绑定此邮箱") : Ok(!(bool)mail["alwaysOffline"]);
            };
            mdicRoutes["common_appendEmail_setUserInfo4PCClient.action"] = r =>
            {
                JObject mail = Mail(r.User, r["email"]);
                if (mail == null)
                {
                    return Fail("没有绑定此邮箱");
                }
                mail["password"] = r["password"];
                mail["reply"] = r["reply"] == "1" ? r["awayReply"] : "";
                mail["alwaysOffline"] = r["status"] == "0";
                return Ok(null);
            };
            mdicRoutes["index1_appendEmail/getEmailSettingSync.action"] = r =>
            {
                JObject mail = Mail(r.User, r["email"] ?? (string)r.User["email"]);
                return mail == null ? Fail("没有绑定此邮箱") : Ok(MailInfo(mail));
            };
            mdicRoutes["index1_appendEmail/getEmailBeian.action"] = r => Ok(new JObject
            {
                ["email"] = r.User["email"],
                ["beian"] = Data["beianDomains"].Any(d => (string)d == ((string)r.User["email"]).Split('@')[1])
            });
            mdicRoutes["index1_appendEmail/setAvatarBinary.action"] = r => Ok(r.User["avatar"] = r["avatar"]);
            mdicRoutes["index1_checkDomainUserAuth.action"] = r =>
                OkD(new JArray(List(r["domains"]).Where(d => Data["beianDomains"].Any(b => (string)b == (string)d))));
            mdicRoutes["index1_auth_getTopics.action"] = r => Ok(Data["topics"]);
            mdicRoutes["common_appendEmail_getUserInfo2Client.action"] = r => Ok(Account(r["email"]) != null ? 1 : 0);

            // 联系人
            mdicRoutes["common_sso_loginUserAndSearchGroupInEIS.action"] = r => Ok(OrgContacts(Long(r["timestamp"])));
            mdicRoutes["common_sso_asynLogin.action"] = r => OkD(OrgContacts(r["isNew"] == "true" ? long.MinValue : Long(r["timestamp"])));
            mdicRoutes["common_sso_getAsynWorksetInEIS.action"] = r => OkD(OrgContacts(long.MinValue));
            mdicRoutes["common_sso_getLvliyActressListAsync.action"] = r => OkD(new JObject { ["users"] = r.User["contacts"] });

            // OA
            mdicRoutes["common_sso_loginUserValidate.action"] = r => r.User["oa"].HasValues ? Ok(null) : Fail("没有绑定OA");
            mdicRoutes["index1_appendEmail/getBindingInfoFromOa.action"] = r => r.User["oa"].HasValues ? Ok(r.User["oa"]) : Fail("没有绑定OA");
            mdicRoutes["index1_appendEmail/getOaParameterName.action"] = r => Ok(Data["oaParameterNames"]);

            // 日志、反馈、更新
            mdicRoutes["index3_clientLog/saveClientLog.action"] = r => Keep("appLogs", r, "err_time", "err_code", "err_content", "object_user_id");
            mdicRoutes["index3_software/saveInfo.action"] = r => Keep("appReports", r, "mEmail", "isSuccessful", "errorInfo");
            mdicRoutes["index3_software/getInfo.action"] = r => Ok(Data["appUpdate"]);
            mdicRoutes["index1_touch/getSystemTime.action"] = r => Ok(Now());
            mdicRoutes["index3_software/getConfig.action"] = r => Ok(Data["appConfig"]);

            // 系统通知
            mdicRoutes["index1_touch/sendMessage.action"] = r =>
            {
                JObject receiver = Account(r["uid"]) ?? Data["accounts"].Children<JObject>().FirstOrDefault(a => (string)a["name"] == r["uid"]);
                if (receiver == null)
                {
                    return Fail("没有此用户");
                }
                string domain = "@" + ((string)receiver["email"]).Split('@')[1];
                JArray to = r["type"] == "3"
                    ? new JArray(Data["accounts"].Select(a => a["email"]).Where(e => ((string)e).EndsWith(domain, StringComparison.OrdinalIgnoreCase)))
                    : new JArray(receiver["email"]);
                string id = NewId("n");
                ((JArray)Data["notices"]).Add(new JObject
                {
                    ["id"] = id, ["subject"] = r["subject"], ["content"] = r["content"], ["test"] = r["type"] == "1",
                    ["time"] = Now(), ["to"] = to, ["readBy"] = new JArray()
                });
                return Ok(new JObject { ["id"] = id });
            };
            mdicRoutes["index1_touch/getAllMessage.action"] = r =>
            {
                var notices = Notices(r.User).OrderByDescending(n => (long)n["time"]).Skip(int.Parse(r["skip"])).Take(int.Parse(r["count"]));
                return Ok(new JObject { ["notices"] = new JArray(notices.Select(n => new JObject
                {
                    ["id"] = n["id"], ["subject"] = n["subject"], ["content"] = n["content"], ["time"] = n["time"],
                    ["read"] = n["readBy"].Any(e => (string)e == (string)r.User["email"])
                })) });
            };
            mdicRoutes["index1_touch/getAllUnreadedMessage.action"] = r =>
                Ok(Notices(r.User).Count(n => !n["readBy"].Any(e => (string)e == (string)r.User["email"])));
            mdicRoutes["index1_touch/readedMessage.action"] = r =>
            {
                JObject notice = Notices(r.User).FirstOrDefault(n => (string)n["id"] == r["msgId"]);
                if (notice == null)
                {
                    return Fail("没有此通知");
                }
                ((JArray)notice["readBy"]).Add(r.User["email"]);
                return Ok(null);
            };
        }

        private JObject OrgContacts(long lonAfter)
        {
            return new JObject
            {
                ["users"] = new JArray(Data["orgContacts"].Where(c => (long)c["time"] > lonAfter)),
                ["time"] = Now()
            };
        }

        private Answer Keep(string strList, Request r, params string[] fields)
        {
            JObject entry = new JObject { ["user"] = r.User["email"] };
            foreach (string field in fields)
            {
                entry[field] = r[field];
            }
            ((JArray)Data[strList]).Add(entry);
            return Ok(null);
        }

        private System.Collections.Generic.IEnumerable<JObject> Notices(JObject user)
        {
            return Data["notices"].Children<JObject>().Where(n => n["to"].Any(e => (string)e == (string)user["email"]));
        }
    }
}
