using System;
using System.Windows;

namespace ValraTo.CustomControls
{
    public partial class CustomDialog : Window
    {
        private Action<bool> ok;
        private Action<bool> cancel;

        private bool IsChecked => checkBox.IsChecked == true;

        public CustomDialog(string message, string title, string okText, string cancelText, bool showCheckbox, bool isChecked, string checkboxText,
            Action<bool> ok, Action<bool> cancel, Action<bool> closed, bool showCancel, string releaseNotes)
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;

            this.ok = ok;
            this.cancel = cancel;
            Title = title;
            messageLabel.Text = message;
            releaseNotesLabel.Text = releaseNotes;
            releaseNotesViewer.Visibility = string.IsNullOrEmpty(releaseNotes) ? Visibility.Collapsed : Visibility.Visible;
            checkBox.Content = checkboxText;
            checkBox.IsChecked = isChecked;
            checkBox.Visibility = showCheckbox ? Visibility.Visible : Visibility.Collapsed;
            okButton.Content = okText;
            cancelButton.Content = cancelText;
            cancelButton.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
            Closed += (sender, e) => closed?.Invoke(IsChecked);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ok?.Invoke(IsChecked);
            if (IsVisible) Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            cancel?.Invoke(IsChecked);
            if (IsVisible) Close();
        }
    }
}
