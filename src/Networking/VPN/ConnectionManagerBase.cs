using System;
using ValraTo.Models;
using ValraTo.VPN;

namespace ValraTo.Networking.VPN
{
    internal abstract class ConnectionManagerBase : ConnectionManager
    {
        protected Protocols protocol;
        public abstract event Action<string> SendMessage;
        public abstract event Action<ConnectionStates> StateChanged;

        public ConnectionStates ConnectionState { get; set; }
        public bool DisableRetry { get; set; }
        public DateTime ConnectionStart { get; set; }

        public abstract void Connect(Server server, string username, string password);
        public abstract void Disconnect();
        public abstract void Dispose();

        public string GetPublicIp()
        {
            return ApiManager.GetLocationInformation()?.ipAddress ?? "";
        }
    }
}
