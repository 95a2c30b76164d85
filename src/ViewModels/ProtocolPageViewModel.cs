using ValraTo.Extensions;
using ValraTo.Resources;
using ValraTo.VPN;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ValraTo.ViewModels
{
    class ProtocolPageViewModel : INotify
    {
        public event Action<Protocols> OnProtocolChange;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        // The radio converters hand back null for the radio being unchecked: nullable so that null is ignored.
        public Protocols? Protocol
        {
            get { return SettingsHelper.Protocol; }
            set
            {
                if (value == null) return;
                SettingsHelper.Protocol = value.Value;
                if (OnProtocolChange != null)
                    OnProtocolChange(value.Value);
                this.OnPropertyChanged("Protocol");
            }
        }

        public Transports? Transport
        {
            get { return SettingsHelper.Transport; }
            set
            {
                if (value == null) return;
                SettingsHelper.Transport = value.Value;
                this.OnPropertyChanged("Transport");
            }
        }

        public Visibility OpenVPNVisibility => SettingsHelper.EnableOpenVPN ? Visibility.Visible : Visibility.Collapsed;

        public Visibility TapMissingVisibility => SettingsHelper.EnableOpenVPN ? Visibility.Collapsed : Visibility.Visible;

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
