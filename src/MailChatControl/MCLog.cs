/*
 * Process-wide logger that appends one line per call, prefixed with the local time to the
 * millisecond, to MailChatControl.log in the application base directory.
 */
using System;
using System.IO;

namespace MailChatControl
{
    /// <summary>
    /// 日志，写在程序目录的 MailChatControl.log 中
    /// </summary>
    public class MCLog
    {
        private static readonly MCLog mInstance = new MCLog();

        private readonly object mLockObject = new object();

        private readonly string mstrLogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailChatControl.log");

        public static MCLog Instance
        {
            get { return mInstance; }
        }

        public void Log(string strMessage)
        {
            lock (mLockObject)
            {
                // The lock keeps lines from concurrent threads of this process from interleaving.
                // Each call opens the file, appends to it and closes it, creating the file if it
                // is missing.
                File.AppendAllText(mstrLogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, strMessage, Environment.NewLine));
            }
        }
    }
}
