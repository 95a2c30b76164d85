using System;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class SettingsPage : Page
    {
        public SettingsPage()
        {
            InitializeComponent();
            this.FlowDirection = SettingsHelper.Pagedirection;
        }

        /* Events */

        public event Action OnSupportClicked;
        public event Action OnBackClicked;
        public event Action OnConnectionClicked;
        public event Action OnToolsClicked;
        public event Action OnGeneralSettingsClicked;
        public event Action OnAboutClicked;

        /* NavigationBar */

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        /* NavigationButtons */

        private void GeneralButton_Click(object sender, RoutedEventArgs e) => OnGeneralSettingsClicked();

        private void ConnectionButton_Click(object sender, RoutedEventArgs e) => OnConnectionClicked();

        private void ToolsButton_Click(object sender, RoutedEventArgs e) => OnToolsClicked();

        private void SupportButton_Click(object sender, RoutedEventArgs e) => OnSupportClicked();

        private void AboutButton_Click(object sender, RoutedEventArgs e) => OnAboutClicked();
    }
}
