using System;
using ValraTo.Models;
using ValraTo.Networking.VPN;

namespace ValraTo.VPN
{
    public class VPNConnectionWrapper : IDisposable
    {
        ConnectionManager manager;
        Protocols managerProtocol;

        public event Action<ConnectionStates> StateChanged;
        public event Action<int> ConnectionRetry;

        public volatile bool inConnect = false;
        public bool isUserInitiated = false;
        public ConnectionStates userObjective = ConnectionStates.Disconnected;
        public int connectionattempt = 0;

        public Protocols CurrentProtocol { get; set; }
        public Server CurrentServer { get; set; }
        public ConnectionStates ConnectionState => manager.ConnectionState;

        public VPNConnectionWrapper()
        {
            CurrentProtocol = SettingsHelper.Protocol;
            CreateManager();
        }

        //// a protocol change takes effect at the next connect, so a live connection stays under control
        void CreateManager()
        {
            if (manager != null)
            {
                manager.StateChanged -= OnStateChanged;
                manager.SendMessage -= OnMessage;
                manager.Dispose();
            }
            managerProtocol = CurrentProtocol;
            if (managerProtocol == Protocols.OpenVPN)
                manager = new OpenVPNManager();
            else if (managerProtocol == Protocols.WireGuard)
                manager = new WireGuardManager();
            else
                manager = new WindowsVPNManager(managerProtocol);
            manager.StateChanged += OnStateChanged;
            manager.SendMessage += OnMessage;
        }

        void OnStateChanged(ConnectionStates state)
        {
            StateChanged?.Invoke(state);
        }

        void OnMessage(string message)
        {
            AppCoordinator.DebugOutput(message);
        }

        public void Connect(bool fresh)
        {
            inConnect = true;
            try
            {
                if (fresh)
                {
                    connectionattempt = 0;
                }
                else
                {
                    connectionattempt++;
                    ConnectionRetry?.Invoke(connectionattempt);
                }
                if (managerProtocol != CurrentProtocol)
                    CreateManager();
                CurrentServer = SettingsHelper.CurrentServer;
                SettingsHelper.timetoconnect = DateTime.Now.Ticks;
                manager.ConnectionStart = DateTime.Now;
                manager.Connect(CurrentServer, SettingsHelper.authUsername, SettingsHelper.authPassword);
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("VPNConnectionWrapper.Connect: " + err.Message);
            }
            finally
            {
                inConnect = false;
            }
        }

        public void Disconnect()
        {
            manager.Disconnect();
        }

        public bool GetRetryDisabled()
        {
            return manager.DisableRetry;
        }

        public void Dispose()
        {
            manager.Dispose();
        }
    }
}
