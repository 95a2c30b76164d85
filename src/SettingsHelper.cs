using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using ValraTo.Helpers;
using ValraTo.Networking;
using ValraTo.Models;
using ValraTo.Resources;
using ValraTo.VPN;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Media.Imaging;
using Action = System.Action;

namespace ValraTo
{
    public static class SettingsHelper
    {
        public static event Action OnDebugChanged;
        public static event Action OnPromptChanged;
        public static string IpCheckUrl;

        static bool debugMode = false;
        public static bool DebugMode
        {
            get { return debugMode; }
            set
            {
                debugMode = value;
                if(OnDebugChanged!=null)
                    OnDebugChanged();
            }
        }

        private static int launchCount;

     
        public static bool PromptOnFailedAttempts
        {
            get
            {
                return Settings.Default.PromptOnFailedAttempts;
            }
            set
            {
                Settings.Default.PromptOnFailedAttempts = value;
                Settings.Default.Save();

                if (OnPromptChanged != null)
                    OnPromptChanged();
            }
        }

        public static string UpdateSkip
        {
            get
            {
                return Settings.Default.UpdateSkip;
            }
            set
            {
                Settings.Default.UpdateSkip = value;
                Settings.Default.Save();
            }
        }

        public static string authUsername;
        public static string authPassword;
 

        public static string CurrentLanguage { 
            get {
                return Settings.Default.Language;
            }
            set {
                Settings.Default.Language = value;
                Settings.Default.Save();
            }
        }

        public static string Translations
        {
            get
            {
                return Settings.Default.Translations;
            }
            set
            {
                Settings.Default.Translations = value;
                Settings.Default.Save();
            }
        }

        public static FlowDirection Pagedirection
        {
            get
            {
                try
                {
                    ObservableCollection<Language> Locales = GetLanguages();

                    string selectedlang = CurrentLanguage;
                    if (selectedlang == "00")
                    {
                        CultureInfo info = CultureInfo.CurrentUICulture;
                        foreach (Models.Language l in Locales)
                        {
                            if (info.Name.StartsWith(l.Code))
                            {
                                if (l.Direction.ToLower() == "rtl")
                                {
                                    return FlowDirection.RightToLeft;
                                }
                                return FlowDirection.LeftToRight;
                            }
                        }
                    }
                    else
                    {
                        foreach (Models.Language l in Locales)
                        {
                            if (l.Code == selectedlang)
                            {
                                if (l.Direction.ToLower() == "rtl")
                                {
                                    return FlowDirection.RightToLeft;
                                }
                                return FlowDirection.LeftToRight;
                            }
                        }
                    }
                }
                catch { }
                return FlowDirection.LeftToRight;
            }
        }
       
