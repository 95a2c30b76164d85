// Stand-in for the DotRas library, which no package registry serves: only the members that WindowsVPNManager
// calls; dialling over PPTP, L2TP or IKEv2 needs the real library on Windows. This file: the VPN devices, and no active connections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DotRas
{
    public class RasDevice
    {
        public string Name { get; private set; }

        public static ReadOnlyCollection<RasDevice> GetDevices()
        {
            return new ReadOnlyCollection<RasDevice>(new List<RasDevice>
            {
                new RasDevice { Name = "WAN Miniport (PPTP)" },
                new RasDevice { Name = "WAN Miniport (L2TP)" },
                new RasDevice { Name = "WAN Miniport (IKEv2)" }
            });
        }
    }

    public class RasConnection
    {
        RasConnection()
        {
        }

        public string EntryName { get; }
        public RasHandle Handle { get; }
        public RasDevice Device { get; }

        public static ReadOnlyCollection<RasConnection> GetActiveConnections()
        {
            return new ReadOnlyCollection<RasConnection>(new List<RasConnection>());
        }

        public void HangUp()
        {
        }
    }

    public class RasConnectionEventArgs : EventArgs
    {
        public RasConnection Connection { get; }
    }

    public class RasConnectionWatcher : IDisposable
    {
        //// no connection is ever made, so there is nothing to watch
        public event EventHandler<RasConnectionEventArgs> Disconnected { add { } remove { } }
        public event EventHandler<ErrorEventArgs> Error { add { } remove { } }

        public bool EnableRaisingEvents { get; set; }
        public RasHandle Handle { get; set; }

        public void Dispose()
        {
        }
    }
}
