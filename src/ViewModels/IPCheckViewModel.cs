using ValraTo.Extensions;
using ValraTo.Models;
using ValraTo.Networking;
using ValraTo.Resources;
using ValraTo.VPN;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace ValraTo.ViewModels
{
    class IPCheckViewModel : INotify
    {
        private bool checking;
        private bool connected;
        private LocationInformation location;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public string PublicIP => location != null ? location.ipAddress : StaticStrings.PUBLIC_IP_NOTFOUND;
        public string Country => location?.country;
        public string City => location?.city;

        public string Message
        {
            get
            {
                if (location == null)
                    return StaticStrings.IP_CHECK_FAILED;
                return connected ? StaticStrings.IP_PROTECTED_MESSAGE : StaticStrings.PUBLIC_IP_PROTECTED_NOTICE;
            }
        }

        public Visibility CheckingVisibility => checking ? Visibility.Visible : Visibility.Collapsed;
        public Visibility DoneVisibility => checking ? Visibility.Collapsed : Visibility.Visible;
        public Visibility ResultVisibility => location != null ? Visibility.Visible : Visibility.Collapsed;
        public Visibility RetryVisibility => location == null ? Visibility.Visible : Visibility.Collapsed;
        public Visibility HomeVisibility => connected ? Visibility.Collapsed : Visibility.Visible;
        public Visibility DebugMode => SettingsHelper.DebugMode ? Visibility.Visible : Visibility.Collapsed;
        public Visibility SplitTunnelingWarning => SettingsHelper.SplitTunnelingEnabled ? Visibility.Visible : Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public void GetPublicIP()
        {
            checking = true;
            // An empty name tells the bindings that every property changed.
            OnPropertyChanged(string.Empty);
            Task.Run(() =>
            {
                location = ApiManager.GetLocationInformation();
                if (location == null)
                    AppCoordinator.DebugOutput("IP check failed");
                connected = SettingsHelper.ConnectionState == ConnectionStates.Connected;
                checking = false;
                OnPropertyChanged(string.Empty);
            });
        }
    }
}
