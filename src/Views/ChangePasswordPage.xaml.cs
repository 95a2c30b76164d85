using ValraTo.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class ChangePasswordPage : Page
    {
        private ChangePasswordViewModel viewModel => (ChangePasswordViewModel)DataContext;

        public ChangePasswordPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
        }

        /* Events */

        public event Action OnBackClicked;
        public event Action OnSavePasswordClicked;

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        private void SaveButton_Click(object sender, RoutedEventArgs e) => OnSavePasswordClicked();

        /* PasswordBox cannot bind its Password, so each change is handed to the view model */

        private void CurrentPasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => viewModel.CurrentPassword = currentPasswordBox.Password;

        private void NewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => viewModel.NewPassword = newPasswordBox.Password;

        private void ConfirmPasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => viewModel.ConfirmPassword = confirmPasswordBox.Password;
    }
}
