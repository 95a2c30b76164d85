using ValraTo.Resources;
using ValraTo.ViewModels;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class ConnectPage : Page
    {
        private ConnectPageViewModel viewModel => (ConnectPageViewModel)DataContext;

        public event Action OnSettingsClicked;
        public event Action OnAccountClicked;
        public event Action OnLocationClicked;

        public ConnectPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e) => OnSettingsClicked?.Invoke();

        private void AccountButton_Click(object sender, RoutedEventArgs e) => OnAccountClicked?.Invoke();

        private void LocationButton_Click(object sender, RoutedEventArgs e) => OnLocationClicked?.Invoke();

        private void ConnectButton_OnClick(object sender, EventArgs e) => viewModel.ConnectPressed(true);

        private void ToggleStringsButton_Click(object sender, RoutedEventArgs e) => debugInfo.Text = StaticStrings.ToggleStringsLabels();

        private void QuickLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var path = button.Content as string;
            if (string.IsNullOrEmpty(path))
            {
                var dialog = new OpenFileDialog { Filter = "*.exe|*.exe" };
                if (dialog.ShowDialog() == true)
                {
                    viewModel.GetType().GetProperty((string)button.Tag).SetValue(viewModel, dialog.FileName);
                }
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("Quick launch " + path + ": " + ex.Message);
            }
        }
    }
}
