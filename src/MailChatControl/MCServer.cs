/*
 * Wraps the client's HTTP calls to the chat and mail back end behind one shared MCServer instance.
 * Nearly every public method follows the same path: it gets credential fields from
 * GetUserInfoParameter, adds its own form fields, posts them as UTF-8 through
 * Tools.HttpRequestTimelyTask, and turns the JSON reply into an MCServerResult, a typed variant, a
 * bool or a count. A reply is read as an object: status carries the server's outcome, d carries a
 * message or payload, and result carries the data that the ParseResult helpers extract. Getting
 * the credentials can itself call UserValidateEIS and UserAuthentication to refill missing keys,
 * so one call may cost several round trips. Polling calls go through ForRunReturnCheck. Every call
 * blocks its thread until the exchange and any retries end.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;

using Tools;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MailChatControl
{
    public partial class MCServer
    {
        private static string TEST_API_SERVER = "http://192.168.1.174/MCServer/";

        /// <summary>
        /// Base address for every endpoint below. The endpoint fields are static initializers built
        /// from CURRENT_SERVER, so they are computed once, when the type is first initialized.
        /// Assigning API_SERVER later changes what CURRENT_SERVER returns, but the URLs built
        /// earlier stay as they were.
        /// </summary>
        public static string API_SERVER = "http://x6.zalviza.cn/MCServer/";

        /// <summary>
        /// Reads API_SERVER each time it is evaluated. The endpoint fields run in declaration order
        /// after API_SERVER is set, so each one captures the value it had at type initialization.
        /// </summary>
        private static string CURRENT_SERVER
        {
            get
            {
                return MCServer.API_SERVER;
            }
        }

        /// <summary>
        /// Posted by UserValidateEIS. GetUserInfoParameter also calls that method when it needs to
        /// recover a missing AuthKey, so this login can run before almost any request.
        /// </summary>
        private static string USER_VERIFY_EIS = CURRENT_SERVER + "sso/osyncUser/osyncUsersearchUserAndLogin1.do";
        /// <summary>
        /// Used by AsyncUserVerifyOffice with exactly the same form fields as USER_VERIFY_EIS; only
        /// the target path differs.
        /// </summary>
        private static string ASYNC_USER_VERIFY_EIS = CURRENT_SERVER + "sso/osyncUser/osyncUsersearchUserAndLogin2.do";
        /// <summary>
        /// Polled by CheckAsyncResult with requestSourceID. A reply counts only when status is "0"
        /// and d holds an object.
        /// </summary>
        private static string ASYNC_RESULT = CURRENT_SERVER + "sso/osyncUser/osyncUserstartSynOrg.do";

        private static string USER_OFFICE_BEIAN = CURRENT_SERVER + "index1_checkDomainUserAuth.action";

        /// <summary>
        /// USER_AUTH, USER_GET_USER, MAIL_AUTHENTICATION_JSON and MAIL_VALIDATE all resolve to the
        /// same path. UserAuthentication, UserValidateMail and MailGetInfo differ only in the
        /// fields they post to it.
        /// </summary>
        private static string USER_AUTH = CURRENT_SERVER + "common_appendEmail_getUserInfo4PCClient.action";

        private static string USER_EMAILS = CURRENT_SERVER + "index1_getAuthEmails.action";
        private static string USER_TOPICS = CURRENT_SERVER + "index1_auth_getTopics.action";
        private static string USER_LOGOUT = CURRENT_SERVER + "index1_auth_logout.action";
        private static string USER_REGISTER = CURRENT_SERVER + "index1_auth_setNewUser.action";
        private static string USER_VALID_USERNAME = CURRENT_SERVER + "index1_auth_isValidUserName.action";
        private static string USER_NEW_DEVICE = CURRENT_SERVER + "index1_auth_isNewDevice.action";
        private static string USER_ADD_MAIL = CURRENT_SERVER + "index1_appendEmail2AuthUser.action";
        private static string USER_PC_LOGIN = CURRENT_SERVER + "index1_sso_pcLogin.action";
        private static string USER_GET_MAIL_STATUS = CURRENT_SERVER + "index1_getUserSwitch.action";
        private static string USER_OKR_LOGIN = CURRENT_SERVER + "index3_userLoginCheckForPC.action";
        private static string GET_USERS_STATE = CURRENT_SERVER + "index4_getUsersState.action";

        private static string GET_EMAIL_PERMISSIONS = CURRENT_SERVER + "index1_appendEmail/getEmailPermissions.action";

        private static string USER_DEL_MAIL = CURRENT_SERVER + "index1_deleteEmailFromAuthUser.action";

        /// <summary>
        /// USER_EIS is posted once by ContactEIS. The next three endpoints are each polled through
        /// ForRunReturnCheck until they return an object in d.
        /// </summary>
        private static string USER_EIS = CURRENT_SERVER + "common_sso_loginUserAndSearchGroupInEIS.action";
        private static string USER_ASYNC_EIS = CURRENT_SERVER + "common_sso_asynLogin.action";
        private static string USER_SYNC_ORG = CURRENT_SERVER + "common_sso_getAsynWorksetInEIS.action";
        private static string USER_ASYNC_PERSONAL_CONTACT = CURRENT_SERVER + "common_sso_getLvliyActressListAsync.action";
        /// <summary>
        /// Posted by UserResendAuth with the address under emailAccount.
        /// </summary>
        private static string USER_RESEND_AUTH = CURRENT_SERVER + "SendMail_Familiar_Device.action";
        private static string USER_MAIL_STATUS = CURRENT_SERVER + "index1_updateUserSwitch.action";
        //                 前台程序调用后台程序设置头像，如果设置后更新的数据库中的信息。如果调用的程序不设置邮箱地址、手机号码则默认认为是在调用个人的信息
        private static string USER_SET_AVATAR = CURRENT_SERVER + "index1_appendEmail/setAvatarBinary.action";
        private static string USER_GET_USER = CURRENT_SERVER + "common_appendEmail_getUserInfo4PCClient.action";
        private static string USER_SET_USER = CURRENT_SERVER + "common_appendEmail_setUserInfo4PCClient.action";

        private static string MAIL_AUTHENTICATION = CURRENT_SERVER + "sso/autoLogin.action";
        private static string MAIL_AUTHENTICATION_JSON = CURRENT_SERVER + "common_appendEmail_getUserInfo4PCClient.action";
        private static string MAIL_CHECK = CURRENT_SERVER + "index1_appendEmail/isExist.action";
        private static string MAIL_CHECK35 = CURRENT_SERVER + "index1_appendEmail/isUsernameExist.action";
        private static string MAIL_VALIDATE = CURRENT_SERVER + "common_appendEmail_getUserInfo4PCClient.action";
        /// <summary>
        /// Shared by MailSetting, which keys the request by email, and by the two-argument
        /// MailGetInfos, which keys it by _type and gid.
        /// </summary>
        private static string MAIL_SETTING = CURRENT_SERVER + "index1_appendEmail/getEmailSettingSync.action";

        /// <summary>
        /// These upload paths also serve downloads. ChatDownloadFile, ChatDownloadImage and
        /// ChatDownloadAvatar post to CHAT_UPLOAD, CHAT_UPLOAD_IMAGE and CHAT_UPLOAD_AVATAR
        /// respectively, together with a fileKey.
        /// </summary>
        private static string CHAT_UPLOAD = CURRENT_SERVER + "index1_upload/index.action";
        private static string CHAT_UPLOAD_IMAGE = CURRENT_SERVER + "index1_image/save.action";
        private static string CHAT_UPLOAD_AVATAR = CURRENT_SERVER + "index1_upload/avatar.action";
        private static string CHAT_FILE_DOWNLOAD_URL = CURRENT_SERVER + "index1_file/down.action";
        private static string CHAT_CREATE_GROUP = CURRENT_SERVER + "index3_appendEmail/saveGroup.action";
        private static string CHAT_ADD_MEMBER = CURRENT_SERVER + "index3_appendEmail/addMembers.action";
        private static string CHAT_REMOVE_MEMBER = CURRENT_SERVER + "index3_appendEmail/removeMembers.action";
        private static string CHAT_RENAME_GROUP = CURRENT_SERVER + "index3_appendEmail/updateGroup.action";
        private static string CHAT_NOTICE_GROUP = CURRENT_SERVER + "index3_appendEmail/updateGroupNoticeAdmin.action";
        private static string CHAT_JOIN_GROUP = CURRENT_SERVER + "index3_appendEmail/updateInvitation.action";
        private static string CHAT_LEAVE_GROUPS = CURRENT_SERVER + "index3_appendEmail/quitGroup.action";
        private static string CHAT_DELETE_GROUPS = CURRENT_SERVER + "index3_appendEmail/dismissGroup.action";
        private static string CHAT_GROUPS = CURRENT_SERVER + "index3_appendEmail/getGroups2PCClient.action";
        private static string CHAT_INVITATIONS = CURRENT_SERVER + "index3_appendEmail/getInvitations2PCClient.action";
        private static string CHAT_GROUP = CURRENT_SERVER + "index3_appendEmail/getGroup2Display.action";
        /// <summary>
        /// Posted by ChatUserIM, whose integer result falls back to 3 when the request fails.
        /// </summary>
        private static string CHAT_USER_IM = CURRENT_SERVER + "common_appendEmail_getUserInfo2Client.action";

        /// <summary>
        /// 获取异步请求结果，当请求返回为 202 时调用
        /// </summary>
        private static string CHAT_CHECK_ASYNC = CURRENT_SERVER + "index3_appendEmail/getAsynOperationResult.action";

        //群主转移
        private static string CHAT_TRANSFER_GROUP = CURRENT_SERVER + "index3_appendEmail/newOwner.action";

        //禁言接口
        private static string CHAT_BANNED_GROUP = CURRENT_SERVER + "index3_appendEmail/openGroupBanned.action";
        /// <summary>
        /// GetGroupBannedList posts to this URL. Every ban and unban change from GroupBanSetting
        /// goes to CHAT_BANNED_GROUP instead.
        /// </summary>
        private static string CHAT_BANNED_INFO = CURRENT_SERVER + "index3_appendEmail/closeGroupBanned.action";
        // 群组设置
        private static string CHAT_GROUP_SETTING = CURRENT_SERVER + "index3_appendEmail/setGroupSetting.action";
        // 群组管理员
        private static string CHAT_GROUP_ADMIN = CURRENT_SERVER + "index3_appendEmail/managerGroup.action";
        // 设置群组管理员
        private static string CHAT_GROUP_UPDATE_ADMIN = CURRENT_SERVER + "index3_appendEmail/updateGroupMangerSetting.action";

        //后台推送消息
        private static string CHAT_SEND_NOTICE = CURRENT_SERVER + "index1_touch/sendMessage.action";
        /// <summary>
        /// GetSystemNotices pages through this endpoint with skip and count.
        /// CHAT_GET_UNREAD_NOTICES_COUNT returns a plain count, and CHAT_READ_NOTICE marks one
        /// message by msgId.
        /// </summary>
        private static string CHAT_GET_NOTICES = CURRENT_SERVER + "index1_touch/getAllMessage.action";
        private static string CHAT_GET_UNREAD_NOTICES_COUNT = CURRENT_SERVER + "index1_touch/getAllUnreadedMessage.action";
        private static string CHAT_READ_NOTICE = CURRENT_SERVER + "index1_touch/readedMessage.action";

        // 网盘接口
        private static string NETDISK_GET_ALL = CURRENT_SERVER + "dfs/getAllFilesInfo.action";
        private static string NETDISK_GET_FILE_INFO = CURRENT_SERVER + "dfs/getSingleFileInfo.action";
        private static string NETDISK_GET_UPLOAD_INFO = CURRENT_SERVER + "dfs/getUploadInfo.action";
        private static string NETDISK_CREATE_PATH = CURRENT_SERVER + "dfs/createDirWithPath.action";
        private static string NETDISK_RENAME = CURRENT_SERVER + "dfs/renameFileOrDir.action";
        private static string NETDISK_DELETE = CURRENT_SERVER + "dfs/removeDir.action";
        private static string NETDISK_AUTO_LOGIN = CURRENT_SERVER + "dfs/getAutoLoginUrl.action";                    
        private static string NETDISK_IS_USER = CURRENT_SERVER + "dfs/checkIsUser.action";
        /// <summary>
        /// GetNetDiskUploadChunks posts the file's path, MD5, byte size and chunk count here.
        /// </summary>
        private static string NETDISK_GET_UPLOAD_CHUNKS = CURRENT_SERVER + "dfs/getUploadChunk.action";

        private static string CHAT_DELETE = CURRENT_SERVER + "index3_appendEmail/deleteChat.action";
        private static string CHAT_LOG = CURRENT_SERVER + "index3_chat/getChatMessage.action";
        private static string CHAT_LOG_STATS = CURRENT_SERVER + "index3_chat/getStatistic.action";
        private static string CHAT_CHATS = CURRENT_SERVER + "index3_chat/getAllChatSync.action";
        private static string CHAT_SET_TOP = CURRENT_SERVER + "index3_chat/changeChatStatus.action";
        private static string CHAT_RESET = CURRENT_SERVER + "index3_chat/clearChat.action";
        private static string CHAT_RECALL = CURRENT_SERVER + "index3_chat/withdrawMessage.action";
        /// <summary>
        /// Shared by ChatDeleteMessage, which sends gid and msgId, and by UserChatDeleteMessage,
        /// which sends type, rid and jobId.
        /// </summary>
        private static string CHAT_DELETE_MESSAGE = CURRENT_SERVER + "common_sso_deleteMessage.action";
        private static string CHAT_SEARCH_ALL = CURRENT_SERVER + "index3/chat/search.action";

        //创建合并记录
        private static string CHAT_CREATE_CHAT_HISTORY = CURRENT_SERVER + "index3/chat/createHistory.action";
        //获取合并记录
        private static string CHAT_GET_CHAT_HISTORY = CURRENT_SERVER + "index3/chat/getHistory.action";

        //各类聊天中，获取单条消息
        private static string CHAT_GET_SINGLE_MESSAGE = CURRENT_SERVER + "index3_chat/getSingleChatMessage.action";

        private static string APP_UPDATE = CURRENT_SERVER + "index3_software/getInfo.action";
        private static string APP_REPORT = CURRENT_SERVER + "index3_software/saveInfo.action";
        private static string APP_SYSTEM_TIME = CURRENT_SERVER + "index1_touch/getSystemTime.action";
        private static string APP_CONFIG = CURRENT_SERVER + "index3_software/getConfig.action";
        private static string APP_LOG = CURRENT_SERVER + "index3_clientLog/saveClientLog.action";

        /// <summary>
        /// The one-argument MailGetInfos posts to this path; the two-argument overload uses
        /// MAIL_SETTING.
        /// </summary>
        private static string MAIL_HAS = CURRENT_SERVER + "index1_appendEmail/getEmailBeian.action";

        private static string OA_USER_CHECK = CURRENT_SERVER + "common_sso_loginUserValidate.action";
        private static string OA_HAS_BINDING = CURRENT_SERVER + "index1_appendEmail/getBindingInfoFromOa.action";
        private static string OA_CHECK_PARAMETER = CURRENT_SERVER + "index1_appendEmail/getOaParameterName.action";

        /// <summary>
        /// Holds the single instance handed out by Instance. It is created on first access, not
        /// when the type loads.
        /// </summary>
        private static MCServer mInstance;
        /// <summary>
        /// Lock target used only by the Instance getter, so that threads racing on first access end
        /// up sharing one MCServer.
        /// </summary>
        private static object mInstanceLockObject = new object();

        public static MCServer Instance
        {
            get
            {
                // Double-checked creation. The outer test skips the lock once the instance exists.
                // The inner test, made while holding the lock, stops a thread that was waiting on
                // the lock from building a second instance after the first thread finished.
                if (mInstance == null)
                {
                    lock (mInstanceLockObject)
                    {
                        if (mInstance == null)
                        {
                            mInstance = new MCServer();
                        }
                    }
                }

                return mInstance;
            }
        }

        #region 网盘 NetDisk

        /// <summary>
        /// 获取网盘文件夹 
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <returns></returns>
        public MCNetDiskResult GetNetDiskDirs(string strMail)
        {
            // A blank or null account is logged and returns null, not a FAILD MCNetDiskResult, so
            // callers must test for null as well as for a failure state.
            if (string.IsNullOrWhiteSpace(strMail))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetNetDiskDirs 参数不合法");
                return null;
            }

            string content = null;
            // Starts from the session fields deviceKey, userKey and access_token. With the default
            // is_auth false, this may first refresh missing keys over the network before the
            // listing request goes out.
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["email"] = strMail;
            // Always asks for folders only and sends no path. GetNetDiskFiles lets the caller
            // choose both.
            dicParameter["onlydir"] = "true";

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_GET_ALL, dicParameter, null, null, Encoding.UTF8, out content);
            string msg = null;
            // Three outcomes. A code at or above NO_RESPONSE_CODE gives a system-error message
            // that quotes the code. A lower code that fails CheckRequestStatusCode gives a
            // connection-failure message. An accepted code is decided by the JSON status.
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    // JObject.Parse throws on a body that is not a JSON object. This method does
                    // not catch it, so the exception reaches the caller. The same holds for every
                    // request method here except AppSystemTime and GetLocaleParameter.
                    JObject jResult = JObject.Parse(content);

                    // Any status other than the string "0" is a refusal whose reason text sits in
                    // d. Status "0" hands the whole reply object to MCNetDiskResult as its
                    // payload.
                    if (jResult["status"].ToString() != "0")
                    {
                        msg = jResult["d"].ToString();
                    }
                    else
                    {
                        return new MCNetDiskResult(MCNetDiskResult.ENUM_SEVER_STATE.SUCCEED, jResult);
                    }
                }
                else
                {
                    msg = "对不起,连接服务器失败";
                }
            }
            else
            {
                msg = string.Format("系统异常，稍后重试({0})", code);
            }

            return new MCNetDiskResult(MCNetDiskResult.ENUM_SEVER_STATE.FAILD, msg);
        }

        /// <summary>
        /// 获取网盘子文件、文件夹
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <param name="bitDirOnly">是否只获取文件夹</param>
        /// <returns></returns>
        public MCNetDiskResult GetNetDiskFiles(string strMail, bool bitDirOnly)
        {
            return GetNetDiskFiles(strMail, bitDirOnly, null);
        }
        /// <summary>
        /// Core listing request. path is added only for a non-empty strPath, and onlydir is the
        /// bool lower-cased, so true is sent as "true" and false as "false".
        /// </summary>
        public MCNetDiskResult GetNetDiskFiles(string strMail, bool bitDirOnly, string strPath)
        {
            if (string.IsNullOrWhiteSpace(strMail))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetNetDiskFiles 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["email"] = strMail;
            if (!string.IsNullOrEmpty(strPath))
            {
                dicParameter["path"] = strPath;
            }

            dicParameter["onlydir"] = bitDirOnly.ToString().ToLower();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_GET_ALL, dicParameter, null, null, Encoding.UTF8, out content);
            // Unlike GetNetDiskDirs, a transport or status-code failure here falls through to a
            // FAILD result whose message is the raw response text, in whatever state the HTTP
            // helper left it.
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);

                    string msg = null;
                    if (jResult["status"].ToString() != "0")
                    {
                        msg = jResult["d"].ToString();
                    }
                    else
                    {
                        return new MCNetDiskResult(MCNetDiskResult.ENUM_SEVER_STATE.SUCCEED, jResult);
                    }

                    return new MCNetDiskResult(MCNetDiskResult.ENUM_SEVER_STATE.FAILD, msg);
                }
            }

            return new MCNetDiskResult(MCNetDiskResult.ENUM_SEVER_STATE.FAILD, content);
        }

        /// <summary>
        /// 重命名网络文件或文件夹
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <param name="strFilePath">文件路径</param>
        /// <param name="strNewName">新名称</param>
        /// <param name="isDir">是否文件夹</param>
        /// <returns></returns>
        public MCServerResult RenameNetDisk(string strMail, string strFilePath, string strNewName, bool isDir)
        {
            // The account, the path and the new name must all be non-blank. Otherwise the attempt
            // is logged and null is returned without a request.
            if (string.IsNullOrWhiteSpace(strMail) || string.IsNullOrWhiteSpace(strFilePath) ||
               string.IsNullOrWhiteSpace(strNewName))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.RenameNetDisk 参数不合法");
                return null;
            }

            string content = null;
            // Uses the auth parameter set. The credential fields are added whenever a DeviceKey
            // exists, and a missing UserKey or AuthKey neither triggers a refresh nor stops the
            // request.
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["email"] = strMail;
            dicParameter["path"] = strFilePath;
            dicParameter["name"] = strNewName;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(
                NETDISK_RENAME,
                dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // The plain ParseResult copies status and d and keeps result only when it is a
                    // JSON object, so the rename outcome is read from Status and Message.
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 删除网络文件或文件夹
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <param name="strFilePath">文件路径</param>
        public MCServerResult DeleteNetDisk(string strMail, string strFilePath, bool isDir)
        {
            // Both the account and the path must be non-blank. Otherwise the call logs and returns
            // null, as the other net-disk methods do.
            if (string.IsNullOrWhiteSpace(strMail) || string.IsNullOrWhiteSpace(strFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.DeleteNetDisk 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["email"] = strMail;
            dicParameter["path"] = strFilePath;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(
                NETDISK_DELETE, 
                dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 得到文件详细信息
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <param name="strFilePath">文件路径</param>
        public MCServerResult<MCNetDiskFile> GetNetDiskFileInfo(string strMail, string strFilePath)
        {
            if (string.IsNullOrWhiteSpace(strMail) || string.IsNullOrWhiteSpace(strFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetNetDiskFileInfo 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["email"] = strMail;
            dicParameter["path"] = strFilePath;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_GET_FILE_INFO, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // The typed ParseResult fills ResultData with result converted to
                    // MCNetDiskFile only when the status equals SUCCEED. On any other status
                    // ResultData stays null.
                    return ParseResult<MCNetDiskFile>(jResult);
                }
            }

            return new MCServerResult<MCNetDiskFile>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取已经上传的片段
        /// </summary>
        /// <returns></returns>
        public MCServerResult GetNetDiskUploadChunks(string strMail, string strFilePath, string strFileMd5, long fileSize, int chunks)
        {
            // Only the account is checked. The path, MD5, size and chunk count reach the server as
            // given, including null strings.
            if (string.IsNullOrWhiteSpace(strMail))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetNetDiskUploadChunks 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["email"] = strMail;
            dicParameter["path"] = strFilePath;
            dicParameter["md5"] = strFileMd5;
            // Numbers are sent as their decimal text. Example: a 25,000,000-byte file in 5 chunks
            // sends size "25000000" and chunks "5".
            dicParameter["size"] = fileSize.ToString();
            dicParameter["chunks"] = chunks.ToString();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_GET_UPLOAD_CHUNKS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }


        /// <summary>
        /// 获取上传信息
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <param name="strPath">文件路径</param>
        /// <param name="strFileMd5">上传文件的MD5</param>
        public MCServerResult<MCNetDiskUploadResult> GetNetDiskUploadInfo(string strMail, string strPath, string strFileMd5)
        {
            if (string.IsNullOrWhiteSpace(strMail))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetNetDiskUploadInfo 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["email"] = strMail;
            // strPath and strFileMd5 are not checked and may enter the dictionary as null values.
            dicParameter["path"] = strPath;
            dicParameter["md5"] = strFileMd5;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_GET_UPLOAD_INFO, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is converted to MCNetDiskUploadResult; other statuses
                    // leave ResultData null.
                    return ParseResult<MCNetDiskUploadResult>(jResult);
                }
            }

            return new MCServerResult<MCNetDiskUploadResult>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 创建一个网盘目录
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <param name="strPath">文件路径</param>
        public MCServerResult CreateNetDiskPath(string strMail, string strPath)
        {
            if (string.IsNullOrWhiteSpace(strMail))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.CreateNetDiskPath 参数不合法");
                return null;
            }

            string content = null;
            // Creating a folder uses the auth parameter set, like rename and delete. Listing and
            // info queries use the default set, which may first refresh keys.
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["email"] = strMail;
            dicParameter["path"] = strPath;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_CREATE_PATH, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取自动登录网盘的URL
        /// </summary>
        /// <param name="strMail">账号</param>
        /// <returns></returns>
        public MCServerResult GetAutoLoginUrl(string strMail)
        {
            if (string.IsNullOrWhiteSpace(strMail))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetAutoLoginUrl 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Only the account is sent beyond the credential fields. The URL comes back inside the
            // reply's result object, which the plain ParseResult keeps.
            dicParameter["email"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_AUTO_LOGIN, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 检查是否有网盘账号的资格
        /// </summary>
        public MCServerResult CheckIsDesktopUser(string strMail)
        {
            // CheckIsDesktopUser does no argument check, so a blank or null account is still
            // posted.
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["email"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(NETDISK_IS_USER, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }
        #endregion

        /// <summary>
        /// 查询域名有无备案
        /// </summary>
        /// <param name="domains"></param>
        /// <returns></returns>
        public MCServerResult<Dictionary<string, bool>> UserOfficeBeian(List<string> domains)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            // The whole list travels as one JSON array string. Example: two domains become
            // ["a.example","b.example"], and a null list becomes null.
            dicParameter["domains"] = JsonConvert.SerializeObject(domains);
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_OFFICE_BEIAN, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On status "0", d is read as an array of domain strings and each listed
                    // domain maps to true. Domains the server leaves out are absent rather than
                    // false, so callers test membership with ContainsKey.
                    if ((string)jResult["status"] == "0")
                    {
                        Dictionary<string, bool> beianResult = new Dictionary<string, bool>();
                        JEnumerable<JToken> arrResults = jResult["d"].Children();
                        foreach (var item in arrResults)
                        {
                            // Dictionary.Add throws on a repeated key, so a domain listed twice in
                            // d raises an exception out of this method.
                            beianResult.Add((string)item, true);
                        }
                        return new MCServerResult<Dictionary<string, bool>>(MCServerResult.ENUM_SEVER_STATE.SUCCEED, null, beianResult);
                    }
                    else
                    {
                        // On a refusal, d cast to string becomes the message. When the request
                        // itself fails, a fixed network-error text is used instead of the raw
                        // content.
                        return new MCServerResult<Dictionary<string, bool>>(MCServerResult.ENUM_SEVER_STATE.FAILD, (string)jResult["d"], null);
                    }
                }
            }

            return new MCServerResult<Dictionary<string, bool>>(MCServerResult.ENUM_SEVER_STATE.FAILD, "网络错误", null);
        }

        /// <summary>
        /// Eis账户登录
        /// </summary>
        /// <param name="strMail">邮箱</param>
        /// <param name="strPassword">密码</param>
        public MCServerResult UserValidateEIS(string strMail, string strPassword)
        {
            // Delegates with boolOAOnly false, so oa_only is left out of the form.
            return UserValidateEIS(strMail, strPassword, false);
        }

        public MCServerResult UserValidateEIS(string strMail, string strPassword, bool boolOAOnly)
        {
            string content = null;
            // Uses the auth parameter set. GetUserInfoParameter calls this method to recover an
            // AuthKey, and the auth set skips that repair branch, so the two never recurse into
            // each other.
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["emailaccount"] = strMail;
            // The field names emailaccount and emailpaasword, spelled as they stand, are also used
            // by AsyncUserVerifyOffice, UserValidateMail and the non-mail branch of UserAddMail.
            dicParameter["emailpaasword"] = strPassword;
            if (boolOAOnly)
            {
                // oa_only is sent as "y" only when requested. Otherwise the key is absent rather
                // than sent as "n".
                dicParameter["oa_only"] = "y";
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_VERIFY_EIS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取某个邮箱的权限
        /// </summary>
        /// <param name="strMail">邮箱</param>
        public MCServerResult UserEmailPermission(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Sends the address under emailaccount with the auth parameter set. The permissions
            // come back in result as an object, kept by the plain ParseResult.
            dicParameter["emailaccount"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(GET_EMAIL_PERMISSIONS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }


        /// <summary>
        /// Eis账户登录 异步更新Mobile组织架构
        /// </summary>
        /// <param name="strMail">邮箱</param>
        /// <param name="strPassword">密码</param>
        /// <returns></returns>
        public MCServerResult AsyncUserVerifyOffice(string strMail, string strPassword)
        {
            // Delegates with boolOAOnly false, so no oa_only field is posted.
            return AsyncUserVerifyOffice(strMail, strPassword, false);
        }

        /// <summary>
        /// Eis账户登录 异步更新Mobile组织架构
        /// </summary>
        /// <param name="strMail">邮箱</param>
        /// <param name="strPassword">密码</param>
        /// <returns></returns>
        public MCServerResult AsyncUserVerifyOffice(string strMail, string strPassword, bool boolOAOnly)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            dicParameter["emailaccount"] = strMail;
            dicParameter["emailpaasword"] = strPassword;
            if (boolOAOnly)
            {
                dicParameter["oa_only"] = "y";
            }

            // Same form as UserValidateEIS but posted to ASYNC_USER_VERIFY_EIS. The reply is
            // returned straight away through ParseResult, and nothing here waits for any follow-up
            // work on the server.
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(ASYNC_USER_VERIFY_EIS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 查询异步请求结果
        /// </summary>
        /// <param name="strRequestId">请求ID</param>
        public MCServerResult<JObject> CheckAsyncResult(string strRequestId)
        {
            // Gives the whole polling loop a limit of 4000 ms.
            return CheckAsyncResult(strRequestId, 4000);
        }

        /// <summary>
        /// interval is the total time ForRunReturnCheck may keep polling, not a pause between
        /// polls. With 4000, each attempt follows the previous one straight away until a reply
        /// qualifies or more than 4000 ms have passed since the first call started.
        /// </summary>
        public MCServerResult<JObject> CheckAsyncResult(string strRequestId, int interval)
        {
            JObject joResult = ForRunReturnCheck(() =>
            {
                string content = null;
                Dictionary<string, string> dicParameter = GetUserInfoParameter();

                dicParameter["requestSourceID"] = strRequestId;

                JObject jd = null;
                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(ASYNC_RESULT, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);
                        // A reply counts only when status is "0" and d holds an object. A failed
                        // request, a non-zero status or a non-object d leaves jd null, which makes
                        // ForRunReturnCheck try again.
                        if (jResult["status"].ToString() == "0")
                        {
                            jd = jResult["d"] as JObject;
                        }
                    }
                }

                return jd;
            }, (o) => { return o == null; }, interval);

            // The payload is the d object of the last reply, not the result field the ParseResult
            // helpers read. Message is always null, and FAILD means the time limit ran out without
            // a usable reply.
            return new MCServerResult<JObject>(joResult != null ? MCServerResult.ENUM_SEVER_STATE.SUCCEED : MCServerResult.ENUM_SEVER_STATE.FAILD, null, joResult);
        }

        /// <summary>
        /// 用户账户登录
        /// </summary>
        public MCServerResult UserAuthentication()
        {
            string content = null;
            // Uses the auth parameter set because GetUserInfoParameter calls this method to fill a
            // missing UserKey. The default set would try to repair the keys again.
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_AUTH, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 检查是否是新设备登录
        /// </summary>
        public MCServerResult UserNewDevice()
        {
            string content = null;
            // Posts only the credential fields. Whether the device is new is read from the plain
            // result's Status, Message and object data.
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_NEW_DEVICE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取账户邮箱地址列表数据(MO中使用，暂时未在PC中使用)
        /// </summary>
        public MCServerResult<List<MCMail>> UserEmail()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_EMAILS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is deserialized into a list of MCMail. On other statuses
                    // ResultData stays null.
                    return ParseResult<List<MCMail>>(jResult);
                }
            }

            return new MCServerResult<List<MCMail>>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult<bool> UserGetMailStatus(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["email"] = strMail;
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_GET_MAIL_STATUS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // The two-parameter ParseResult converts result to bool on success. When no
                    // parseable reply arrives, the failure result carries false with the raw
                    // content as its message.
                    return ParseResult<bool, bool>(jResult);
                }
            }

            return new MCServerResult<bool>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, false);
        }

        /// <summary>
        /// OKR登录需要token（MO中使用，暂时未在PC中使用）
        /// </summary>
        public MCServerResult UserOKRLogin(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            // The address goes under email with the default parameter set. Any token comes back
            // inside the plain result's object data.
            dicParameter["email"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_OKR_LOGIN, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult UserPCLogin(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            // Same shape as UserOKRLogin but posted to USER_PC_LOGIN.
            dicParameter["email"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_PC_LOGIN, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 账户登录后，添加其他邮箱地址或其他通讯软件账户
        /// </summary>
        public MCServerResult<bool> UserAddMail(string strMail, string strPassword, bool blnIsMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // The same address and password go under emailAccount and emailPassword when blnIsMail
            // is true, and under emailaccount and emailpaasword otherwise. Only the spelling of
            // the keys differs between the two cases.
            if (blnIsMail)
            {
                dicParameter["emailAccount"] = strMail;
                dicParameter["emailPassword"] = strPassword;
            }
            else
            {
                dicParameter["emailaccount"] = strMail;
                dicParameter["emailpaasword"] = strPassword;
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_ADD_MAIL, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // ParseResult<bool> reads result as a bool on success. Failure paths report
                    // false with the raw reply as the message.
                    return ParseResult<bool>(jResult);
                }
            }

            return new MCServerResult<bool>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, false);
        }

        /// <summary>
        /// 绑定成功后，再次发送绑定邮件（邮箱绑定后如果用户没有收到邮件，可以重发）
        /// </summary>
        public MCServerResult UserResendAuth(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Only the address is added, under emailAccount, to the auth parameter set.
            dicParameter["emailAccount"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_RESEND_AUTH, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 验证邮箱和密码是否正确，否则弹出错误信息。(OA账户验证，验证用户还需则自动添加邮箱操作。)（） 
        /// </summary>
        public MCServerResult<string> UserValidateMail(string strMail, string strPassword)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["emailaccount"] = strMail;
            dicParameter["emailpaasword"] = strPassword;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(MAIL_VALIDATE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // Goes through the two-type ParseResult, which converts result to string on
                    // success and otherwise leaves ResultData null.
                    return ParseResult<string, string>(jResult);
                }
            }

            return new MCServerResult<string>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 删除绑定的邮箱地址
        /// </summary>
        public MCServerResult<bool> UserDeleteMail(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            // The address goes under emailAccount. Success data is result read as a bool, and
            // failed requests carry false.
            dicParameter["emailAccount"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_DEL_MAIL, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<bool>(jResult);
                }
            }

            return new MCServerResult<bool>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, false);
        }

        #region 用户，EIS
        /// <summary>
        /// 同步用户账户信息（方法已不再使用，手机端未使用）
        /// </summary>
        public MCServerResult<JObject> ContactEIS(double dbTimestamp)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            // The timestamp is formatted with double.ToString(), which follows the current
            // culture. The group and chat methods use the DoubleToString extension instead.
            dicParameter["timestamp"] = dbTimestamp.ToString();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_EIS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 异步更新（方法已不再使用，手机端未使用）
        /// </summary>
        public MCServerResult<JObject> ContactAsyncEIS(double dbTimestamp, bool isNew)
        {
            // Repeats the request for up to 30,000 ms, the default limit, until the server returns
            // status "0" with an object in d. That object becomes ResultData.
            JObject joResult = ForRunReturnCheck(() =>
            {
                string content = null;
                Dictionary<string, string> dicParameter = GetUserInfoParameter();
                dicParameter["timestamp"] = dbTimestamp.ToString();
                // isNew is sent as lower-case "true" or "false".
                dicParameter["isNew"] = isNew ? "true" : "false";

                JObject jr = null;
                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_ASYNC_EIS, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);
                        if (jResult["status"].ToString() == "0")
                        {
                            jr = jResult["d"] as JObject;
                        }
                    }
                }

                return jr;
            }, (o) => { return o == null; });

            return new MCServerResult<JObject>(joResult != null ? MCServerResult.ENUM_SEVER_STATE.SUCCEED : MCServerResult.ENUM_SEVER_STATE.FAILD, null, joResult);
        }

        /// <summary>
        /// 异步更新EIS联系人组织架构
        /// </summary>
        /// <returns></returns>
        public MCServerResult<JObject> ContactResetORG()
        {
            // Posts only the credential fields and polls until a status "0" reply carries an
            // object in d, or until the default 30,000 ms limit passes. Each attempt rebuilds the
            // parameters, so a key repaired during polling is picked up on the next try.
            JObject joResult = ForRunReturnCheck(() =>
            {
                string content = null;
                Dictionary<string, string> dicParameter = GetUserInfoParameter();

                JObject jr = null;
                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_SYNC_ORG, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);
                        if (jResult["status"].ToString() == "0")
                        {
                            jr = jResult["d"] as JObject;
                        }
                    }
                }

                return jr;
            }, (o) => { return o == null; });

            return new MCServerResult<JObject>(joResult != null ? MCServerResult.ENUM_SEVER_STATE.SUCCEED : MCServerResult.ENUM_SEVER_STATE.FAILD, null, joResult);
        }

        /// <summary>
        /// 异步更新Mobile EIS联系人个人联系人
        /// </summary>
        /// <returns></returns>
        public MCServerResult<JObject> PersonalContactAsync()
        {
            // Same polling shape as ContactResetORG against the personal-contact endpoint. FAILD
            // here means no qualifying reply arrived within 30,000 ms.
            JObject joResult = ForRunReturnCheck(() =>
            {
                string content = null;
                Dictionary<string, string> dicParameter = GetUserInfoParameter();

                JObject jr = null;
                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_ASYNC_PERSONAL_CONTACT, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);
                        if (jResult["status"].ToString() == "0")
                        {
                            jr = jResult["d"] as JObject;
                        }
                    }
                }

                return jr;
            }, (o) => { return o == null; });

            return new MCServerResult<JObject>(joResult != null ? MCServerResult.ENUM_SEVER_STATE.SUCCEED : MCServerResult.ENUM_SEVER_STATE.FAILD, null, joResult);
        }
        #endregion

        #region 头像
        /// <summary>
        /// 修改头像信息 (strAvatarPath为头像的物理路径：可以在URL后面加上获取的FILEKEY)
        /// </summary>
        /// <param name="strAvatarPath"></param>
        public MCServerResult<string> MailSetAvatar(string strAvatarPath)
        {
            string content = null;
            // Uses the auth parameter set, so the avatar update goes out even when UserKey or
            // AuthKey is missing, as long as a DeviceKey exists.
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            // strAvatarPath is posted as plain text. No file is read or uploaded by this method.
            dicParameter["avatar"] = strAvatarPath;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_SET_AVATAR, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success the two-type ParseResult converts result to string. Otherwise
                    // ResultData is null.
                    return ParseResult<string, string>(jResult);
                }
            }

            return new MCServerResult<string>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }
        #endregion

        #region 聊天对话
        public MCServerResult ChatCreateHostory(string pid, string summary, List<string> message_list)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["pid"] = pid;
            dicParameter["summary"] = summary;
            // The selected message ids go as one JSON array string, for example ["m1","m2"]. A
            // null list serializes to the text null.
            dicParameter["message_list"] = JsonConvert.SerializeObject(message_list);

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_CREATE_CHAT_HISTORY, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // Success returns the plain result from ParseResult. A failed request returns
                    // an MCServerResult<JToken> through the same MCServerResult return type.
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult ChatGetHistory(string history_id)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Only history_id is added; the stored history comes back as the object in result.
            dicParameter["history_id"] = history_id;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GET_CHAT_HISTORY, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 删除在列表显示的一条聊天信息
        /// </summary>
        /// <param name="mcctType">聊天类型</param>
        /// <param name="strId">个人的邮箱或者群组的ID</param>
        public MCServerResult ChatDelete(MCContactType mcctType, string strId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // 创建群组和删除聊天记录时的参数参数
            // 已确认不建议使用此接口, 且此接口已经不存稳定性存在bug 
            if (mcctType == MCContactType.PrivateChat)
            {
                dicParameter["peer"] = strId;
            }
            else
            {
                dicParameter["gid"] = strId;
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_DELETE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 撤回一条聊天消息
        /// </summary>
        /// <param name="mcctType">聊天类型</param>
        /// <param name="strId">个人的邮箱或者群组的ID</param>
        /// <param name="strMessageId">被撤回消息的id</param>
        public MCServerResult ChatRecall(MCContactType mcctType, string strId, string strMessageId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Private chats post MessageType.PRIVATE_MESSAGE and all other types
            // MessageType.GROUP_MESSAGE, each as its ToString text. rid names the peer or group
            // and jobId names the message being recalled.
            dicParameter["type"] = mcctType == MCContactType.PrivateChat ? MessageType.PRIVATE_MESSAGE.ToString() : MessageType.GROUP_MESSAGE.ToString();
            dicParameter["rid"] = strId;
            dicParameter["jobId"] = strMessageId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_RECALL, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }


        /// <summary>
        /// 删除聊天记录的某一条
        /// </summary>
        /// <param name="strGid">群id， 私聊发空字符串过来</param>
        /// <param name="strMessageId">被删除聊天记录的id, 在UserChatlog接口返回</param>
        public MCServerResult ChatDeleteMessage(string strGid, string strMessageId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // 创建群组和删除聊天记录时的参数参数
            dicParameter["gid"] = strGid;

            dicParameter["msgId"] = strMessageId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_DELETE_MESSAGE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult UserChatDeleteMessage(bool isPrivate, string strPeer, string strMessageId)
        {
            string content = null;
            // Posts to the same endpoint as ChatDeleteMessage, but names the message with type,
            // rid and jobId, the layout ChatRecall uses.
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // 创建群组和删除聊天记录时的参数参数
            dicParameter["type"] = isPrivate ? MessageType.PRIVATE_MESSAGE.ToString() : MessageType.GROUP_MESSAGE.ToString();
            dicParameter["rid"] = strPeer;
            dicParameter["jobId"] = strMessageId;

            // 聊天类型: 1：私聊 2：讨论组 3：部门 4：项目组
            // 3 个人对个人的聊天;4个人对群组的聊天;1职能部门群聊 2项目组群聊 ;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_DELETE_MESSAGE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }
            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult<JObject> ChatGetSingleMessage(int chatType, string strPid, string strMessageId)
        {
            string content = null;
            // chatType is the caller's integer taken as is. pid names the conversation and id the
            // message, and on success result is converted to a JObject.
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // 创建群组和删除聊天记录时的参数参数
            dicParameter["chatType"] = chatType.ToString();
            dicParameter["pid"] = strPid;
            dicParameter["id"] = strMessageId;

            // 聊天类型: 1：私聊 2：讨论组 3：部门 4：项目组
            // 3 个人对个人的聊天;4个人对群组的聊天;1职能部门群聊 2项目组群聊 ;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GET_SINGLE_MESSAGE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }
            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult ChatResetAll()
        {
            // Favorite stands in for every chat here. ChatReset then sends type "0" and no rid,
            // and the null id is never read.
            return ChatReset(MCContactType.Favorite, null);
        }

        /// <summary>
        /// 清空聊天记录
        /// </summary>
        /// <param name="mcctType">聊天类型</param>
        /// <param name="strId">个人的邮箱或者群组的ID</param>
        public MCServerResult ChatReset(MCContactType mcctType, string strId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Favorite sends type "0" without a rid. Any other type sends the private or group
            // message type plus rid, so a private chat is cleared by peer and a group chat by
            // group id.
            if (mcctType == MCContactType.Favorite)
            {
                dicParameter["type"] = "0";
            }
            else
            {
                // 创建群组和删除聊天记录时的参数参数
                dicParameter["type"] = mcctType == MCContactType.PrivateChat ? MessageType.PRIVATE_MESSAGE.ToString() : MessageType.GROUP_MESSAGE.ToString();
                dicParameter["rid"] = strId;
            }

            // 聊天类型: 1：私聊 2：讨论组 3：部门 4：项目组
            // 3 个人对个人的聊天;4个人对群组的聊天;1职能部门群聊 2项目组群聊 ;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_RESET, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }
            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取创建的聊天列表
        /// </summary>
        /// <param name="lonTime">结束时间</param>
        public MCServerResult<JObject> ChatGetChats(long lonTime)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // lonTime goes through the DoubleToString extension, the same conversion used for the
            // chat-log time bounds.
            dicParameter["time"] = lonTime.DoubleToString();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_CHATS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 设置聊天置顶
        /// </summary>
        /// <param name="mcctType">聊天类型</param>
        /// <param name="strId">个人的邮箱或者群组的ID</param>
        public MCServerResult ChatSetTop(MCContactType mcctType, string strId, bool blnIsTop)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Private chats map to ChatType.PRIVATE_CHAT and every other contact type to
            // ChatType.Normal, each sent as its integer value.
            int type = mcctType == MCContactType.PrivateChat ? (int)ChatType.PRIVATE_CHAT : (int)ChatType.Normal;

            int status = blnIsTop ? 1 : 0;

            dicParameter["chatType"] = type.ToString();
            // statusType is fixed at "0" and status carries the pin flag. Pinning sends "1" and
            // unpinning sends "0".
            dicParameter["statusType"] = "0";
            dicParameter["status"] = status.ToString();
            dicParameter["rid"] = strId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_SET_TOP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult<string>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }


        /// <summary>
        /// 获取会话主题列表
        /// </summary>
        public MCServerResult<List<string>> ChatTopic()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Posts only the credential fields. On success result is converted to a list of topic
            // strings.
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_TOPICS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<List<string>>(jResult);
                }
            }

            return new MCServerResult<List<string>>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 判断是否支持系统升级的对话
        /// </summary>
        public MCServerResult<int> ChatUserIM(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["email"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_USER_IM, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success ResultData is result read as an int.
                    return ParseResult<int>(jResult);
                }
            }

            // When no usable reply arrives, the result still carries 3 as its data. Callers that
            // read ResultData without checking Status see 3.
            return new MCServerResult<int>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, 3);
        }
        #endregion

        #region 聊天记录
        /// <summary>
        /// Sends the same form as ChatLog but retries for up to 30,000 ms until a status "0" reply
        /// carries an object in d. The payload is that d object, while ChatLog returns the result
        /// field, so the two methods hand back different parts of the reply.
        /// </summary>
        public MCServerResult<JObject> RunSucceedChatLog(MCChat mccChat, MCMessageType mcmtType, long lonMin, long lonMax, bool blnOrderAsc, int inCount, string strKeyword)
        {
            JObject joResult = ForRunReturnCheck(() =>
            {
                string content = null;
                // Both chat-log methods use the auth parameter set, so the query goes out even
                // when UserKey or AuthKey is missing.
                Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

                // Only private, impromptu, department and project chats add rid and type. Any
                // other chat type sends the query without either field.
                if (mccChat.ChatType == MCContactType.PrivateChat)
                {
                    dicParameter["rid"] = mccChat.PrivateChat;
                    dicParameter["type"] = MessageType.PRIVATE_MESSAGE.ToString();
                }
                else if (mccChat.ChatType == MCContactType.ImpromptuChat || mccChat.ChatType == MCContactType.DepartmentChat || mccChat.ChatType == MCContactType.ProjectChat)
                {
                    dicParameter["rid"] = mccChat.ChatId;
                    dicParameter["type"] = MessageType.GROUP_MESSAGE.ToString();
                }

                // The time bounds go through DoubleToString. asc becomes "y" or "n", and keyword
                // may enter the dictionary as null.
                dicParameter["min_time"] = lonMin.DoubleToString();
                dicParameter["max_time"] = lonMax.DoubleToString();
                dicParameter["asc"] = blnOrderAsc ? "y" : "n";
                dicParameter["count"] = inCount.ToString();
                dicParameter["keyword"] = strKeyword;

                // content_type is the integer value of the message type. It is omitted for
                // MCMessageType.Unknow, so Unknow leaves the field out entirely.
                if (mcmtType != MCMessageType.Unknow)
                {
                    dicParameter["content_type"] = ((int)mcmtType).ToString();
                }

                JObject joInfo = null;
                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_LOG, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);
                        if (jResult["status"].ToString() == "0")
                        {
                            joInfo = jResult["d"] as JObject;
                        }
                    }
                }

                return joInfo;
            }, (o) => { return o == null; });

            return new MCServerResult<JObject>(joResult != null ? MCServerResult.ENUM_SEVER_STATE.SUCCEED : MCServerResult.ENUM_SEVER_STATE.FAILD, null, joResult);
        }

        /// <summary>
        /// Single-attempt form: one request, parsed with ParseResult&lt;JObject&gt;, so the payload
        /// is the result field and a failure returns the raw reply text as the message.
        /// </summary>
        public MCServerResult<JObject> ChatLog(MCChat mccChat, MCMessageType mcmtType, long lonMin, long lonMax, bool blnOrderAsc, int inCount, string strKeyword)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            if (mccChat.ChatType == MCContactType.PrivateChat)
            {
                dicParameter["rid"] = mccChat.PrivateChat;
                dicParameter["type"] = MessageType.PRIVATE_MESSAGE.ToString();
            }
            else if (mccChat.ChatType == MCContactType.ImpromptuChat || mccChat.ChatType == MCContactType.DepartmentChat || mccChat.ChatType == MCContactType.ProjectChat)
            {
                dicParameter["rid"] = mccChat.ChatId;
                dicParameter["type"] = MessageType.GROUP_MESSAGE.ToString();
            }

            dicParameter["min_time"] = lonMin.DoubleToString();
            dicParameter["max_time"] = lonMax.DoubleToString();
            dicParameter["asc"] = blnOrderAsc ? "y" : "n";
            dicParameter["count"] = inCount.ToString();
            dicParameter["keyword"] = strKeyword;

            if (mcmtType != MCMessageType.Unknow)
            {
                dicParameter["content_type"] = ((int)mcmtType).ToString();
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_LOG, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult<JObject> ChatSearchAll(string strKeyword, int inMaxCount)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // inMaxCount is sent as count, next to the keyword. On success result is converted to
            // a JObject.
            dicParameter["keyword"] = strKeyword;
            dicParameter["count"] = inMaxCount.ToString();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_SEARCH_ALL, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult<JArray> ChatLogStats(MCChat mccChat, MCMessageType mcmtType)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

#warning 个人与个人的聊天，个人的邮箱地址要放在最后。否则服务器返回的信息中的 strTo 为错误地址。
            // Favorite, which ChatLog does not handle, sends type "0" with no rid here. Other
            // unlisted types send neither field.
            if (mccChat.ChatType == MCContactType.PrivateChat)
            {
                dicParameter["rid"] = mccChat.PrivateChat;
                dicParameter["type"] = MessageType.PRIVATE_MESSAGE.ToString();
            }
            else if (mccChat.ChatType == MCContactType.ImpromptuChat || mccChat.ChatType == MCContactType.DepartmentChat || mccChat.ChatType == MCContactType.ProjectChat)
            {
                dicParameter["rid"] = mccChat.ChatId;
                dicParameter["type"] = MessageType.GROUP_MESSAGE.ToString();
            }
            else if (mccChat.ChatType == MCContactType.Favorite)
            {
                dicParameter["type"] = "0";
            }

            if (mcmtType != MCMessageType.Unknow)
            {
                dicParameter["content_type"] = ((int)mcmtType).ToString();
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_LOG_STATS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is converted to a JArray of statistics entries.
                    return ParseResult<JArray>(jResult);
                }
            }

            return new MCServerResult<JArray>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }
        #endregion

        #region 头像、图片、文件
        /// <summary>
        /// 上传头像
        /// </summary>
        /// <param name="strFilePath">文件物理路径</param>
        /// <param name="hroOut">返回服务器返回的内容</param>
        /// <returns></returns>
        public MCServerResult<JObject> ChatUploadAvatar(string strFilePath, Tools.HttpRequestOut hroOut)
        {
            // A blank path is logged and returns null, not a failed result.
            if (string.IsNullOrWhiteSpace(strFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.ChatUploadAvatar 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Uploads the file at strFilePath with the auth parameter set. It passes true and 1024
            // * 1024 * 10 = 10,485,760 as the helper's options, an EventHandler for the helper to
            // invoke, and hroOut to receive the helper's output.
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponseByFileUpload(
                CHAT_UPLOAD_AVATAR, dicParameter, strFilePath, true, 1024 * 1024 * 10,
                new EventHandler((sender, e) =>
                {
                    // Each callback with a non-null sender pushes movTimeForUpdataHandle's timeout
                    // out to DefaultProgressTimeoutValue, so repeated callbacks keep resetting
                    // that timer. A null sender or a null handle is ignored.
                    if (sender != null)
                    {
                        if (movTimeForUpdataHandle != null)
                        {
                            movTimeForUpdataHandle.SetTimeout(DefaultProgressTimeoutValue);
                        }
                    }
                }),
                out content, hroOut);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            // Every failure reports a fixed upload-failed message instead of the raw content,
            // unlike the form-post methods.
            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, "上传失败", null);
        }

        /// <summary>
        /// 下载头像
        /// </summary>
        /// <param name="strRemoteKey">传输服务使用到的文件key Or 头像链接</param>
        /// <param name="strSaveFilePath">下载的物理路径</param>
        /// <param name="hroOut">返回服务器返回的内容</param>
        /// <returns></returns>
        public bool ChatDownloadAvatar(string strRemoteKey, string strSaveFilePath, Tools.HttpRequestOut hroOut)
        {
            // A download needs both a key and a target path. Otherwise it logs and returns false
            // without making a request.
            if (string.IsNullOrWhiteSpace(strRemoteKey) || string.IsNullOrWhiteSpace(strSaveFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.ChatDownloadAvatar 参数不合法");
                return false;
            }

            // Avatar downloads use the auth parameter set. Image and file downloads use the
            // default set, which may refresh keys first.
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // The key is passed both as the helper's first argument and as the fileKey form field.
            dicParameter["fileKey"] = strRemoteKey;

            // Downloads through the avatar upload URL and returns the helper's bool as is. The
            // callback resets the same timeout as the uploads do.
            return Tools.HttpRequestTimelyTask.CreatePostHttpResponseByFileDownload(
                strRemoteKey, CHAT_UPLOAD_AVATAR, dicParameter, strSaveFilePath, 0, new EventHandler((sender, e) =>
                {
                    if (sender != null)
                    {
                        if (movTimeForUpdataHandle != null)
                        {
                            movTimeForUpdataHandle.SetTimeout(DefaultProgressTimeoutValue);
                        }
                    }
                }), hroOut);
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="strFilePath">文件物理路径</param>
        /// <param name="hroOut">返回服务器返回的内容</param>
        /// <returns></returns>
        public MCServerResult<JObject> ChatUploadImage(string strFilePath, Tools.HttpRequestOut hroOut)
        {
            if (string.IsNullOrWhiteSpace(strFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.ChatUploadImage 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Same flow as ChatUploadAvatar, aimed at CHAT_UPLOAD_IMAGE, with the same 10,485,760
            // figure and timeout-resetting callback.
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponseByFileUpload(
                CHAT_UPLOAD_IMAGE, dicParameter, strFilePath, true, 1024 * 1024 * 10,
                new EventHandler((sender, e) =>
                {
                    if (sender != null)
                    {
                        if (movTimeForUpdataHandle != null)
                        {
                            movTimeForUpdataHandle.SetTimeout(DefaultProgressTimeoutValue);
                        }
                    }
                }),
                out content, hroOut);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, "上传失败", null);
        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="strRemoteKey">传输服务使用到的文件key</param>
        /// <param name="strSaveFilePath">下载的物理路径</param>
        /// <param name="hroOut">返回服务器返回的内容</param>
        /// <returns></returns>
        public bool ChatDownloadImage(string strRemoteKey, string strSaveFilePath, Tools.HttpRequestOut hroOut)
        {
            if (string.IsNullOrWhiteSpace(strRemoteKey) || string.IsNullOrWhiteSpace(strSaveFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.ChatDownloadImage 参数不合法");
                return false;
            }

            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["fileKey"] = strRemoteKey;

            // Downloads through CHAT_UPLOAD_IMAGE with the key as fileKey. The result is whatever
            // bool the helper returns.
            return Tools.HttpRequestTimelyTask.CreatePostHttpResponseByFileDownload(
                strRemoteKey, CHAT_UPLOAD_IMAGE, dicParameter, strSaveFilePath, 0, new EventHandler((sender, e) =>
                {
                    if (sender != null)
                    {
                        if (movTimeForUpdataHandle != null)
                        {
                            movTimeForUpdataHandle.SetTimeout(DefaultProgressTimeoutValue);
                        }
                    }
                }), hroOut);
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="strFilePath">文件物理路径</param>
        /// <param name="hroOut">返回服务器返回的内容</param>
        /// <returns></returns>
        public MCServerResult<JObject> ChatUploadFile(string strFilePath, Tools.HttpRequestOut hroOut)
        {
            if (string.IsNullOrWhiteSpace(strFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.ChatUploadFile 参数不合法");
                return null;
            }

            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Same flow as the image and avatar uploads, aimed at CHAT_UPLOAD. On success result
            // is converted to a JObject.
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponseByFileUpload(
                CHAT_UPLOAD, dicParameter, strFilePath, true, 1024 * 1024 * 10,
                new EventHandler((sender, e) =>
                {
                    if (sender != null)
                    {
                        if (movTimeForUpdataHandle != null)
                        {
                            movTimeForUpdataHandle.SetTimeout(DefaultProgressTimeoutValue);
                        }
                    }
                }),
                out content, hroOut);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, "上传失败", null);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="strRemoteKey">传输服务使用到的文件key</param>
        /// <param name="strSaveFilePath">下载的物理路径</param>
        /// <param name="hroOut">返回服务器返回的内容</param>
        /// <returns></returns>
        public bool ChatDownloadFile(string strRemoteKey, string strSaveFilePath, Tools.HttpRequestOut hroOut)
        {
            if (string.IsNullOrWhiteSpace(strRemoteKey) || string.IsNullOrWhiteSpace(strSaveFilePath))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.ChatDownloadFile 参数不合法");
                return false;
            }

            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["fileKey"] = strRemoteKey;

            // Downloads through CHAT_UPLOAD. A missing key or path was already turned into false
            // above.
            return Tools.HttpRequestTimelyTask.CreatePostHttpResponseByFileDownload(
                strRemoteKey, CHAT_UPLOAD, dicParameter, strSaveFilePath, 0, new EventHandler((sender, e) =>
                {
                    if (sender != null)
                    {
                        if (movTimeForUpdataHandle != null)
                        {
                            movTimeForUpdataHandle.SetTimeout(DefaultProgressTimeoutValue);
                        }
                    }
                }), hroOut);
        }
        #endregion

        #region 群组操作
        /// <summary>
        /// 获取群列表(剔除创建者或者管理时自己离职的群，在主入口处也需要做相应的操作)
        /// </summary>
        /// <param name="strMail">邮箱</param>
        /// <param name="dbTime">时间戳，获取到这时间戳过后有关系的群，不填为全部</param>
        public MCServerResult<JObject> ChatGetGroups(string strMail, double dbTime)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["email"] = strMail;
            // dbTime is formatted by DoubleToString. ChatGetAllGroups passes 0 to fetch every
            // group.
            dicParameter["time"] = dbTime.DoubleToString();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GROUPS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取全部群列表
        /// </summary>
        public MCServerResult<JObject> ChatGetAllGroups(string strMail)
        {
            // Passes 0 as the time stamp, the value that fetches every group.
            return ChatGetGroups(strMail, 0);
        }

        /// <summary>
        /// 获取群邀请列表
        /// </summary>
        public MCServerResult<JArray> ChatGetInvitations()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_INVITATIONS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is converted to a JArray of pending invitations.
                    return ParseResult<JArray>(jResult);
                }
            }

            return new MCServerResult<JArray>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 群主转移
        /// </summary>
        /// <param name="strGroupId">群组ID</param>
        /// <param name="transferTo">转移给的邮箱</param>
        /// <returns></returns>
        public MCServerResult TransferGroup(string strGroupId, string transferTo)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            // gid names the group and rid the address that becomes its owner. Uses the auth
            // parameter set.
            dicParameter["gid"] = strGroupId;
            dicParameter["rid"] = transferTo;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_TRANSFER_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 设置群管理员
        /// </summary>
        /// <param name="strGroupId">群组ID</param>
        /// <param name="strMail">邮箱</param>
        /// <param name="isRemove">是否移除</param>
        /// <returns></returns>
        public MCServerResult SetGroupAdmin(string strGroupId, string strMail, bool isRemove = false)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            dicParameter["gid"] = strGroupId;
            dicParameter["uid"] = strMail;
            // remove is "y" to take the admin role away and "n", the default, to grant it.
            dicParameter["remove"] = isRemove ? "y" : "n";

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GROUP_ADMIN, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }
            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 批量设置群管理员
        /// </summary>
        /// <param name="admins"></param>
        /// <returns></returns>
        public MCServerResult UpdateGroupAdmin(string strGroupId,List<string> admins)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            dicParameter["gid"] = strGroupId;
            // The full admin list travels as one JSON array under the key mangers, spelled as it
            // stands.
            dicParameter["mangers"] = JsonConvert.SerializeObject(admins);

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GROUP_UPDATE_ADMIN, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult GetSystemNotices(int skip)
        {
            // Fixed page size of 20. skip 0 reads notices 1 to 20, and skip 40 reads the third
            // page.
            return GetSystemNotices(20, skip);
        }


        public MCServerResult GetSystemNotices(int count, int skip)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            // skip and count go as decimal text. The notices come back in the object the plain
            // ParseResult keeps from result.
            dicParameter["skip"] = skip.ToString();
            dicParameter["count"] = count.ToString();

            // 聊天类型: 1：私聊 2：讨论组 3：部门 4：项目组
            // 3 个人对个人的聊天;4个人对群组的聊天;1职能部门群聊 2项目组群聊 ;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GET_NOTICES, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }
            return new MCServerResult<JToken>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult SendSystemNotice(string strSubject, string strContent, string strReceiver, bool isDomain, bool isTest)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["subject"] = strSubject;
            dicParameter["content"] = strContent;

            // A blank receiver falls back to UserName from GetUserInfo_Cache().
            if (string.IsNullOrWhiteSpace(strReceiver))
            {
                strReceiver = GetUserInfo_Cache().UserName;
            }

            // Type codes: isTest takes priority and gives "1" whatever isDomain is. Otherwise
            // isDomain gives "3" and a plain send gives "2". Example: isDomain true with isTest
            // true still sends "1".
            if (isTest)
            {
                dicParameter["type"] = "1";
            }
            else
            {
                if (isDomain)
                {
                    dicParameter["type"] = "3";
                }
                else
                {
                    dicParameter["type"] = "2";
                }
            }

            dicParameter["uid"] = strReceiver;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_SEND_NOTICE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public int GetUnreadSystemNoticesCount()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Three outcomes: the parsed count on status "0", -1 when the server answers with
            // another status, and 0 when the request itself fails. A 0 can therefore mean either
            // no unread notices or no answer.
            int unreadCount = 0;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GET_UNREAD_NOTICES_COUNT, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    if (jResult["status"].ToString() == "0")
                    {
                        // The count is result converted to int by ParseResult<int>.
                        unreadCount = ParseResult<int>(jResult).ResultData;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }

            return unreadCount;
        }

        public bool ReadNotice(string id)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["msgId"] = id;

            // Returns true only when status is "0" and ParseResult also reports SUCCEED. Any other
            // status, and any failed request, gives false.
            bool result = false;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_READ_NOTICE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    if (jResult["status"].ToString() == "0")
                    {
                        result = (ParseResult(jResult).Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return result;
        }

        #region 群组全局设置

        /// <summary>
        /// Generic key and value setting for a group. Both strings are chosen by the caller and
        /// posted with the auth parameter set.
        /// </summary>
        public MCServerResult UpdateGroupSetting(string strGroupId, string strSettingKey, string strSettingValue)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            dicParameter["gid"] = strGroupId;
            dicParameter["key"] = strSettingKey;
            dicParameter["value"] = strSettingValue;
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GROUP_SETTING, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        #endregion

        /// <summary>
        /// 获取群组禁言成员列表
        /// </summary>
        /// <param name="strGroupId">群组Id</param>
        /// <returns></returns>
        public MCServerResult<List<string>> GetGroupBannedList(string strGroupId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["gid"] = strGroupId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_BANNED_INFO, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is converted to a list of strings.
                    return ParseResult<List<string>>(jResult);
                }
            }

            return new MCServerResult<List<string>>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 禁言&amp;取消全员禁言
        /// </summary>
        /// <returns></returns>
        public MCServerResult GroupSetBanAll(string strGroupId, bool isBanned)
        {
            // Ban for the whole group: banedType 1, with value 1 to ban or 0 to lift, and no
            // member lists.
            return GroupBanSetting(strGroupId, 1, isBanned ? 1 : 0, null, null);
        }

        /// <summary>
        /// 禁言&amp;取消禁言
        /// </summary>
        /// <returns></returns>
        public MCServerResult GroupSetBanMembers(string strGroupId, List<string> banList, List<string> unbanList)
        {
            // In the default mode one request carries both lists with value 0, each list under its
            // own key. With UseOldAction only one list is sent: a non-empty banList bans with
            // value 1 and unbanList is not sent, otherwise unbanList is lifted with value 0.
            // Example: in old mode, banList [a] with unbanList [b] bans a only.
            if (!ConfigHelper.Instance.UseOldAction)
            {
                return GroupBanSetting(strGroupId, 2, 0, banList, unbanList);
            }

            if (banList != null && banList.Count > 0)
            {
                return GroupBanSetting(strGroupId, 2, 1, banList, null);
            }
            else
            {
                return GroupBanSetting(strGroupId, 2, 0, null, unbanList);
            }
        }

        private MCServerResult GroupBanSetting(string strGroupId, int opt, int val, List<string> banList, List<string> unbanList)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["gid"] = strGroupId;
            dicParameter["banedType"] = opt.ToString(); //1全体 2成员
            dicParameter["value"] = val.ToString();     //1禁言 0取消
            // Null or empty lists are left out of the form rather than sent as [].
            if (banList != null && banList.Count > 0)
            {
                dicParameter["banedMember"] = JsonConvert.SerializeObject(banList);
            }
            if (unbanList != null && unbanList.Count > 0)
            {
                dicParameter["unBanedMember"] = JsonConvert.SerializeObject(unbanList);
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_BANNED_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取群组信息
        /// </summary>
        /// <param name="strId">群id</param>
        public MCServerResult<MCGroup> ChatGetGroupInfo(string strId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["id"] = strId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<MCGroup>(jResult);
                }
            }

            return new MCServerResult<MCGroup>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 检查异步任务进度
        /// </summary>
        /// <param name="strCheckId">异步任务的ID</param>
        public MCServerResult<JObject> ChatCheckAsync(string strCheckId)
        {
            // Polls CHAT_CHECK_ASYNC with checkIdentity for up to 30,000 ms using the auth
            // parameter set. The d object of the first status "0" reply becomes ResultData.
            JObject joResult = ForRunReturnCheck(() =>
            {
                string content = null;
                Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
                dicParameter["checkIdentity"] = strCheckId;

                JObject jr = null;
                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_CHECK_ASYNC, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);
                        if (jResult["status"].ToString() == "0")
                        {
                            jr = jResult["d"] as JObject;
                        }
                    }
                }

                return jr;
            }, (o) => { return o == null; },30000);

            return new MCServerResult<JObject>(joResult != null ? MCServerResult.ENUM_SEVER_STATE.SUCCEED : MCServerResult.ENUM_SEVER_STATE.FAILD, null, joResult);
        }

        /// <summary>
        /// Applies a 30,000 ms limit for callers that do not give one.
        /// </summary>
        private T ForRunReturnCheck<T>(FuncDelegate<T> funFunction, FuncDelegate<bool, T> funCheck)
        {
            return ForRunReturnCheck<T>(funFunction, funCheck, 30000);
        }

        /// <summary>
        /// Runs funFunction at least once, and again straight away whenever funCheck returns true.
        /// It stops when funCheck returns false or, after a call, more than timeout ms have passed
        /// since the start, and returns the last call's value either way. Example with timeout
        /// 4000: null results at 1200, 2500 and 4100 ms stop after the third and return null; a
        /// non-null result at 2500 ms stops there.
        /// </summary>
        private T ForRunReturnCheck<T>(FuncDelegate<T> funFunction, FuncDelegate<bool, T> funCheck, int timeout)
        {
            T tResult = default(T);

            DateTime datetime = DateTime.Now;
            do
            {
                tResult = funFunction();

                if (funCheck(tResult))
                {
                    TimeSpan ts = DateTime.Now - datetime;

                    // Time is checked only after a call returns, so one slow call can carry the
                    // loop past the limit.
                    if (ts.TotalMilliseconds > timeout)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            while (true);

            return tResult;
        }

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="strGroupId">群Id—为空时由服务器创建</param>
        /// <param name="strName">群名称</param>
        /// <param name="listMember">群组成员</param>
        /// <param name="isRename">是否用于更改原有群组成员</param>
        public MCServerResult<MCGroup> ChatCreateGroup(string strGroupId, string strName, List<string> listMember, bool isRename = false)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Members go as a JSON array under list, and gid is sent as given, even null or empty.
            // rename is added only when isRename is true, as bool.ToString(), which is "True".
            dicParameter["name"] = strName;
            dicParameter["list"] = JsonConvert.SerializeObject(listMember);
            dicParameter["gid"] = strGroupId;
            if (isRename)
            {
                dicParameter["rename"] = true.ToString();
            }

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_CREATE_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is converted to MCGroup, so the caller receives the group
                    // as the server stored it.
                    return ParseResult<MCGroup>(jResult);
                }
            }

            return new MCServerResult<MCGroup>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 添加群成员
        /// </summary>
        /// <param name="strGroupId">群Id</param>
        /// <param name="listMember">群成员</param>
        public MCServerResult ChatGroupAddMember(string strGroupId, List<string> listMember)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["gid"] = strGroupId;
            // addlist carries the members as one JSON array. The reply is parsed as
            // MCServerResult<string> and returned through the base type.
            dicParameter["addlist"] = JsonConvert.SerializeObject(listMember);

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_ADD_MEMBER, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<string>(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 移除群成员
        /// </summary>
        /// <param name="strGroupId">群Id</param>
        /// <param name="listMember">群成员</param>
        public MCServerResult ChatGroupRemoveMember(string strGroupId, List<string> listMember)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["gid"] = strGroupId;

            // The key for the removal list depends on UseGroupRemoveMemberPassId: remove_list when
            // it is set, removelist otherwise. Add cannot collide here, because
            // GetUserInfoParameter fills only deviceKey, userKey and access_token.
            if (ConfigHelper.Instance.UseGroupRemoveMemberPassId)
            {
                dicParameter.Add("remove_list", JsonConvert.SerializeObject(listMember));
            }
            else
            {
                dicParameter.Add("removelist", JsonConvert.SerializeObject(listMember));
            }
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_REMOVE_MEMBER, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<string>(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 重命名群名称
        /// </summary>
        /// <param name="strGroupId">群Id</param>
        /// <param name="strGroupName">群名称</param>
        public MCServerResult ChatGroupRename(string strGroupId, string strGroupName)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["gid"] = strGroupId;
            // Only gid and the new name are sent. Success is read from the plain result's Status.
            dicParameter["name"] = strGroupName;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_RENAME_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 通告管理员
        /// </summary>
        public MCServerResult ChatGroupNotice(string strGroupId, string strGroupNotice)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["gid"] = strGroupId;
            // adminNotice carries the notice text for the group named by gid.
            dicParameter["adminNotice"] = strGroupNotice;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_NOTICE_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 加入群组[已不确认不推荐使用]
        /// </summary>
        public MCServerResult<MCGroup> ChatJoinGroup(string strGroupId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            dicParameter["gid"] = strGroupId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_JOIN_GROUP, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // On success result is converted to MCGroup.
                    return ParseResult<MCGroup>(jResult);
                }
            }

            return new MCServerResult<MCGroup>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 离开群
        /// </summary>
        public MCServerResult ChatLeaveGroup(string strGroupId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Only gid is sent. Leaving and dismissing a group differ only in their endpoint.
            dicParameter["gid"] = strGroupId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_LEAVE_GROUPS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }
            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 删除群组
        /// </summary>
        public MCServerResult ChatDeleteGroup(string strGroupId)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Posts gid to CHAT_DELETE_GROUPS and returns the plain parsed result.
            dicParameter["gid"] = strGroupId;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(CHAT_DELETE_GROUPS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }
            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }
        #endregion

        #region 邮箱
        /// <summary>
        /// 获取邮箱信息（即获取当前服务器版本号）
        /// </summary>
        /// <param name="_type">_type,0,1,2</param>
        /// <returns></returns>
        public MCServerResult<JObject> MailGetInfos(int _type)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            // _type is sent as its integer text. This overload posts to MAIL_HAS; the two-argument
            // overload posts to MAIL_SETTING with a gid.
            dicParameter["_type"] = _type.ToString();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(MAIL_HAS, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取邮箱信息（即获取当前服务器版本号）
        /// </summary>
        /// <param name="_type">_type,0,1,2</param>
        /// <param name="gid">群组ID</param>
        public MCServerResult<JObject> MailGetInfos(int _type, string gid)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();
            dicParameter["_type"] = _type.ToString();
            // gid is added next to _type and posted to MAIL_SETTING, the same path MailSetting
            // uses.
            dicParameter["gid"] = gid;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(MAIL_SETTING, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult<MCMail> MailGetInfo(string strEmail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // Sends email with the auth parameter set to the shared user-info path. On success
            // result is converted to MCMail.
            dicParameter["email"] = strEmail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(MAIL_VALIDATE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<MCMail>(jResult);
                }
            }

            return new MCServerResult<MCMail>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        public MCServerResult MailSetInfo(MCMail mcmMail)
        {
            string content = null;

            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);
            // awayReply carries the reply text, and reply is "1" only when that text is non-empty.
            // status is "0" when AlwaysOffline is set and "1" otherwise. Example: Reply "" with
            // AlwaysOffline true sends reply "0" and status "0".
            dicParameter["email"] = mcmMail.Email;
            dicParameter["password"] = mcmMail.Password;
            dicParameter["awayReply"] = mcmMail.Reply;
            dicParameter["reply"] = string.IsNullOrEmpty(mcmMail.Reply) ? "0" : "1";
            dicParameter["status"] = mcmMail.AlwaysOffline ? "0" : "1";

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(USER_SET_USER, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取邮箱设置信息
        /// </summary>
        /// <param name="strMail">邮箱地址</param>
        public MCServerResult<JObject> MailSetting(string strMail)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Only the address is added. On success result is converted to a JObject of settings.
            dicParameter["email"] = strMail;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(MAIL_SETTING, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }


        #endregion


        #region OA平台相关操作
        /// <summary>
        /// 判断是否支持系统升级的HTTP请求
        /// </summary>
        public bool OAUserCheck()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(OA_USER_CHECK, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // Returns whether a parsed reply reached SUCCEED. A failed request falls
                    // through to true, so only an explicit non-success answer gives false.
                    MCServerResult<JToken> msrrResult = ParseResult<JToken>(jResult);
                    return msrrResult.Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED;
                }
            }

            return true;
        }

        /// <summary>
        /// 检查OA账户是否绑定了其他账户
        /// </summary>
        /// <returns>OA账户绑定信息，null 表示没有绑定</returns>
        public MCServerResult<JObject> OAHasBinding()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(OA_HAS_BINDING, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            // A failed request returns null rather than a failed result, so callers must handle
            // null before they read Status.
            return null;
        }

        /// <summary>
        /// 检查OA登陆参数映射关系
        /// </summary>
        public MCServerResult OACheckParameter()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(OA_CHECK_PARAMETER, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }
        #endregion


        #region 邮箱账户操作
        /// <summary>
        /// 邮箱账户是否在内部平台
        /// </summary>
        public bool EmailUserCheck(string strDomain)
        {
            // Returns true for every domain without contacting the server.
            return true;
        }
        #endregion


        #region 日志、反馈、更新

        /// <summary>
        /// 记录程序运行中的异常
        /// </summary>
        public MCServerResult WriteAppLog(string code, string user_id, string message)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            // err_time uses DateTime.ToString() with the current culture, so its layout follows
            // the machine's regional settings.
            dicParameter["err_time"] = DateTime.Now.ToString(); //yyyy-mm-dd hh:mm:ss
            dicParameter["err_code"] = code;
            dicParameter["err_content"] = message;
            dicParameter["object_user_id"] = user_id;

            // Named code_res because the parameter code already holds the error code being
            // reported.
            int code_res = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(APP_LOG, dicParameter, null, null, Encoding.UTF8, out content);
            if (code_res < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code_res))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult(jResult);
                }
            }

            return new MCServerResult(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 获取软件更新版本信息
        /// </summary>
        public MCServerResult<JObject> AppUpdate()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(APP_UPDATE, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        /// <summary>
        /// 软件反馈
        /// </summary>
        public bool AppReport(string strMail, bool blnIsSucceed, string strError)
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter(true);

            dicParameter["mEmail"] = strMail;
            // isSuccessful is "0" when blnIsSucceed is true and "1" when it is false.
            dicParameter["isSuccessful"] = blnIsSucceed ? "0" : "1";
            dicParameter["errorInfo"] = strError;

            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(APP_REPORT, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    // The bool is whether the parsed status equals SUCCEED. Any failed request
                    // returns false.
                    return ParseResult(jResult).Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取系统时间
        /// </summary>
        public MCServerResult<long> AppSystemTime()
        {
            // The only request here wrapped in try/catch. Request and parse exceptions are logged
            // with their stack trace and turned into a FAILD result with data 0.
            try
            {
                string content = null;
                Dictionary<string, string> dicParameter = GetUserInfoParameter();

                int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(APP_SYSTEM_TIME, dicParameter, null, null, Encoding.UTF8, out content);
                if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
                {
                    if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                    {
                        JObject jResult = JObject.Parse(content);

                        // ParseResult<long, long> converts result to a long on success.
                        return ParseResult<long, long>(jResult);
                    }
                }
            }
            catch (Exception e)
            {
                MCLog.Instance.Log(e.Message);
                MCLog.Instance.Log(e.StackTrace);
            }

            return new MCServerResult<long>(MCServerResult.ENUM_SEVER_STATE.FAILD, "无法访问服务器", 0);
        }

        /// <summary>
        /// 获取软件配置
        /// </summary>
        public MCServerResult<JObject> GetAppConfig()
        {
            string content = null;
            Dictionary<string, string> dicParameter = GetUserInfoParameter();

            // Posts only the credential fields. On success result is converted to a JObject of
            // configuration values.
            int code = Tools.HttpRequestTimelyTask.CreatePostHttpResponse(APP_CONFIG, dicParameter, null, null, Encoding.UTF8, out content);
            if (code < HttpRequestTimelyTask.NO_RESPONSE_CODE)
            {
                if (HttpRequestTimelyTask.CheckRequestStatusCode(code))
                {
                    JObject jResult = JObject.Parse(content);
                    return ParseResult<JObject>(jResult);
                }
            }

            return new MCServerResult<JObject>(MCServerResult.ENUM_SEVER_STATE.FAILD, content, null);
        }

        #endregion

        #region 工具和日志

        /// <summary>
        /// 获取POST请求中相关的信息
        /// </summary>
        /// <param name="is_auth">是否为认证服务器</param>
        /// <returns></returns>
        private Dictionary<string, string> GetUserInfoParameter(bool is_auth = false)
        {
            // Builds the credential fields every request starts from. With is_auth false and any
            // key blank, it first tries to repair the session: an AuthKey through UserValidateEIS,
            // then a UserKey through UserAuthentication. Both helpers call back here with is_auth
            // true, which skips this branch, so the repair cannot recurse.
            Dictionary<string, string> dicParameter = new Dictionary<string, string>();
            // Every key read and assigned below belongs to the MCUserInfo returned by
            // GetUserInfo().
            MCUserInfo mcUserInfo = GetUserInfo();

            if (!is_auth && (string.IsNullOrWhiteSpace(mcUserInfo.DeviceKey) || string.IsNullOrWhiteSpace(mcUserInfo.UserKey)
                || string.IsNullOrWhiteSpace(mcUserInfo.AuthKey)))
            {
                string strMac = mcUserInfo.DeviceId;
                string strEmail = mcUserInfo.Email;
                // The password is used only when the protection settings say it is saved.
                // Otherwise strPassword is null and the AuthKey repair is skipped.
                string strPassword = ConfigHelper.Instance.MCProtect.IsSavePassword ? mcUserInfo.Password : null;
                // The AuthKey repair needs all four: a blank AuthKey, a device id, an email and a
                // saved password.
                if (string.IsNullOrWhiteSpace(mcUserInfo.AuthKey) && !string.IsNullOrWhiteSpace(strMac) && !string.IsNullOrWhiteSpace(strEmail) && !string.IsNullOrWhiteSpace(strPassword))
                {
                    // Retries the login for up to 27,000 ms until it succeeds. On success it also
                    // stores the account through UpdateMailInfo, using a new MCMail that carries
                    // the MAC address.
                    JObject jor = ForRunReturnCheck(() =>
                    {
                        var mail = new MCMail(strEmail, strPassword, null);
                        mail.SetMacAddress(strMac);

                        var result = UserValidateEIS(strEmail, strPassword);

                        if (result.Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED)
                        {
                            MCConfig.Instance.ConfigHelper.UpdateMailInfo(mail);

                            // ResultData of the plain result is the result field as a JObject.
                            // authKey is read from that object.
                            return result.ResultData;
                        }
                        return null;
                    }, t => { return t == null; }, 27000);
                    if (jor != null)
                    {
                        // CheckGetValue copies authKey from the login reply into the session.
                        mcUserInfo.AuthKey = jor.CheckGetValue("authKey");
                    }
                }

                // A UserKey is fetched only when it is blank and both AuthKey and DeviceKey are
                // now present, so a successful AuthKey repair above can feed straight into this
                // step.
                if (string.IsNullOrWhiteSpace(mcUserInfo.UserKey) && !string.IsNullOrWhiteSpace(mcUserInfo.AuthKey) && !string.IsNullOrWhiteSpace(mcUserInfo.DeviceKey))
                {
                    MCServerResult result = UserAuthentication();
                    // The user info is replaced only on a SUCCEED status with non-empty data.
                    // Otherwise the session is left as it was.
                    if (result.Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED && !result.ResultData.IsNullOrEmpty())
                    {
                        mcUserInfo.UserInfo = result.ResultData;
                    }
                }
            }

            // Without a DeviceKey no credential field is added at all, for either parameter set.
            // The request then goes out with only the caller's fields.
            if (string.IsNullOrWhiteSpace(mcUserInfo.DeviceKey))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetUserInfoParameter 未正确获取DeviceKey");
                return dicParameter;
            }

            // The default set also gives up, again with an empty dictionary, when UserKey or
            // AuthKey is still blank after the repair attempt.
            if (!is_auth && string.IsNullOrWhiteSpace(mcUserInfo.UserKey))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetUserInfoParameter 未正确获取UserKey");
                return dicParameter;
            }

            if (!is_auth && string.IsNullOrWhiteSpace(mcUserInfo.AuthKey))
            {
                MCLog.Instance.Log("MailChatControl.MCServer.GetUserInfoParameter 未正确获取AuthKey");
                return dicParameter;
            }

            // The auth set reaches here even with a blank UserKey or AuthKey, so those fields may
            // carry empty or null values.
            dicParameter["deviceKey"] = mcUserInfo.DeviceKey;
            dicParameter["userKey"] = mcUserInfo.UserKey;
            dicParameter["access_token"] = mcUserInfo.AuthKey;

            return dicParameter;
        }

        /// <summary>
        /// 获取地域信息
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetLocaleParameter()
        {
            // Collects device and location fields. It reads a public IP and location lookup, falls
            // back to a second lookup polled for up to 2000 ms, maps province and city names to
            // codes from a local JSON table, then adds the machine name and network state. An
            // exception before the final assignments leaves the dictionary empty.
            Dictionary<string, string> dicLocal = new Dictionary<string, string>();

            List<string> list = new List<string>();
            string ip = "";
            string adress = "";
            string province = "";
            string city = "";
            string city_code = "";
            string province_code = "";

            try
            {
                string content = DataConvert.SendHttpClientGetRequest("http://pv.sohu.com/cityjson?ie=utf-8");

                // The first reply wraps JSON in script text. The part between the first '{' and
                // the next '}' is cut out and wrapped in braces again. Example: text ending in
                // {"cip": "a", "cname": "b"}; becomes {"cip": "a", "cname": "b"}. A nested object
                // would be cut at its first closing brace.
                var arr = content.Split('{');
                if (arr.Count() > 1)
                {
                    content = '{' + arr[1].Split('}')[0] + '}';
                }
                else
                {
                    FuncDelegate<string> funFunction = () =>
                    {
                        return DataConvert.SendHttpClientGetRequest("http://api.ip.la/cn?json");
                    };

                    // Each attempt appends the ip and address, or empty strings, to list, and a
                    // missing ip asks for another attempt. After polling, the last two entries
                    // hold the latest attempt. Example: two attempts give [ip1, addr1, ip2,
                    // addr2], and ip2 and addr2 are used.
                    FuncDelegate<bool, string> funCheck = (jsonObject) =>
                      {
                          JObject jo = JObject.Parse(jsonObject);
                          if (jo != null)
                          {
                              list.Add(jo.CheckGetValue("ip") ?? "");
                              list.Add(jo.CheckGetValue("address") ?? "");

                              return jo.CheckGetValue("ip") == null;
                          }

                          return true;
                      };

                    ForRunReturnCheck<string>(funFunction, funCheck, 2000);
                    // Fewer than two entries means no attempt was parsed, so ip and the address
                    // stay empty.
                    ip = list.Count > 1 ? list[list.Count - 2] : "";
                    adress = list.Count > 1 ? list[list.Count - 1] : "";
                }

                JObject rsp = JsonConvert.DeserializeObject(content) as JObject;
                if (rsp != null)
                {
                    province = rsp.CheckGetValue("province");
                    city = rsp.CheckGetValue("cname");
                    // An ip from the fallback lookup wins. cip is used only when ip is still
                    // empty.
                    ip = ip == "" ? (rsp.CheckGetValue("cip")) : ip;
                }

                // CheckGetValue may return null for missing fields, so both names become empty
                // strings before the table lookups.
                province = province == null ? "" : province;
                city = city == null ? "" : city;

                // The file name is relative, so File.ReadAllText resolves it against the process's
                // current directory. A missing file throws and ends in the catch.
                string fileName = "City_district_data.json";
                //读取所有行数据
                var datafile = File.ReadAllText(fileName);
                JObject cityData = JsonConvert.DeserializeObject<JObject>(datafile);

                // With no province, the table's own cityInfo.name replaces the city name.
                if (string.IsNullOrEmpty(province) && cityData["cityInfo"] != null && cityData["cityInfo"]["name"] != null)
                {
                    city = cityData["cityInfo"]["name"].ToString();
                }

                // city_code is the v field of the entry keyed by the city name under city, and
                // province_code is the v field under districts keyed by the province name. Each
                // nested value is serialized to text and parsed again as a JObject.
                if (cityData["city"] != null && !string.IsNullOrWhiteSpace(city))
                {
                    JObject cityJson = JsonConvert.DeserializeObject<JObject>(cityData["city"].ToString());
                    if (cityJson[city] != null)
                    {
                        JObject districtJson = JsonConvert.DeserializeObject<JObject>(cityJson[city].ToString());
                        if (districtJson["v"] != null)
                        {
                            city_code = districtJson["v"].ToString();
                        }
                    }
                }
                if (cityData["districts"] != null && !string.IsNullOrWhiteSpace(province))
                {
                    JObject districtsMdl = JsonConvert.DeserializeObject<JObject>(cityData["districts"].ToString());
                    if (districtsMdl[province] != null)
                    {
                        JObject provinceDistricts = JsonConvert.DeserializeObject<JObject>(districtsMdl[province].ToString());
                        if (provinceDistricts["v"] != null)
                        {
                            province_code = provinceDistricts["v"].ToString();
                        }
                    }
                }

                // Network availability and the active operator both come from
                // HttpRequestTimelyTask. operateKey is the operator key and operate_name its
                // display name.
                bool networkAvailable = Tools.HttpRequestTimelyTask.NetworkAvailable;

                string operate_name;
                string operateKey = Tools.HttpRequestTimelyTask.GetActiveNetworkOperateName(out operate_name);

                // Only the machine name and the address are URL-encoded; the other values are
                // stored as read.
                dicLocal["device_name"] = HttpUtility.UrlEncode(Environment.MachineName);//设备名称

                dicLocal["public_ip"] = ip;//IP
                dicLocal["network_env"] = networkAvailable ? "1" : "0";//联网状态 1：连网 0：断网

                dicLocal["network_type"] = operateKey;//联网环境: 网络类型 MNC(mobile country code) 国家代码 MCC(mobile network code) 网络代码
                dicLocal["network_type_name"] = operate_name;

                dicLocal["area_info"] = HttpUtility.UrlEncode(adress); // 地域信息：国家地区信息
                dicLocal["province_code"] = province_code;
                dicLocal["province"] = province;
                dicLocal["city_code"] = city_code;
                dicLocal["city"] = city;
            }
            catch (Exception)
            {
            }

            return dicLocal;
        }

        /// <summary>
        /// 解析基本的返回值
        /// </summary>
        /// <param name="joResult"></param>
        /// <returns></returns>
        private MCServerResult ParseResult(JObject joResult)
        {
            // Fills a plain MCServerResult. status is parsed with int.Parse, and d becomes Message
            // through ToString. ResultData is result only when that is a JSON object, and null for
            // an array or a missing field. A reply without status returns a default
            // MCServerResult.
            MCServerResult msrrResult = new MCServerResult();
            if (null != joResult && null != joResult["status"])
            {
                msrrResult.Status = int.Parse(joResult["status"].ToString());
                msrrResult.Message = joResult["d"].ToString();
                msrrResult.ResultData = joResult["result"] as JObject;
            }

            return msrrResult;
        }

        private MCServerResult<T> ParseResult<T>(JObject joResult)
        {
            // Typed variant. ResultData is set only when the parsed status equals SUCCEED, by
            // converting result with ToObject<T>. On any other status ResultData stays default(T),
            // such as false, 0 or null.
            MCServerResult<T> msrrResult = new MCServerResult<T>();
            if (null != joResult && null != joResult["status"])
            {
                msrrResult.Status = int.Parse(joResult["status"].ToString());
                msrrResult.Message = joResult["d"].ToString();
                if (msrrResult.Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED)
                {
                    msrrResult.ResultData = joResult["result"].ToObject<T>();
                }
            }

            return msrrResult;
        }

        private MCServerResult<T1, T2> ParseResult<T1, T2>(JObject joResult)
        {
            // Same rules as ParseResult<T> for the two-parameter result type. result is converted
            // to T2 only on SUCCEED.
            MCServerResult<T1, T2> msrrResult = new MCServerResult<T1, T2>();
            if (null != joResult && null != joResult["status"])
            {
                msrrResult.Status = int.Parse(joResult["status"].ToString());
                msrrResult.Message = joResult["d"].ToString();
                if (msrrResult.Status == (int)MCServerResult.ENUM_SEVER_STATE.SUCCEED)
                {
                    msrrResult.ResultData = joResult["result"].ToObject<T2>();
                }
            }

            return msrrResult;
        }

        /// <summary>
        /// Copies only status and Message into a result the caller already holds, and leaves its
        /// data as it was.
        /// </summary>
        private void ParseResult(JObject joResult, MCServerResult mcsrResult)
        {
            if (null != joResult && null != joResult["status"])
            {
                mcsrResult.Status = int.Parse(joResult["status"].ToString());
                mcsrResult.Message = joResult["d"].ToString();
            }
        }

        #endregion
    }
}
