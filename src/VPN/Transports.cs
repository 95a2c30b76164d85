/*
 * Tunnel transport; explicit values keep integer casts stable if members move.
 */
namespace ValraTo.VPN
{
    public enum Transports
    {
        TCP = 0,
        UDP = 1
    }
}
