using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using ValraTo.Models;
using ValraTo.VPN;

namespace ValraTo.Networking.VPN
{
    internal class WireGuardManager : ConnectionManagerBase
    {
        public override event Action<string> SendMessage;
        public override event Action<ConnectionStates> StateChanged;
        const string tunnelName = "ValraTo";
        string wireguardPath = AppDomain.CurrentDomain.BaseDirectory + "wireguard.exe";
        string configPath = AppDomain.CurrentDomain.BaseDirectory + "Resources\\" + tunnelName + ".conf";

        public WireGuardManager()
        {
            protocol = Protocols.WireGuard;
            StateChanged += (state) => ConnectionState = state;
        }

        public override void Dispose()
        {
        }

        public override void Connect(Server server, string username, string password)
        {
            StateChanged(ConnectionStates.Connecting);
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    WgPeer peer = ApiManager.GetWgPeer(server.ID);
                    if (ConnectionState != ConnectionStates.Connecting)
                        return;
                    DisableRetry = peer == null;
                    if (peer == null)
                    {
                        SendMessage("WireGuard: the API gave no peer for server " + server.ID);
                        StateChanged(ConnectionStates.Disconnected);
                        return;
                    }
                    File.WriteAllText(configPath,
                        "[Interface]\r\nPrivateKey = " + peer.private_key + "\r\nAddress = " + peer.local_ip + "\r\nDNS = " + server.WgDns +
                        "\r\n\r\n[Peer]\r\nPublicKey = " + server.WgPublicKey + "\r\nAllowedIPs = 0.0.0.0/0, ::/0\r\nEndpoint = " + server.Address + ":" + server.WgPort + "\r\n");
                    int exitCode = RunWireGuard("/installtunnelservice \"" + configPath + "\"");
                    if (exitCode != 0)
                        throw new Exception("wireguard.exe /installtunnelservice returned " + exitCode);
                    using (ServiceController tunnel = new ServiceController("WireGuardTunnel$" + tunnelName))
                        tunnel.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                    if (ConnectionState == ConnectionStates.Connecting)
                        StateChanged(ConnectionStates.Connected);
                    else
                        Disconnect();
                }
                catch (Exception err)
                {
                    SendMessage("WireGuard Connect: " + err.Message);
                    Disconnect();
                }
            });
        }

        public override void Disconnect()
        {
            try
            {
                RunWireGuard("/uninstalltunnelservice " + tunnelName);
                if (File.Exists(configPath))
                    File.Delete(configPath);
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("WireGuard Disconnect: " + err.Message);
            }
            if (ConnectionState != ConnectionStates.Disconnected)
                StateChanged(ConnectionStates.Disconnected);
        }

        int RunWireGuard(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(wireguardPath, arguments)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
