/*
 * Manages a built-in Windows VPN connection (PPTP, L2TP or IKEv2) through a DotRas phone-book
 * entry. Initialize opens the all-users phone book and sets up a RasDialer whose events run on the
 * WPF dispatcher. Connect raises Connecting, disconnects any adapter of the same name, rebuilds
 * the one entry named by entryName for the current protocol and dials asynchronously.
 * RasDialCompleted either reports Connected and attaches a RasConnectionWatcher, or reports
 * Disconnected and removes the entry; the watcher later reports drops and errors. The
 * disconnectcalled flag tells a deliberate Disconnect apart from a drop the watcher sees, and only
 * a drop makes the watcher handler clean up.
 */
using System;
using System.IO;
using ValraTo.VPN;
using DotRas;
using System.Net.NetworkInformation;
using ValraTo.Models;
using System.Threading;
using System.Windows;
using System.Net;
using System.Collections.ObjectModel;

namespace ValraTo.Networking.VPN

{
    class WindowsVPNManager : ConnectionManagerBase
    {

        /// <summary>
        /// The phone-book entry and the interface name checked by ConnectionExist share this one
        /// fixed name, so every create, remove and lookup targets the same entry.
        /// </summary>
        string entryName = "ValraTo";
        string username { get; set; }
        string password { get; set; }
        public override event Action<string> SendMessage;
        public override event Action<ConnectionStates> StateChanged;

        DotRas.RasPhoneBook phoneBook;
        DotRas.RasDialer rasDialer;
        DotRas.RasConnectionWatcher rasConnectionWatcher;
        /// <summary>
        /// The handle returned by DialAsync. Disconnect matches active connections against it to
        /// pick the one to hang up.
        /// </summary>
        public RasHandle rasHandle;
        DotRas.RasEntry rasEntry;
        /// <summary>
        /// Set by Disconnect while a session is live, and cleared either by RasMonitorDisconnects
        /// or at the end of Disconnect.
        /// </summary>
        bool disconnectcalled = false;
        public override void Dispose()
        {
        }

        public void SetProtocol(Protocols protocol)
        {
            this.protocol = protocol;
        }
        private void Initialize()
        {
            phoneBook = new DotRas.RasPhoneBook();
            phoneBook.Open(DotRas.RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));
            rasDialer = new RasDialer();
            rasDialer.PhoneBookPath = phoneBook.Path;

            // Every EAP and dial option flag is passed as false. The 20000 ms Timeout gives a dial
            // attempt 20 seconds.
            rasDialer.EapOptions = new DotRas.RasEapOptions(false, false, false);
            rasDialer.Options = new DotRas.RasDialOptions(false, false, false, false, false, false, false, false, false, false, false);

            rasDialer.Timeout = 20000;
            rasDialer.DialCompleted += RasDialCompleted;
            rasDialer.StateChanged += RasStateChanged;
            // Dialer events are raised through the application's dispatcher, so the handlers below
            // run on the UI thread. This requires Application.Current to exist when the manager is
            // built.
            rasDialer.SynchronizingObject = new ValraTo.VPN.DispatcherSynchronizingObject(System.Windows.Application.Current.Dispatcher);
        }

        public WindowsVPNManager(Protocols protocol)
        {

            this.protocol = protocol;
            // Initialize must run before RemoveEntry, because RemoveEntry uses phoneBook and
            // rasDialer. Together they clear any entry of this name already in the phone book.
            StateChanged += (state) => ConnectionState = state;

            Initialize();
            RemoveEntry();
        }

        /// <summary>
        /// Handles a dropped connection reported by the watcher. It reports Disconnected if the
        /// state isn't already Disconnected. It then removes the entry, unless disconnectcalled
        /// shows Disconnect is in progress, in which case it only clears the flag.
        /// </summary>
        void RasMonitorDisconnects(object sender, RasConnectionEventArgs args)
        {
            if (ConnectionState != ConnectionStates.Disconnected)
            {
                StateChanged(ConnectionStates.Disconnected);
            }
            if (disconnectcalled)
                disconnectcalled = false;
            else
                cleanupEntry();

            SendMessage("RasMonitorDisconnects: " + args.Connection.EntryName + " Disconnected");
        }

        /// <summary>
        /// Reports Error unless the state is already Disconnected or Error, so a late error does
        /// not overwrite a finished session. The inner exception message is appended when there is
        /// one.
        /// </summary>
        void RasMonitorErrors(object sender, ErrorEventArgs args)
        {
            if (ConnectionState != ConnectionStates.Disconnected && ConnectionState != ConnectionStates.Error) {
                StateChanged(ConnectionStates.Error);
            }
            SendMessage("RasMonitorErrors: " + args.GetException().Message + " - Inner: " + args.GetException().InnerException?.Message);
        }

