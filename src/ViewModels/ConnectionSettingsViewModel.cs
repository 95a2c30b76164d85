using ValraTo.Extensions;
using ValraTo.Networking;
using ValraTo.Resources;
using ValraTo.VPN;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class ConnectionSettingsViewModel : INotify
    {
        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public bool KillSwitch
        {
            get { return SettingsHelper.KillSwitch; }
            set
            {
                SettingsHelper.KillSwitch = value;
                // The bullet shield works only with the kill switch (AppCoordinator checks both).
                if (!value && BulletShield) BulletShield = false;
                this.OnPropertyChanged("KillSwitch");
            }
        }

        public bool BulletShield
        {
            get { return SettingsHelper.BulletShield; }
            set
            {
                // SettingsHelper blocks the Internet when it is turned on while disconnected; turning it off lifts that block.
                bool unblock = !value && SettingsHelper.BulletShield && SettingsHelper.ConnectionState == ConnectionStates.Disconnected;
                SettingsHelper.BulletShield = value;
                if (unblock) WFPWrapper.UnblockInternet();
                this.OnPropertyChanged("BulletShield");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
