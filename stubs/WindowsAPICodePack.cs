// Stand-in for Microsoft.WindowsAPICodePack.Shell and .Shell.PropertySystem: no package registry here
// serves them, and MCServer.cs only names the two namespaces in its usings, using nothing from them.
// This file declares the namespaces so that the library compiles; it is compiled into MailChatControl.
namespace Microsoft.WindowsAPICodePack.Shell
{
    internal static class ShellStandIn
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    internal static class PropertySystemStandIn
    {
    }
}
