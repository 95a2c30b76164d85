using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class SupportRequestPage : Page
    {
        public SupportRequestPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
        }

        /* Events */

        public event Action OnBackClicked;
        public event Action OnSubmitClicked;
        public event Action<string> OnAttachImageClicked;

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        private void SubmitButton_Click(object sender, RoutedEventArgs e) => OnSubmitClicked();

        private void AttachImageButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Images (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg";
            if (dialog.ShowDialog() == true)
            {
                OnAttachImageClicked(dialog.FileName);
            }
        }
    }
}
