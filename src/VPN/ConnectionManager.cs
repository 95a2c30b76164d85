/*
 * Contract for one VPN connection, exposing its state and messages through events.
 */
using System;

namespace ValraTo.VPN
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly.
    /// </summary>
    interface ConnectionManager : IDisposable
    {
        void Connect(Models.Server server, string username, string password);
        void Disconnect();
        event Action<ConnectionStates> StateChanged;
        string GetPublicIp();
        bool DisableRetry { get; set; }
        event Action<string> SendMessage;

        DateTime ConnectionStart { get; set; }

        ConnectionStates ConnectionState { get; set; }
    }
}
