/*
 * Lists the adapter kinds the client tells apart, including plain local network.
 */
using System.Net.NetworkInformation;

namespace ValraTo.Networking
{
    public enum AdapterType
    {
        WindowsVPN,
        OpenVPN,
        LocalNetwork,
        WireGuard
    }
}
