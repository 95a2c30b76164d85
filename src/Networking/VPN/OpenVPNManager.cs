/*
 * Runs a VPN session by starting a bundled openvpn.exe as a child process and watching its console
 * output. Connect stops any running openvpn processes and writes the username and password to a
 * credentials file that only the current Windows user can access. It then picks the TCP or UDP
 * port of the chosen server, renders a config file from a base64 template and starts the process
 * on a background task. RunOpenVPN reads standard output line by line and turns marker phrases
 * into StateChanged events, which the constructor wires to ConnectionState. Disconnect kills the
 * processes and deletes the credentials file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using ValraTo.Models;
using ValraTo.VPN;

namespace ValraTo.Networking.VPN
{
    internal class OpenVPNManager : ConnectionManagerBase
    {
        public override event Action<string> SendMessage;
        public override event Action<ConnectionStates> StateChanged;
        /// <summary>
        /// Both paths are fixed under the application base directory. The config written by
        /// MakeOpenVPNConfig refers to credentialsPath, and RunOpenVPN passes both paths to the
        /// process, so both files are written before the process starts.
        /// </summary>
        string configPath = AppDomain.CurrentDomain.BaseDirectory + "Resources/openvpn/config.ovpn";
        string credentialsPath = AppDomain.CurrentDomain.BaseDirectory + "Resources/openvpn/credentials";
        
        string username { get; set; }
        string password { get; set; }

        public OpenVPNManager()
        {
            protocol = Protocols.OpenVPN;
            // This subscription keeps ConnectionState in step with every StateChanged raised here,
            // including those raised from the background read loop. Later code reads
            // ConnectionState to decide whether to raise a state again.
            StateChanged += (state) => ConnectionState = state;
        }

        public bool TapAdapterExists()
        {
            // Matches only on the exact adapter description; any other description, including a
            // renamed variant, gives false.
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.Description == "TAP-Windows Adapter V9") return true;
            }
            return false;
        }

        public override void Dispose()
        {
        }
        
        public override void Connect(Server server, string _username, string _password)
        {
            username = _username;
            password = _password;
            try
            {
                // Stops any openvpn process already running before the files it reads are
                // rewritten.
                KillAll();
                if (protocol == Protocols.OpenVPN)
                {
                    try
                    {
                        // The old file is deleted and then recreated with an ACL.
                        // SetAccessRuleProtection(true, false) disables inheritance and drops
                        // inherited rules, so the only rule left grants FullControl to the current
                        // user's SID. Failures are only logged, so the connection attempt goes on
                        // even if the file could not be written.
                        DeleteCredentials();
                        FileSecurity security = new FileSecurity();
                        security.SetAccessRuleProtection(true, false);
                        security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
                        using (FileStream fs = System.IO.File.Create(credentialsPath, 4096, FileOptions.None, security))
                        {
                            using (StreamWriter fw = new StreamWriter(fs))
                            {
                                // The username goes on the first line and the password on the
                                // second, the layout of an openvpn auth-user-pass file.
                                fw.WriteLine(username);
                                fw.WriteLine(password);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        AppCoordinator.DebugOutput("Saving OpenVPN credentials " + err.Message);
                    }
                    
                    string proto = "";
                    string port = "";
                    if (SettingsHelper.Transport == Transports.TCP)
                    {
                        proto = "tcp";
                    }
                    else proto = "udp";
                    
                    // The port comes from the ServersList entry whose address equals
                    // server.Address. With no match the port stays empty; with several matches the
                    // last one wins. For example, with Transport TCP and openvpn_port_tcp 443 the
                    // port is "443".
                    foreach (Serverinfo s in SettingsHelper.ServersList)
                    {
                        if (s.address == server.Address)
                        {
                            if (SettingsHelper.Transport == Transports.TCP)
                            {
                                port = s.openvpn_port_tcp.ToString();
                            }
                            else port = s.openvpn_port_udp.ToString();
                        }
                    }

                    AppCoordinator.DebugOutput("Make openVPN config " + proto + "://" + server + ":" + port);
                    MakeOpenVPNConfig(proto, server.Address, port);
                    StartOpenVPNProcess();
                }
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("OpenVPN Connect: " + err.Message);
            }
        }
        
        /// <summary>
        /// Returns true once the config file is written and false on any exception, which is
        /// logged.
        /// </summary>
        public bool MakeOpenVPNConfig(string proto, string hostname, string port)
        {
            try
            {
                // The UDP template is the default and only proto "tcp" selects the TCP one. A null
                // setting falls back to the built-in template text.
                string base64 = SettingsHelper.OpenVpnConfigUDP;
                
                if (proto == "tcp")
                    base64 = SettingsHelper.OpenVpnConfigTCP;
                List<string> resultList = new List<string>();

                if (base64 == null)
                {
                    AppCoordinator.DebugOutput("Using built-in config");
                    base64 = "<BUILT_IN_OPENVPN_CONFIG_BASE64>";
                }

                byte[] data = Convert.FromBase64String(base64);
                // The decoded text is a template. The [proto], [hostname] and [port] tokens are
                // replaced, carriage returns are removed, and the text is split into lines with
                // blank lines dropped. For example, "remote [hostname] [port]" with hostname host1
                // and port 1194 becomes "remote host1 1194".
                resultList = new List<string>(System.Text.Encoding.UTF8.GetString(data)
                    .Replace("[proto]", proto)
                    .Replace("[hostname]", hostname)
                    .Replace("[port]", port)
                    .Replace("\r", "")
                    .Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries));
                // Appends an auth-user-pass line that points at the credentials file. Backslashes
                // are doubled because openvpn treats a backslash inside a quoted string as an
                // escape.
                resultList.Add("auth-user-pass \"" + credentialsPath.Replace("\\", "\\\\") + "\"");

                using (FileStream fs = new FileStream(configPath, System.IO.FileMode.OpenOrCreate))
                {
                    // OpenOrCreate does not truncate, so without SetLength(0) a shorter new config
                    // would leave the tail of an older, longer one in the file.
                    fs.SetLength(0); 
                    using (StreamWriter sw = new StreamWriter(fs))
                        foreach (string line in resultList)
                            sw.WriteLine(line);
                }
                return true;
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("Saving OpenVPN config error: " + err.ToString());
                return false;
            }
        }

        /// <summary>
        /// Matches processes by exact ProcessName. An exception from any Kill stops the rest of the
        /// ForEach and is only logged.
        /// </summary>
        private void KillAll()
        {
            try
            {
                var processNamesToKill = new List<string>() { "openvpn", "openvpn.exe", "OpenVPN", "OpenVPN Daemon (32 bit)" };
                Process.GetProcesses().Where(p => processNamesToKill.Contains(p.ProcessName)).ToList().ForEach(y => y.Kill());
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("KillAll: " + err.Message);
            }
        }

        /// <summary>
        /// Killing the process closes its stdout, which ends RunOpenVPN's read loop. The
        /// continuation in StartOpenVPNProcess then settles the state as Disconnected.
        /// </summary>
        public override void Disconnect()
        {
            KillAll();
            DeleteCredentials();
        }

        private void DeleteCredentials()
        {
            try
            {
                if (File.Exists(credentialsPath))
                    File.Delete(credentialsPath);
            }
            catch (Exception err)
            {
                AppCoordinator.DebugOutput("Deleting OpenVPN credentials " + err.Message);
            }
        }

        void StartOpenVPNProcess()
        {
            // Connecting is raised before the task starts, so RunOpenVPN's final check can spot a
            // run that never reached Connected. The continuation runs after RunOpenVPN returns or
            // throws and raises Disconnected unless the state is already Disconnected. As a
            // result, Connected or Error never outlives the run.
            StateChanged(ConnectionStates.Connecting);
           System.Threading.Tasks.Task.Factory.StartNew(() => RunOpenVPN()).ContinueWith((_) =>
           {
               if (ConnectionState != ConnectionStates.Disconnected)
               {
                   StateChanged(ConnectionStates.Disconnected);
               }
               AppCoordinator.DebugOutput("ContinueWITH REACHED");
           });
        }

        /// <summary>
        /// Blocks until openvpn's stdout closes, which is why StartOpenVPNProcess calls it on a
        /// background task.
        /// </summary>
        public void RunOpenVPN()
        {
            string archFolder = "";
            // The binary folder follows the architecture: arm64 when App.isARM64 returns true,
            // otherwise x64 or x86 from Environment.Is64BitOperatingSystem.
            if(App.isARM64()) archFolder = "\\arm64";
            else archFolder = Environment.Is64BitOperatingSystem ? "\\x64" : "\\x86";
            ProcessStartInfo info = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "/Resources/openvpn"+archFolder+"\\openvpn.exe")
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                Verb = "runas",
                WorkingDirectory = (AppDomain.CurrentDomain.BaseDirectory + "/Resources/openvpn"+archFolder),
                WindowStyle = ProcessWindowStyle.Hidden
            };
            // The credentials path is passed here as well as in the auth-user-pass line of the
            // config.
            info.Arguments = "--config \"" + configPath + "\" --auth-user-pass \"" + credentialsPath + "\"";
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;

            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo = info;
                    process.Start();
                    using (StreamReader reader = process.StandardOutput)
                    {
                        string result = "";
                        // Each line is logged and scanned. "Initialization Sequence Completed"
                        // raises Connected, and any listed error phrase sends a message and raises
                        // Error. The loop ends when ReadLine returns null at end of stream, or at
                        // the first read exception.
                        do
                        {
                            try
                            {
                                result = reader.ReadLine();
                                if (result != null)
                                {
                                    AppCoordinator.DebugOutput("FROM OVPN: " + result);
                                    if (result.Contains("Initialization Sequence Completed"))
                                        StateChanged(ConnectionStates.Connected);

                                    if (result.Contains("Exiting due to fatal error") || 
                                        result.Contains("Connection reset") || 
                                        result.Contains("Inactivity timeout") || 
                                        result.Contains("read UDP: Unknown error") || 
                                        result.Contains("All TAP-Windows adapters on this system are currently in use.") || 
                                        result.Contains("There are no TAP-Windows adapters on this system.") || 
                                        result.Contains("Restart pause,"))
                                    {
                                        // Substring(24) drops the first 24 characters of the line
                                        // before the text is reported.
                                        SendMessage("Openvpn error: " + result.Substring(24));
                                        // This guard keeps a burst of error lines from raising
                                        // Error more than once.
                                        if (ConnectionState != ConnectionStates.Error)
                                            StateChanged(ConnectionStates.Error);
                                    }
                                }
                            }
                            catch (Exception err)
                            {
                                AppCoordinator.DebugOutput("RunOpenVPN in read loop: " + err.Message);
                                break;
                            }
                        } while (result != null);
                    }
                }
            }
            catch (Exception error)
            {
                AppCoordinator.DebugOutput("RunOpenVPN: " + error.ToString());
            }
            // A run that ends while still Connecting or Disconnecting is settled as Disconnected.
            // Connected and Error are left for the continuation in StartOpenVPNProcess.
            if (ConnectionState == ConnectionStates.Connecting || ConnectionState == ConnectionStates.Disconnecting)
            {
                StateChanged(ConnectionStates.Disconnected);   
            }
        }
    }
}
