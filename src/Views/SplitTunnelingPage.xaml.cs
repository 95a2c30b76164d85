using ValraTo.VPN;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class SplitTunnelingPage : Page
    {
        public SplitTunnelingPage(ConnectionStates state)
        {
            InitializeComponent();
            this.FlowDirection = SettingsHelper.Pagedirection;
            if (state == ConnectionStates.Connected || state == ConnectionStates.Connecting)
                DisableSplitTunnelingButton();
        }

        /* Events */

        public event Action OnBackClicked;
        public event Action<Page> OnAddApplicationClicked;
        public event Action<IList> OnRemoveApplicationClicked;
        public event Action OnSaveClicked;

        // Split tunnelling cannot be turned on or off while connected.
        public void DisableSplitTunnelingButton()
        {
            splitTunnelingSwitch.IsEnabled = false;
            cannotChangeText.Visibility = Visibility.Visible;
        }

        public void EnableSplitTunnelingButton()
        {
            splitTunnelingSwitch.IsEnabled = true;
            cannotChangeText.Visibility = Visibility.Collapsed;
        }

        /* NavigationBar */

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        /* Buttons */

        private void AddButton_Click(object sender, RoutedEventArgs e) => OnAddApplicationClicked(this);

        private void RemoveButton_Click(object sender, RoutedEventArgs e) => OnRemoveApplicationClicked(applicationsList.SelectedItems);

        private void SaveButton_Click(object sender, RoutedEventArgs e) => OnSaveClicked();
    }
}
