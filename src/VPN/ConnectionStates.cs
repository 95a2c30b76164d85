/*
 * Lifecycle states of a connection, with Error kept separate from Disconnected.
 */
namespace ValraTo.VPN
{
    public enum ConnectionStates
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        Error
    }
}