        public static void SetLanguage(string selectedlang)
        {
            CurrentLanguage = selectedlang;

            string selectedcode = "en";

            ObservableCollection<Language> Locales = GetLanguages();

            if (selectedlang == "00")
            {
                CultureInfo info = CultureInfo.CurrentUICulture;
                foreach (Language l in Locales)
                {
                    if (info.Name.StartsWith(l.Code))
                    {
                        selectedcode = l.Code;
                        break;
                    }
                }
            }
            else
            {
                foreach (Language l in Locales)
                {
                    if (l.Code == selectedlang)
                    {
                        selectedcode = l.Code;
                        break;
                    }
                }
            }

            List<KeyValuePair<string, string>> strings = new List<KeyValuePair<string, string>>();

            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(Translations);
                if (jobj != null)
                {
                    foreach (JObject locale in jobj.Value<JArray>("locales"))
                    {
                        if (selectedcode == locale.Value<string>("locale"))
                        {

                            foreach (KeyValuePair<string, JToken> item in locale.Value<JObject>("strings"))
                            {
                                strings.Add(new KeyValuePair<string, string>(item.Key, item.Value.Value<string>()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("SetLanguage Exception " + ex.Message);
            }

            StaticStrings.LoadLanguage(strings);
        }

        public static ObservableCollection<Language> GetLanguages()
        {
            ObservableCollection<Language> languages = new ObservableCollection<Language>();

            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(Translations);
                if (jobj != null)
                {
                    foreach (JObject locale in jobj.Value<JArray>("locales"))
                    {
                        try
                        {
                            Language l = new Language(locale.Value<string>("locale"), locale.Value<string>("language"), locale.Value<string>("direction"));
                            languages.Add(l);
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return languages;
        }

        public static bool SetTranslations(string translations)
        {
            try
            {
                JObject jobj = (JObject)JsonConvert.DeserializeObject(translations);
                foreach (JObject locale in jobj.Value<JArray>("locales"))
                {
                    string localestr = locale.Value<string>("locale");
                    string language = locale.Value<string>("language");
                    string direction = locale.Value<string>("direction");

                    foreach (KeyValuePair<string, JToken> item in locale.Value<JObject>("strings"))
                    {
                        string key = item.Key;
                        string val = item.Value.Value<string>();
                    }
                }

                Translations = translations;
                SetLanguage(CurrentLanguage);
                return true;
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("SetTranslations Exception " + ex.Message);
            }
            return false;
        }


        public static bool PromptOnServerSelect
        {
            get
            {
                return Settings.Default.PromptOnServerSelect;
            }
            set
            {
                Settings.Default.PromptOnServerSelect = value;
                Settings.Default.Save();

                if (OnPromptChanged != null)
                    OnPromptChanged();
            }
        }

        public static bool AutoConnectOnServerSelect
        {
            get
            {
                return Settings.Default.AutoConnectOnServerSelect;
            }
            set
            {
                Settings.Default.AutoConnectOnServerSelect = value;
                Settings.Default.Save();
            }
        }

        #region Quick Launch
        public static string App1
        {
            get { return Settings.Default.App1; }
            set
            {
                Settings.Default.App1 = value;
                Settings.Default.Save();
            }
        }

        public static string App2
        {
            get { return Settings.Default.App2; }
            set
            {
                Settings.Default.App2 = value;
                Settings.Default.Save();
            }
        }

        public static string App3
        {
            get { return Settings.Default.App3; }
            set
            {
                Settings.Default.App3 = value;
                Settings.Default.Save();
            }
        }

        public static string App4
        {
            get { return Settings.Default.App4; }
            set
            {
                Settings.Default.App4 = value;
                Settings.Default.Save();
            }
        }

        public static string App5
        {
            get { return Settings.Default.App5; }
            set
            {
                Settings.Default.App5 = value;
                Settings.Default.Save();
            }
        }
        #endregion

        #region "Exit" Settings
        public static bool PromptOnExit
        {
            get
            {
                return Settings.Default.PromptOnExit;
            }
            set
            {
                Settings.Default.PromptOnExit = value;
                Settings.Default.Save();

                if (OnPromptChanged != null)
                    OnPromptChanged();
            }
        }

        public static bool MinimizeOnExit
        {
            get
            {
                return Settings.Default.MinimizeOnExit;
            }
            set
            {
                Settings.Default.MinimizeOnExit = value;
                Settings.Default.Save();
            }
        }
        #endregion

        public static event Action OnQuickLaunchEnabledChanged;
        public static bool QuickLaunchEnabled
        {
            get { return Settings.Default.QuickLaunchEnabled; }
            set
            {
                Settings.Default.QuickLaunchEnabled = value;
                Settings.Default.Save();

                if (OnQuickLaunchEnabledChanged != null)
                    OnQuickLaunchEnabledChanged();
            }
        }

        public static event Action OnSplitTunnelingChanged;
        static bool splitTunnelingEnabled = false;
        public static bool SplitTunnelingEnabled
        {
            get { return splitTunnelingEnabled; }
            set
            {
                splitTunnelingEnabled = value;
                SaveSplitTunnelingMode();
                if (OnSplitTunnelingChanged != null)
                    OnSplitTunnelingChanged();
            }
        }

        static bool splitFilteringType = false;
        public static bool SplitFilteringType
        {
            get { return splitFilteringType; }
            set
            {
                splitFilteringType = value;
                SaveSplitTunnelingMode();
            }
        }

        public static List<Serverinfo> ServersList = new List<Serverinfo>();

        public static ObservableCollection<TunnelApplication> Applications = new ObservableCollection<TunnelApplication>();


        public static bool HasCurrentProtocol(Serverinfo server)
        {
            return true;
        }

        public static Server CurrentServer
        {
            get
            {
                Server s = null;
                try
                {
                    if (Settings.Default.CurrentServer != "")
                    {
                        s = JsonConvert.DeserializeObject<Server>(Settings.Default.CurrentServer);
                    }
                }
                catch (Exception ex)
                {
                    AppCoordinator.DebugOutput("Deserializing Server form config: " + ex.Message);
                }

                if (s != null)
                {
                    foreach (Serverinfo info in ServersList)
                    {
                        if (info.id == s.ID && info.available == 1 && info.serverstatus == 1 && HasCurrentProtocol(info))
                        {
                            addAllowedAddress(IPAddress.Parse(s.Address.Trim()));
                            SaveAllowedIPList();
                            return s;
                        }
                    }
                }

                if (ServersList.Count > 0)
                {
                    Server firstServer = null;
                    Server recommendedServer = null;
                    long pingtime = -1;
                    foreach (Serverinfo info in ServersList)
                    {
                        if (info.available == 1 && info.serverstatus == 1 && firstServer == null && HasCurrentProtocol(info))
                        {
                            firstServer = new Server(info.id, info.city, info.address, info.country, isFavorite(info.id),
                                    info.recommended == 1, info.name, info.serverstatus, info.protocol, info.serverload, info.serverloadauto,
                                    info.loadrange, info.openvpn_port_tcp, info.openvpn_port_udp, info.tags, info.wg_dns, info.wg_port, info.wg_public_key, info.available, info.app_default, info.recommended_order);

                        }

                        if (info.available == 1 && info.serverstatus == 1 && info.recommended == 1 && HasCurrentProtocol(info))
                        {
                            recommendedServer = new Server(info.id, info.city, info.address, info.country, isFavorite(info.id),
                                    info.recommended == 1, info.name, info.serverstatus, info.protocol, info.serverload, info.serverloadauto,
                                    info.loadrange, info.openvpn_port_tcp, info.openvpn_port_udp, info.tags, info.wg_dns, info.wg_port, info.wg_public_key, info.available, info.app_default, info.recommended_order);
                        }

                        if (info.available == 1 && info.serverstatus == 1 && info.recommended == 1 && info.app_default == 1 && HasCurrentProtocol(info) && info.pingtime != -1)
                        {
                            if (info.pingtime < pingtime || pingtime == -1)
                            {
                                pingtime = info.pingtime;
                                recommendedServer = new Server(info.id, info.city, info.address, info.country, isFavorite(info.id),
                                    info.recommended == 1, info.name, info.serverstatus, info.protocol, info.serverload, info.serverloadauto,
                                    info.loadrange, info.openvpn_port_tcp, info.openvpn_port_udp, info.tags, info.wg_dns, info.wg_port, info.wg_public_key, info.available, info.app_default, info.recommended_order);
                            }
                        }

                    
                    }

                    if (recommendedServer == null)
                    {
                        Settings.Default.CurrentServer = JsonConvert.SerializeObject(firstServer);
                        Settings.Default.Save();
                        try
                        {
                            addAllowedAddress(IPAddress.Parse(firstServer.Address.Trim()));
                            SaveAllowedIPList();
                        }
                        catch { }

                        return firstServer;
                    }
                    else
                    {
                        Settings.Default.CurrentServer = JsonConvert.SerializeObject(recommendedServer);
                        Settings.Default.Save();
                        try
                        {
                            addAllowedAddress(IPAddress.Parse(recommendedServer.Address.Trim()));
                            SaveAllowedIPList();
                        }
                        catch { }
                        return recommendedServer;
                    }

                }
                return null;
            }
            set
            {
                Settings.Default.CurrentServer = JsonConvert.SerializeObject(value);
                Settings.Default.Save();
                try
                {
                    addAllowedAddress(IPAddress.Parse(value.Address.Trim()));
                    SaveAllowedIPList();
                }
                catch { }

            }

        }

        public static long[] RecentServers;


        public static void AddRecentServer(long serverid)
        {
            for (int i = 0; i < RecentServers.Length; i++)
            {
                if (RecentServers[i] == serverid)
                {
                    for (int n = i; n < RecentServers.Length - 1; n++)
                        RecentServers[n] = RecentServers[n + 1];
                    break;
                }
            }

            for (int i = RecentServers.Length - 1; i > 0; i--)
            {
                RecentServers[i] = RecentServers[i - 1];
                if (i == 1) RecentServers[0] = serverid;
            }

            Settings.Default.RecentServers=JsonConvert.SerializeObject(RecentServers);
            Settings.Default.Save();
        }

        private static List<long> favorites;
        public static void SaveFavorites(ObservableCollection<Country> Servers)
        {
            favorites = new List<long>();
            foreach (Country country in Servers)
            {
                foreach (Server server in country.Servers)
                {
                    if (server.IsFavourite)
                    {
                        favorites.Add(server.ID);
                    }
                }
            }

            Settings.Default.FavoriteServers = JsonConvert.SerializeObject(favorites);
            Settings.Default.Save();

            LoadFavorites();
        }

        public static List<long> LoadFavorites()
        {
            try
            {
                favorites = JsonConvert.DeserializeObject<List<long>>(Settings.Default.FavoriteServers);
                return favorites;
            }
            catch { }
            return (favorites = new List<long>());
        }

        public static bool isFavorite(long serverid)
        {
            if (favorites != null)
            {
                foreach (long id in favorites)
                {
                    if (serverid == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static Protocols Protocol
        {
            get
            {
                Protocols savedprotocol = Protocols.WireGuard;
                if (Settings.Default.CurrentProtocol != "")
                {
                    try
                    {
                        savedprotocol = JsonConvert.DeserializeObject<Protocols>(Settings.Default.CurrentProtocol);

                        if(savedprotocol == Protocols.PPTP || savedprotocol == Protocols.IKEv2)
                        {
                            savedprotocol = Protocols.WireGuard;
                           
                        }
                        if(EnableOpenVPN==false && savedprotocol == Protocols.OpenVPN)
                        {
                            savedprotocol = Protocols.WireGuard;
                        }
                    }
                    catch (Exception ex)
                    {
                        AppCoordinator.DebugOutput("Deserializing Protocol form config: " + ex.Message);

                    }
                }
                return savedprotocol;
            }
            set
            {
                Settings.Default.CurrentProtocol = JsonConvert.SerializeObject(value);
                Settings.Default.Save();
            }
        }

        public static Transports Transport
        {
            get
            {
                Transports savedtransport = Transports.TCP;
                if (Settings.Default.CurrentTransport != "")
                {
                    try
                    {
                        savedtransport = JsonConvert.DeserializeObject<Transports>(Settings.Default.CurrentTransport);

                    }
                    catch (Exception ex)
                    {
                        AppCoordinator.DebugOutput("Deserializing Transport form config: " + ex.Message);

                    }
                }
                return savedtransport;
            }
            set
            {
                Settings.Default.CurrentTransport = JsonConvert.SerializeObject(value);
                Settings.Default.Save();
            }

        }

        public static bool StartWithWindows
        {

            get
            {
                return Settings.Default.StartWithWindows;
            }
            set
            {
                Settings.Default.StartWithWindows = value;
                SetStartWithWindows(value);
                Settings.Default.Save();
            }
        }

        public static bool ConnectOnStart
        {

            get
            {
                return Settings.Default.ConnectOnStart;
            }
            set
            {
                Settings.Default.ConnectOnStart = value;
                Settings.Default.Save();
            }
        }

        public static bool KillSwitch
        {

            get
            {
                return Settings.Default.KillSwitch;
            }
            set
            {
                Settings.Default.KillSwitch = value;
                Settings.Default.Save();
            }
        }

        public static bool BulletShield
        {

            get
            {
                return Settings.Default.BulletShield;
            }
            set
            {
                Settings.Default.BulletShield = value;
                Settings.Default.Save();

                if (value && ConnectionState == ConnectionStates.Disconnected)
                    WFPWrapper.BlockInternet();
            }
        }

        public static List<String> ApiServers
        {
            get
            {
                if (Settings.Default.ApiServers != "")
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<List<String>>(Settings.Default.ApiServers);
                    }
                    catch { }
                }
                return new List<string> { "www.valrato.com" };
            }
            set
            {
                Settings.Default.ApiServers = JsonConvert.SerializeObject(value);
                Settings.Default.Save();
            }
        }

        public static List<String> DomainRouting
        {
            get
            {
                if (Settings.Default.DomainRouting != "")
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<List<String>>(Settings.Default.DomainRouting);
                    }
                    catch { }
                }
                return new List<string> { "domain-routing.example" };
            }
            set
            {
                Settings.Default.DomainRouting = JsonConvert.SerializeObject(value);
                Settings.Default.Save();
            }
        }

        public static String OpenVpnConfigTCP
        {
            get
            {
                return Settings.Default.OpenVPNTCP;
            }
            set
            {
                Settings.Default.OpenVPNTCP = value;
                Settings.Default.Save();
            }
        }

        public static String OpenVpnConfigUDP
        {
            get
            {
                return Settings.Default.OpenVPNUDP;
            }
            set
            {
                Settings.Default.OpenVPNUDP = value;
                Settings.Default.Save();
            }
        }

        public static long timetoconnect = 0;
        public static String BaseUrl
        {
            get
            {
                if (Settings.Default.BaseUrl != "")
                    return "https://" + Settings.Default.BaseUrl + "/";
                return "https://www.valrato.com/";
            }
            set
            {
                Settings.Default.BaseUrl = value;
                Settings.Default.Save();
                IpCheckUrl = value + "/what-is-my-ip/";
                
            }
        }

        public static Boolean haveBaseUrl
        {
            get
            {
                if (Settings.Default.BaseUrl != "")
                    return true;
                return false;
            }
            set
            {
            }
        }

        public static String rawBaseUrl
        {
            get
            {
                return Settings.Default.BaseUrl;
            }
            set
            {
            }
        }
        
        public static String Username
        {
            get
            {
                return Settings.Default.Username;
            }
            set
            {
                Settings.Default.Username = value;

                if (OnUsernameChange != null)
                    OnUsernameChange(value);
            }
        }

        public static event Action<string> OnUsernameChange;

        public static String Password
        {
            get
            {
                return Rot13.Decode(Settings.Default.Password);
            }
            set
            {
                Settings.Default.Password = Rot13.Encode(value);
            }
        }

        public static String VpnPassword
        {
            get
            {
                return Rot13.Decode(Settings.Default.VpnPassword);
            }
            set
            {
                Settings.Default.VpnPassword = Rot13.Encode(value);
            }
        }

        public static string ServicePackageId;

        static String username;
        static String plan;
        static String email;

        
        public static String Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
            }
        }

        public static String Plan
        {
            get
            {
                return Settings.Default.Plan;
            }
            set
            {
                plan = value;

                if (OnPlanChange != null)
                    OnPlanChange(value);
            }
        }

        public static event Action<String> OnPlanChange;

        public static bool EnableOpenVPN = true;
        public static string Fullname;

        public static String PasswordToken
        {
            get
            {
                return Rot13.Decode(Settings.Default.PasswordToken);
            }
            set
            {
                Settings.Default.PasswordToken = Rot13.Encode(value);
            }
        }

        public static String PublicToken
        {
            get
            {
                return Rot13.Decode(Settings.Default.PublicToken);
            }
            set
            {
                Settings.Default.PublicToken = Rot13.Encode(value);
            }
        }

        public static ConnectionStates ConnectionState;


        static List<IPAddress> ServersAddresses = new  List<IPAddress>();
        public static void addAllowedAddress(IPAddress addr)
        {
            if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                bool newaddr = true;
                foreach (IPAddress eaddr in ServersAddresses)
                {
                    if (eaddr.Address == addr.Address)
                    {
                        newaddr = false;
                        break;
                    }
                }
                if (newaddr)
                {
                    ServersAddresses.Add(addr);

                    AppCoordinator.DebugOutput("Added allow IP for " + addr.ToString());
                }
            }
        }

        public static void SaveAllowedIPList()
        {
            RegistryKey hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                        .OpenSubKey("CurrentControlSet", false)
                        .OpenSubKey("Services", false)
                        .OpenSubKey("GaltaviaWFPCallouts", true);

            if (hWFPCallouts == null)
                hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                            .OpenSubKey("CurrentControlSet", false)
                            .OpenSubKey("Services", true).CreateSubKey("GaltaviaWFPCallouts");

            RegistryKey wfpparameters = hWFPCallouts.OpenSubKey("Parameters", true);
            if (wfpparameters == null)
                wfpparameters = hWFPCallouts.CreateSubKey("Parameters");


            RegistryKey hAllowedAddr = wfpparameters.OpenSubKey("AllowedAddresses", true);
            if (hAllowedAddr == null)
                hAllowedAddr = wfpparameters.CreateSubKey("AllowedAddresses");

            foreach (string valuename in hAllowedAddr.GetValueNames())
                hAllowedAddr.DeleteValue(valuename);

            int i = 0;
            foreach (IPAddress addr in ServersAddresses)
            {
                if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    try
                    {
                        hAllowedAddr.SetValue("" + (i++), (int)addr.Address, RegistryValueKind.DWord);
                    }
                    catch (Exception ex)
                    {
                        AppCoordinator.DebugOutput("SaveAllowedIPList: " + ex.Message);
                    }
                }
            }

            WFPWrapper.ReloadBlockConfig();


        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FWP_BYTE_BLOB
        {
            public int size;
            public IntPtr data;
        }

        [DllImport("FWPUCLNT.DLL")]
        static extern uint FwpmGetAppIdFromFileName0([In][MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string applicationPath, out IntPtr appBlob);


        public static String getAppId(string path)
        {
            IntPtr appblob = IntPtr.Zero;
            FwpmGetAppIdFromFileName0(path, out appblob);
            if (appblob != IntPtr.Zero)
            {
                FWP_BYTE_BLOB blob = (FWP_BYTE_BLOB)Marshal.PtrToStructure(appblob, typeof(FWP_BYTE_BLOB));

                return Marshal.PtrToStringAuto(blob.data);
            }
            return "";
        }

        public static void SaveNetworkStatus(string vpnip4, string regip4, string vpnip6, string regip6)
        {
            RegistryKey hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                        .OpenSubKey("CurrentControlSet", false)
                        .OpenSubKey("Services", false)
                        .OpenSubKey("GaltaviaWFPCallouts", true);

            if (hWFPCallouts == null)
                hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                            .OpenSubKey("CurrentControlSet", false)
                            .OpenSubKey("Services", true).CreateSubKey("GaltaviaWFPCallouts");

            RegistryKey wfpparameters = hWFPCallouts.OpenSubKey("Parameters", true);
            if (wfpparameters == null)
                wfpparameters = hWFPCallouts.CreateSubKey("Parameters");

            wfpparameters.SetValue("ipvpn4", vpnip4, RegistryValueKind.String);
            wfpparameters.SetValue("ipreg4", regip4, RegistryValueKind.String);
            wfpparameters.SetValue("ipvpn6", vpnip6, RegistryValueKind.String);
            wfpparameters.SetValue("ipreg6", regip6, RegistryValueKind.String);
        }

        public static void SaveSplitTunnelingSettings(ObservableCollection<TunnelApplication> Applications)
        {
            RegistryKey hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                       .OpenSubKey("CurrentControlSet", false)
                       .OpenSubKey("Services", false)
                       .OpenSubKey("GaltaviaWFPCallouts", true);

            if (hWFPCallouts == null)
                hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                            .OpenSubKey("CurrentControlSet", false)
                            .OpenSubKey("Services", true).CreateSubKey("GaltaviaWFPCallouts");

            RegistryKey wfpparameters = hWFPCallouts.OpenSubKey("Parameters", true);
            if (wfpparameters == null)
                wfpparameters = hWFPCallouts.CreateSubKey("Parameters");

            RegistryKey hWFPApps = wfpparameters.OpenSubKey("Applications", true);
            if (hWFPApps == null)
                hWFPApps = wfpparameters.CreateSubKey("Applications");

            RegistryKey hHKCU = Registry.CurrentUser.OpenSubKey("SOFTWARE", true).OpenSubKey("ValraTo", true);

            if (hHKCU == null)
                hHKCU = Registry.CurrentUser.OpenSubKey("SOFTWARE", true).CreateSubKey("ValraTo");

            RegistryKey hAppPaths = hHKCU.OpenSubKey("Applications", true);

            if (hAppPaths == null)
                hAppPaths = hHKCU.CreateSubKey("Applications");

            foreach (string valuename in hAppPaths.GetValueNames())
                hAppPaths.DeleteValue(valuename);

            foreach (string valuename in hWFPApps.GetValueNames())
                hWFPApps.DeleteValue(valuename);


            int i = 0,j = 0;

            List<KeyValuePair<int, bool>> enabledApps = new List<KeyValuePair<int, bool>>();
            foreach (TunnelApplication app in Applications)
            {
                
                hAppPaths.SetValue("" + (i), app.Path, RegistryValueKind.String);
                enabledApps.Add(new KeyValuePair<int, bool>(i++, app.Active));
                string appid =getAppId(app.Path);
                if (appid != "" &&  app.Active)
                    hWFPApps.SetValue("" + (j++), appid, RegistryValueKind.String);
            }
            hHKCU.SetValue("SplitTunneling", SplitTunnelingEnabled ? 1 : 0, RegistryValueKind.DWord);
            hHKCU.SetValue("FilteringType", SplitFilteringType ? 1 : 0, RegistryValueKind.DWord);
            hHKCU.SetValue("ActiveApplications", JsonConvert.SerializeObject(enabledApps), RegistryValueKind.String);


            wfpparameters.SetValue("Enabled", SplitTunnelingEnabled ? 1 : 0, RegistryValueKind.DWord);
            wfpparameters.SetValue("Inverted", SplitFilteringType ? 1 : 0, RegistryValueKind.DWord);
        }

        public static void SaveSplitTunnelingMode()
        {
            RegistryKey hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                       .OpenSubKey("CurrentControlSet", false)
                       .OpenSubKey("Services", false)
                       .OpenSubKey("GaltaviaWFPCallouts", true);

            if (hWFPCallouts == null)
                hWFPCallouts = Registry.LocalMachine.OpenSubKey("SYSTEM", false)
                            .OpenSubKey("CurrentControlSet", false)
                            .OpenSubKey("Services", true).CreateSubKey("GaltaviaWFPCallouts");

            RegistryKey wfpparameters = hWFPCallouts.OpenSubKey("Parameters", true);
            if (wfpparameters == null)
                wfpparameters = hWFPCallouts.CreateSubKey("Parameters");

            RegistryKey hHKCU = Registry.CurrentUser.OpenSubKey("SOFTWARE", true).OpenSubKey("ValraTo", true);

            if (hHKCU == null)
                hHKCU = Registry.CurrentUser.OpenSubKey("SOFTWARE", true).CreateSubKey("ValraTo");

            hHKCU.SetValue("SplitTunneling", SplitTunnelingEnabled ? 1 : 0, RegistryValueKind.DWord);
            hHKCU.SetValue("FilteringType", SplitFilteringType ? 1 : 0, RegistryValueKind.DWord);
            wfpparameters.SetValue("Enabled", SplitTunnelingEnabled ? 1 : 0, RegistryValueKind.DWord);
            wfpparameters.SetValue("Inverted", SplitFilteringType ? 1 : 0, RegistryValueKind.DWord);
        }

        public static bool SaveSplitTunnelingIPs(List<NetworkAdapter> adapterList)
        {
            string reg4 = "0.0.0.0", vpn4 = "0.0.0.0", reg6 = "::", vpn6 = "::";

            foreach (NetworkAdapter adapter in adapterList)
            {
                if (adapter.Type == AdapterType.OpenVPN || adapter.Type == AdapterType.WindowsVPN || adapter.Type == AdapterType.WireGuard)
                {
                    if (adapter.v4Address != null)
                        vpn4 = adapter.v4Address.ToString();
                    if (adapter.v6Address != null)
                        vpn6 = adapter.v6Address.ToString();
                }
                if (adapter.Type == AdapterType.LocalNetwork)
                {
                    if (adapter.v4Address != null)
                        reg4 = adapter.v4Address.ToString();
                    if (adapter.v6Address != null)
                        reg6 = adapter.v6Address.ToString();
                }
            }

            if (vpn4 == "0.0.0.0" || reg4 == "0.0.0.0")
            {
                vpn4 = "0.0.0.0";
                reg4 = "0.0.0.0";
            }

            if (vpn6 == "::" || reg6 == "::")
            {
                vpn6 = "::";
                reg6 = "::";
            }

            AppCoordinator.DebugOutput("reg4: " + reg4 + " reg6:" + reg6 + " vpn4:" + vpn4 + " vpn6:" + vpn6);

            SaveNetworkStatus(vpn4, reg4, vpn6, reg6);
            if (vpn4 != "0.0.0.0" || vpn6 != "::")
                return true;
            return false;
        }


        public static void LoadSplitTunnelingSettings()
        {
            if (Applications == null)
                Applications = new ObservableCollection<TunnelApplication>();
            else
                Applications.Clear();

            RegistryKey hHKCU = Registry.CurrentUser.OpenSubKey("SOFTWARE").OpenSubKey("ValraTo", true);

            if (hHKCU != null)
            {
                RegistryKey hAppPaths = hHKCU.OpenSubKey("Applications");
                if (hAppPaths == null)
                    hAppPaths = hHKCU.CreateSubKey("Applications");

                object enabled = hHKCU.GetValue("SplitTunneling");
                if (enabled == null || (int)enabled == 0)
                    splitTunnelingEnabled = false;
                else
                    splitTunnelingEnabled = true;

                object inverted = hHKCU.GetValue("FilteringType");
                if (inverted == null || (int)inverted == 0)
                    splitFilteringType = false;
                else
                    splitFilteringType = true;

                string enabledList = (string)hHKCU.GetValue("ActiveApplications");
                List<KeyValuePair<int, bool>> enabledApps = null;

                if (enabledList != null)
                {
                    try
                    {
                        enabledApps = JsonConvert.DeserializeObject<List<KeyValuePair<int, bool>>>(enabledList);
                    }
                    catch
                    {
                        enabledApps = new List<KeyValuePair<int, bool>>();
                    }
                }

                foreach (string valuename in hAppPaths.GetValueNames())
                {

                    bool active = false;

                    if(enabledApps!=null)
                        foreach (KeyValuePair<int,bool> enabledApp in enabledApps)
                        {
                            if ((enabledApp.Key + "") == valuename)
                            {
                                active = enabledApp.Value;
                            }
                        }

                    string path = (string)hAppPaths.GetValue(valuename);

                    if (File.Exists(path))
                    {
                        try
                        {
                            
                            string appname = FileVersionInfo.GetVersionInfo(path).FileDescription;
                            if (appname == null) appname = Path.GetFileName(path);
                            else if (appname.Length > 32)
                                appname = Path.GetFileName(path);
                            Applications.Add(new TunnelApplication(appname, path, BitmapToImageSource(IconFromFilePath(path).ToBitmap()), active));
                        }
                        catch { }
                    }
                }
            }
            else
                SplitTunnelingEnabled = false;
        }
        public static Icon IconFromFilePath(string filePath)
        {
            Icon result = null;
            try
            {
                result = System.Drawing.Icon.ExtractAssociatedIcon(filePath);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }
        

        public static void SetStartWithWindows(bool start)
        {
            try
            {
                if (start)
                {
                    try
                    {
                        using (TaskService ts = new TaskService())
                        {
                            try
                            {
                                if (ts.GetTask(@"\ValraTo") == null)
                                {
                                    TaskDefinition td = ts.NewTask();
                                    td.Actions.Add(new ExecAction(Process.GetCurrentProcess().MainModule.FileName, null, AppDomain.CurrentDomain.BaseDirectory));
                                    LogonTrigger lt = new LogonTrigger();
                                    lt.UserId = WindowsIdentity.GetCurrent().Name;
                                    td.Triggers.Add(lt);
                                    Microsoft.Win32.TaskScheduler.EventTrigger evt = new Microsoft.Win32.TaskScheduler.EventTrigger();
                                    evt.SetBasic("Microsoft-Windows-NetworkProfile/Operational", "NetworkProfile", 10000);
                                    td.Triggers.Add(evt);

                                    td.Settings.RunOnlyIfNetworkAvailable = true;
                                    td.Settings.AllowDemandStart = true;
                                    td.Settings.DisallowStartIfOnBatteries = false;
                                    td.Settings.IdleSettings.StopOnIdleEnd = false;
                                    td.Settings.StopIfGoingOnBatteries = false;
                                    td.Settings.Enabled = true;

                                    td.Principal.RunLevel = TaskRunLevel.Highest;
                                    td.Settings.StartWhenAvailable = true;
                                    td.Settings.ExecutionTimeLimit = TimeSpan.Zero;

                                    ts.RootFolder.RegisterTaskDefinition("ValraTo", td);
                                }
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                else
                {
                    using (TaskService ts = new TaskService())
                    {
                        try
                        {
                            ts.RootFolder.DeleteTask("ValraTo", true);
                        }
                        catch { }
                    }
                }

            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("setStartWithWindows:  " + ex.Message);
            }
        }

        public static String rot13Decode(String encoded)
        {
            return Rot13.Decode(encoded);
        }

        public static String rot13Encode(String message)
        {
            return Rot13.Encode(message);
        }

        static SettingsHelper()
        {
            if (Settings.Default.RecentServers != "")
            {
                try
                {
                    RecentServers = JsonConvert.DeserializeObject<long[]>(Settings.Default.RecentServers);
                }
                catch (Exception ex)
                {
                    AppCoordinator.DebugOutput("SettingsHelper Contructor: " + ex.Message);
                }
            }
            else
                RecentServers = new long[] { -1, -1, -1, -1, -1 };

            LoadFavorites();

            OnUsernameChange += (string newUsername) =>
            {
                Settings.Default.Username = newUsername;
                Settings.Default.Save();
            };

            OnPlanChange += (string newPlan) =>
            {
                Settings.Default.Plan = newPlan;
            };
        }

    }
}