        private void RasDialCompleted(object sender, DialCompletedEventArgs e)
        {
            // On success any earlier watcher is detached and disposed before a new one watches
            // e.Handle, so only one watcher's handlers are attached at a time.
            if (e.Connected)
            {
                if (rasConnectionWatcher != null)
                {
                    rasConnectionWatcher.Disconnected -= RasMonitorDisconnects;
                    rasConnectionWatcher.Error -= RasMonitorErrors;
                    rasConnectionWatcher.Dispose();
                    rasConnectionWatcher = null;
                }
                StateChanged(ConnectionStates.Connected);

                rasConnectionWatcher = new RasConnectionWatcher();
                rasConnectionWatcher.EnableRaisingEvents = true;
                rasConnectionWatcher.Handle = e.Handle;
                rasConnectionWatcher.Disconnected += RasMonitorDisconnects;
                rasConnectionWatcher.Error += RasMonitorErrors;
            }
            else
            {
                // On failure the entry is removed and the flag cleared only if the state isn't
                // already Disconnected. The error text is sent whenever e.Error is set.
                if (ConnectionState != ConnectionStates.Disconnected)
                {
                    StateChanged(ConnectionStates.Disconnected);
                    cleanupEntry();
                    disconnectcalled = false;
                }
                if (e.Error != null)
                    SendMessage("RasDialCompleted: " + e.Error.Message);
            }
            AppCoordinator.DebugOutput("RasDialCompleted connected=" + (e.Connected ? "true" : "false"));
        }

        private void RasStateChanged(object sender, StateChangedEventArgs e)
        {
            SendMessage("RasStateChanged: " + e.State.ToString() + " " + e.ErrorCode.ToString() + " " + e.ErrorMessage + " " + e.ExtendedErrorCode.ToString());
        }


        /// <summary>
        /// Cancels any pending dial before removing the entry, and cancels again if the lookup or
        /// removal throws. The exception itself is only logged.
        /// </summary>
        public void RemoveEntry()
        {
            AppCoordinator.DebugOutput("RemovingEntry: " + entryName);
            try
            {
                if (phoneBook.Entries.Contains(entryName))
                {
                    AppCoordinator.DebugOutput("Found entry: " + entryName);
                    rasDialer.DialAsyncCancel();
                    phoneBook.Entries.Remove(entryName);
                }

            }
            catch (Exception error)
            {
                AppCoordinator.DebugOutput("RemoveEntry: Exception: "+ error.Message);
                rasDialer.DialAsyncCancel();
            }

        }

