/*
 * Numeric codes for LAN TCP connection kinds and UDP message kinds, with zero as None in each
 * enum.
 */
namespace MailChatHelper
{
    public enum MCLANTcpConnectType
    {
        None = 0,
        DownloadFile = 2101
    }

    public enum MCLANUdpMessageType
    {
        None                                    =     0,
        WantDownloadFile                        = 11001,
        CanDownloadFile                         = 11002
    }
}
