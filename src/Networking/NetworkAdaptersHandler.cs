using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ValraTo.Networking
{
    public static class NetworkAdaptersHandler
    {
        public static List<NetworkAdapter> getNetworkInterfaces(bool log)
        {
            List<NetworkAdapter> adapters = new List<NetworkAdapter>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                NetworkAdapter found = new NetworkAdapter();
                if (adapter.Description.StartsWith("TAP-Windows Adapter"))
                    found.Type = AdapterType.OpenVPN;
                else if (adapter.Description.Contains("WireGuard"))
                    found.Type = AdapterType.WireGuard;
                else if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ppp)
                    found.Type = AdapterType.WindowsVPN;
                else if (adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;
                else
                    found.Type = AdapterType.LocalNetwork;

                IPInterfaceProperties properties = adapter.GetIPProperties();
                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork && found.v4Address == null)
                        found.v4Address = address.Address;
                    if (address.Address.AddressFamily == AddressFamily.InterNetworkV6 && !address.Address.IsIPv6LinkLocal && found.v6Address == null)
                        found.v6Address = address.Address;
                }
                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                    found.InterfaceNumber = properties.GetIPv4Properties().Index;
                if (log)
                    AppCoordinator.DebugOutput("Adapter " + adapter.Description + ": " + found.Type + " " + found.v4Address + " " + found.v6Address + " if " + found.InterfaceNumber);
                adapters.Add(found);
            }
            return adapters;
        }

        public static bool TapAdapterPresent()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.Description == "TAP-Windows Adapter V9") return true;
            }
            return false;
        }

        public static void HandleSplitNetworkingDriver(bool connected)
        {
            SettingsHelper.SaveSplitTunnelingIPs(connected ? getNetworkInterfaces(false) : new List<NetworkAdapter>());
            WFPWrapper.ReloadConfig();
        }

        public static void StartMonitoring()
        {
            NetworkChange.NetworkAddressChanged += OnAddressChanged;
        }

        public static void StopMonitoring()
        {
            NetworkChange.NetworkAddressChanged -= OnAddressChanged;
        }

        static void OnAddressChanged(object sender, System.EventArgs e)
        {
            AppCoordinator.DebugOutput("Network address changed");
            HandleSplitNetworkingDriver(true);
        }
    }
}