        public bool EntryExists()
        {
            if (phoneBook.Entries.Contains(entryName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks network interfaces rather than the phone book, looking for an interface whose
        /// Name equals entryName.
        /// </summary>
        public bool ConnectionExist()
        {
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.Name == entryName)
                {
                    AppCoordinator.DebugOutput("Connection exists");
                    return true;
                }
            }
            AppCoordinator.DebugOutput("Connection does not exist");
            return false;    
        }

        public void CreateConnection(string serverIP, Protocols _protocol)
        {
            try
            {
                AppCoordinator.DebugOutput("Create connection");
                // Reopens the phone book, then removes the entry every 100 ms until EntryExists
                // reports false. Only after that is a fresh entry added.
                phoneBook.Open(DotRas.RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));

                while (EntryExists())
                {
                    AppCoordinator.DebugOutput("Waiting for entry removal");
                    RemoveEntry();
                    Thread.Sleep(100);
                }

                Thread.Sleep(100);

                // The first RAS device whose name contains the protocol tag is chosen. With no
                // match, chosenDevice stays null and is passed to CreateVpnEntry as null.
                ReadOnlyCollection<RasDevice> devices = RasDevice.GetDevices();
                RasDevice chosenDevice = null;
                foreach (RasDevice d in devices)
                {
                    switch (_protocol)
                    {
                        case Protocols.PPTP:
                            if (d.Name.Contains("PPTP"))
                            {
                                chosenDevice = d;
                            }
                            break;
                        case Protocols.IKEv2:
                            if (d.Name.Contains("IKEv2"))
                            {
                                chosenDevice = d;
                            }
                            break;
                        case Protocols.L2TP:
                            if (d.Name.Contains("L2TP"))
                            {
                                chosenDevice = d;
                            }
                            break;
                    }
                    if (chosenDevice != null) break;
                }

                // Each branch sets the VPN strategy for one protocol. With split tunnelling on,
                // RemoteDefaultGateway false keeps the tunnel from becoming the default route.
                // PPTP and IKEv2 require maximum encryption, and PPTP also requires MS-CHAPv2.
                if (_protocol == Protocols.PPTP)
                {
                    rasEntry = DotRas.RasEntry.CreateVpnEntry(entryName, serverIP, RasVpnStrategy.PptpOnly, chosenDevice);
                    if (SettingsHelper.SplitTunnelingEnabled)
                    {
                        rasEntry.Options.RemoteDefaultGateway = false;
                    }
                    rasEntry.Options.RequireDataEncryption = true;
                    rasEntry.EncryptionType = RasEncryptionType.RequireMax;
                    rasEntry.Options.RequireMSChap2 = true;
                    phoneBook.Entries.Add(rasEntry);
                }
                else if (_protocol == Protocols.L2TP)
                {
                    rasEntry = DotRas.RasEntry.CreateVpnEntry(entryName, serverIP, RasVpnStrategy.L2tpOnly, chosenDevice);
                    rasEntry.Options.UsePreSharedKey = true;
                    if (SettingsHelper.SplitTunnelingEnabled)
                    {
                        rasEntry.Options.RemoteDefaultGateway = false;
                    }
                    phoneBook.Entries.Add(rasEntry);
                    // The pre-shared key is set after Add, on the entry now stored in the phone
                    // book.
                    rasEntry.UpdateCredentials(RasPreSharedKey.Client, "<L2TP_PRESHARED_KEY>");
                }
                else if (_protocol == Protocols.IKEv2)
                {
                    AppCoordinator.DebugOutput("Creating entry");
                    rasEntry = DotRas.RasEntry.CreateVpnEntry(entryName, serverIP, RasVpnStrategy.IkeV2Only, chosenDevice);
                    rasEntry.Options.RequireDataEncryption = true;
                    rasEntry.EncryptionType = RasEncryptionType.RequireMax;
                    if (SettingsHelper.SplitTunnelingEnabled)
                    {
                        rasEntry.Options.RemoteDefaultGateway = false;
                    }
                    phoneBook.Entries.Add(rasEntry);
                    AppCoordinator.DebugOutput("Created entry");
                }

            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("CreateConnection: Exception: "+ err.Message);
            }
        }

        /// <summary>
        /// Connecting is raised before any teardown. An adapter already present under entryName is
        /// disconnected first, which also removes the entry. The entry is built from
        /// server.DnsName. DialAsync returns at once, and the outcome arrives later in
        /// RasDialCompleted.
        /// </summary>
        public override void Connect(Server server, string _username, string _password)
        {
            AppCoordinator.DebugOutput("Connect called");
            username = _username;
            password = _password;
            StateChanged(ConnectionStates.Connecting);
            if (ConnectionExist())
            {
                Disconnect();
            }
            CreateConnection(server.DnsName, protocol);

            try
            {
                rasDialer.EntryName = entryName;
                rasDialer.Credentials = new NetworkCredential(username, password);
                rasHandle = rasDialer.DialAsync();
            }
            catch (Exception err) {
                SendMessage("WindowsVPNManager.Connect: " + err.Message);
            }
        }

        private void cleanupEntry()
        {
            if (rasConnectionWatcher != null)
            {
                rasConnectionWatcher.Disconnected -= RasMonitorDisconnects;
                rasConnectionWatcher.Error -= RasMonitorErrors;
                rasConnectionWatcher.Dispose();
                rasConnectionWatcher = null;
            }

            RemoveEntry();
        }

        public override void Disconnect()
        {
            // disconnectcalled is set only for a live session, so RasMonitorDisconnects skips its
            // own cleanup.
            if (ConnectionState != ConnectionStates.Disconnected && ConnectionState != ConnectionStates.Error)
                disconnectcalled = true;
            AppCoordinator.DebugOutput("Disconnect called");
            try
            {
                // A dial still in progress is cancelled; otherwise the active connection with the
                // stored rasHandle is hung up. The cleanup and flag reset below run whichever path
                // was taken, even after an exception.
                if (rasDialer.IsBusy)
                {
                    SendMessage("Dialer busy...");
                    rasDialer.DialAsyncCancel();
                }
                else
                {
                    ReadOnlyCollection<RasConnection> results = RasConnection.GetActiveConnections();
                    SendMessage("Connections found " + results.Count.ToString());

                    foreach (RasConnection connection in results)
                    {
                        // Matching on the handle hangs up only the connection this manager dialed
                        // and leaves other connections in the list alone.
                        if (connection != null && connection.Handle.Equals(rasHandle))
                        {
                            SendMessage("Connection match found " + connection.Device.Name);
                            connection.HangUp();

                            break;
                        }
                    }



                }
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput(err.Message);
            }
            cleanupEntry();
            disconnectcalled = false;
        }     
    }

}
