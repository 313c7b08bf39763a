using System;
using System.Net;

using MailChatControl;
using MCServerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MailChatControl.Tests
{
    /// <summary>
    /// Each test gets its own stand-in, reached through the default proxy as MCServer's callers reach it,
    /// and a device of its own, so that the keys MCServer keeps are those of this stand-in.
    /// </summary>
    public abstract class StubTest : IDisposable
    {
        protected const string ZHANG = "zhang@mailchat.test";
        protected const string LI = "li@mailchat.test";
        protected const string WANG = "wang@mailchat.test";
        protected const string ZHAO = "zhao@other.test";
        protected const string STRANGER = "nobody@nowhere.test";

        /// <summary>
        /// Shared across tests so each one gets a new device; tests run one at a time under the
        /// assembly attribute, so the plain increment is never run concurrently.
        /// </summary>
        private static int minDevice;

        protected readonly StubServer Stub = new StubServer(null);

        protected MCServer Server
        {
            get { return MCServer.Instance; }
        }

        protected StubTest()
        {
            Stub.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Stub.Port);
            ConfigHelper.Instance.MCProtect.IsSavePassword = true;
            ConfigHelper.Instance.UseOldAction = false;
            ConfigHelper.Instance.UseGroupRemoveMemberPassId = false;
        }

        /// <summary>
        /// Sets the account as a caller does; the first call that needs the keys signs in.
        /// </summary>
        protected void UseAccount(string strEmail, string strPassword)
        {
            MCMail mail = new MCMail(strEmail, strPassword, null);
            // ++minDevice runs before minDevice % 256 is read, so both parts use the new value: 1
            // gives 02-00-00-00-00-01, and 257 gives 02-00-00-00-01-01.
            mail.SetMacAddress(string.Format("02-00-00-00-{0:X2}-{1:X2}", ++minDevice / 256, minDevice % 256));
            ConfigHelper.Instance.UpdateMailInfo(mail);
        }

        protected void SignIn(string strEmail, string strPassword)
        {
            UseAccount(strEmail, strPassword);
            // AppSystemTime needs the keys, so this call performs the sign-in.
            Assert.Equal(0, Server.AppSystemTime().Status);
        }

        public virtual void Dispose()
        {
            Stub.Stop();
        }
    }
}
