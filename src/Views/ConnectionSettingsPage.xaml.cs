using ValraTo.Networking;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class ConnectionSettingsPage : Page
    {
        public ConnectionSettingsPage()
        {
            InitializeComponent();
            this.FlowDirection = SettingsHelper.Pagedirection;
        }

        /* Events */

        public event Action OnSplitTunnelingClicked;
        public event Action OnVPNProtocolsClicked;
        public event Action OnBackClicked;

        // Split tunnelling is offered only when its driver's service is installed.
        public void CheckForDriver()
        {
            bool installed = WFPWrapper.driverServiceExist();
            splitTunnelingButton.IsEnabled = installed;
            driverNotInstalledText.Visibility = installed ? Visibility.Collapsed : Visibility.Visible;
        }

        /* NavigationBar */

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        /* NavigationButtons */

        private void ProtocolsButton_Click(object sender, RoutedEventArgs e) => OnVPNProtocolsClicked();

        private void SplitTunnelingButton_Click(object sender, RoutedEventArgs e) => OnSplitTunnelingClicked();
    }
}
