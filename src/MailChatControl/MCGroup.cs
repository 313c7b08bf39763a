/*
 * Plain data holder for one chat group: id, name, owner, member and admin lists, notice, string
 * settings, ban state and a time stamp stored as a long.
 */
using System.Collections.Generic;

namespace MailChatControl
{
    /// <summary>
    /// 群组
    /// </summary>
    public class MCGroup
    {
        public string Gid { get; set; }

        public string Name { get; set; }

        public string Owner { get; set; }

        public List<string> Members { get; set; }

        public List<string> Admins { get; set; }

        public string Notice { get; set; }

        public Dictionary<string, string> Settings { get; set; }

        public bool BannedAll { get; set; }

        public List<string> Banned { get; set; }

        public long Time { get; set; }
    }
}
