using System.Configuration;

namespace ValraTo
{
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ApiServers
        {
            get { return (string)this["ApiServers"]; }
            set { this["ApiServers"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BaseUrl
        {
            get { return (string)this["BaseUrl"]; }
            set { this["BaseUrl"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DomainRouting
        {
            get { return (string)this["DomainRouting"]; }
            set { this["DomainRouting"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CurrentServer
        {
            get { return (string)this["CurrentServer"]; }
            set { this["CurrentServer"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CurrentProtocol
        {
            get { return (string)this["CurrentProtocol"]; }
            set { this["CurrentProtocol"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CurrentTransport
        {
            get { return (string)this["CurrentTransport"]; }
            set { this["CurrentTransport"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FavoriteServers
        {
            get { return (string)this["FavoriteServers"]; }
            set { this["FavoriteServers"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentServers
        {
            get { return (string)this["RecentServers"]; }
            set { this["RecentServers"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string OpenVPNTCP
        {
            get { return (string)this["OpenVPNTCP"]; }
            set { this["OpenVPNTCP"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string OpenVPNUDP
        {
            get { return (string)this["OpenVPNUDP"]; }
            set { this["OpenVPNUDP"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Translations
        {
            get { return (string)this["Translations"]; }
            set { this["Translations"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UpdateSkip
        {
            get { return (string)this["UpdateSkip"]; }
            set { this["UpdateSkip"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Username
        {
            get { return (string)this["Username"]; }
            set { this["Username"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string VpnPassword
        {
            get { return (string)this["VpnPassword"]; }
            set { this["VpnPassword"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PasswordToken
        {
            get { return (string)this["PasswordToken"]; }
            set { this["PasswordToken"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PublicToken
        {
            get { return (string)this["PublicToken"]; }
            set { this["PublicToken"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Plan
        {
            get { return (string)this["Plan"]; }
            set { this["Plan"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string App1
        {
            get { return (string)this["App1"]; }
            set { this["App1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string App2
        {
            get { return (string)this["App2"]; }
            set { this["App2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string App3
        {
            get { return (string)this["App3"]; }
            set { this["App3"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string App4
        {
            get { return (string)this["App4"]; }
            set { this["App4"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string App5
        {
            get { return (string)this["App5"]; }
            set { this["App5"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("00")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PromptOnExit
        {
            get { return (bool)this["PromptOnExit"]; }
            set { this["PromptOnExit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PromptOnServerSelect
        {
            get { return (bool)this["PromptOnServerSelect"]; }
            set { this["PromptOnServerSelect"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PromptOnFailedAttempts
        {
            get { return (bool)this["PromptOnFailedAttempts"]; }
            set { this["PromptOnFailedAttempts"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoConnectOnServerSelect
        {
            get { return (bool)this["AutoConnectOnServerSelect"]; }
            set { this["AutoConnectOnServerSelect"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MinimizeOnExit
        {
            get { return (bool)this["MinimizeOnExit"]; }
            set { this["MinimizeOnExit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool StartWithWindows
        {
            get { return (bool)this["StartWithWindows"]; }
            set { this["StartWithWindows"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ConnectOnStart
        {
            get { return (bool)this["ConnectOnStart"]; }
            set { this["ConnectOnStart"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool KillSwitch
        {
            get { return (bool)this["KillSwitch"]; }
            set { this["KillSwitch"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool BulletShield
        {
            get { return (bool)this["BulletShield"]; }
            set { this["BulletShield"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool QuickLaunchEnabled
        {
            get { return (bool)this["QuickLaunchEnabled"]; }
            set { this["QuickLaunchEnabled"] = value; }
        }
    }
}
