/*
 * Tunnel protocols with fixed numeric values, so stored integers stay stable.
 */
namespace ValraTo.VPN
{
    public enum Protocols
    {
        OpenVPN = 0,
        WireGuard = 1,
        PPTP = 2,
        IKEv2 = 3,
        L2TP = 4
    }
}
