using System;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.CustomControls
{
    public partial class ConnectionFailedAlert : UserControl
    {
        private Action<bool> goLocation;
        private Action<bool> goProtocol;

        public ConnectionFailedAlert(string message, Action<bool> goLocation, Action<bool> goProtocol)
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;

            messageLabel.Text = message;
            this.goLocation = goLocation;
            this.goProtocol = goProtocol;
        }

        private void RemoveFromParent()
        {
            ((Grid)this.Parent).Children.Remove(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveFromParent();
        }

        private void LocationButton_Click(object sender, RoutedEventArgs e)
        {
            goLocation?.Invoke(doNotShowAgainBox.IsChecked == true);
            RemoveFromParent();
        }

        private void ProtocolButton_Click(object sender, RoutedEventArgs e)
        {
            goProtocol?.Invoke(doNotShowAgainBox.IsChecked == true);
            RemoveFromParent();
        }
    }
}
