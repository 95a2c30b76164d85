/*
 * Code-behind for an account page that passes password, back and sign-out clicks to its host as
 * Action events, and opens the account web page in the default browser. The events are invoked
 * directly, with no null check, so each one needs a subscriber before its button is used.
 */
using ValraTo.ViewModels;
using System;
using System.Diagnostics;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class AccountPage : Page
    {
        /// <summary>
        /// Read through a cast, so it expects DataContext to hold an AccountViewModel.
        /// </summary>
        private AccountViewModel viewModel => (AccountViewModel)DataContext;

        public AccountPage()
        {
            InitializeComponent();
            this.FlowDirection = SettingsHelper.Pagedirection; //Flip the direction of the page if needed
        }

        /* Events */

        public event Action OnPasswordClicked;

        public event Action OnBackClicked;
        public event Action OnSignOutClicked;

        /* NavigationBar */

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        private void NavigationButton_PasswordButtonClicked(object sender, EventArgs e) => OnPasswordClicked();

        private void NavigationButton_AccountButtonClicked(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://www.vpnprovider.example/account/clientarea",
                UseShellExecute = true
            });
        }

        private void SignOutClicked(object sender, EventArgs e) => OnSignOutClicked();

    }
}
