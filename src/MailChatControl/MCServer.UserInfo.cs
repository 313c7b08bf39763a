/*
 * Keeps a cached MCUserInfo for the mailbox set in ConfigHelper. GetUserInfo rebuilds the cache
 * when the email or MAC address changes and derives a device key from the MAC address and the
 * machine name. GetUserInfo_Cache returns the field as it stands, without consulting ConfigHelper.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MailChatControl
{
    public partial class MCServer
    {
        /// <summary>
        /// Kept across calls so that keys stored on it later, such as UserKey and AuthKey, survive
        /// while the email and device id stay the same.
        /// </summary>
        private MCUserInfo mcUserInfo;

        /// <summary>
        /// 上传、下载有进度时重新设置的超时(毫秒)
        /// </summary>
        public int DefaultProgressTimeoutValue = 30000;

        /// <summary>
        /// 上传、下载的超时句柄（由调用者设置）
        /// </summary>
        public MCTimeoutHandle movTimeForUpdataHandle { get; set; }

        /// <summary>
        /// 获取 ConfigHelper 中登录邮箱的用户信息，登录得到的密钥保存在其中
        /// </summary>
        private MCUserInfo GetUserInfo()
        {
            MCMail mail = ConfigHelper.Instance.Mail;
            if (mail == null)
            {
                // With no mail set, each call gets a fresh empty object and the cache is left
                // untouched.
                return new MCUserInfo();
            }

            // The cache is built on first use or when the email or MAC address differs from the
            // cached one. The new object drops the UserKey and AuthKey of the previous one.
            if (mcUserInfo == null || mcUserInfo.Email != mail.Email || mcUserInfo.DeviceId != mail.MacAddress)
            {
                mcUserInfo = new MCUserInfo
                {
                    Email = mail.Email,
                    DeviceId = mail.MacAddress,
                    DeviceKey = CreateDeviceKey(mail.MacAddress)
                };
            }

            // The password is copied on every call, including cache hits, so a changed password is
            // picked up without a rebuild.
            mcUserInfo.Password = mail.Password;
            return mcUserInfo;
        }

        public MCUserInfo GetUserInfo_Cache()
        {
            return mcUserInfo;
        }

        /// <summary>
        /// 由设备ID和机器名生成本机的 DeviceKey
        /// </summary>
        private static string CreateDeviceKey(string strDeviceId)
        {
            // A null or blank MAC address gives a null DeviceKey.
            if (string.IsNullOrWhiteSpace(strDeviceId))
            {
                return null;
            }

            using (MD5 md5 = MD5.Create())
            {
                // Hashes "MAC|machine name" as UTF-8, so the same MAC address gives a different
                // key on another machine.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(strDeviceId + "|" + Environment.MachineName));
                // Produces lower-case hex without dashes, so the 16 MD5 bytes become 32
                // characters.
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }
}
