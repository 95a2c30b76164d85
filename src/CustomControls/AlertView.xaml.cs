/*
 * A dismissable message panel: the constructor fills in the text, button labels and visibility
 * flags, and subscribes the optional callbacks to its events. Each button click raises the
 * matching event first and then detaches the control from its parent Grid, so the control must be
 * added to a Grid's Children to work.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace ValraTo.CustomControls
{
    /// <summary>
    /// Interaction logic for AlertView.xaml
    /// </summary>
    public partial class AlertView : UserControl
    {

        /// <summary>
        /// Defaults to Collapsed, so the link stays hidden unless the constructor gets showLink
        /// true. Bindings must use the registered name "LinkVisible", not the field name.
        /// </summary>
        public static readonly DependencyProperty linkVisible = DependencyProperty.Register("LinkVisible", typeof(Visibility), typeof(AlertView), new PropertyMetadata(Visibility.Collapsed));

        public Visibility LinkVisible
        {
            get { return (Visibility)GetValue(linkVisible); }
            set { SetValue(linkVisible, value); }
        }

        /// <summary>
        /// Defaults to Visible, so the icon only hides when showAlertIcon is false.
        /// </summary>
        public static readonly DependencyProperty iconVisible = DependencyProperty.Register("IconVisible", typeof(Visibility), typeof(AlertView), new PropertyMetadata(Visibility.Visible));
        public Visibility IconVisible
        {
            get { return (Visibility)GetValue(iconVisible); }
            set { SetValue(iconVisible, value); }
        }

        public event Action OnSubmitClicked;
        public event Action OnCancelClicked;

        public AlertView(
            string message, bool showLink = false,
            string submitButtonText = "OK",
            string cancelButtonText = "Cancel",
            bool showCancelButton = false,
            bool showAlertIcon = true,
            bool showMobileLinks = false,
            Action submitClicked = null,
            Action cancelClicked = null)
        {
            InitializeComponent();
            // Layout direction comes from shared settings, so right-to-left pages mirror the
            // panel.
            FlowDirection = SettingsHelper.Pagedirection;

            if (showLink)
            {
                LinkVisible = Visibility.Visible;
            }

            if (!showAlertIcon)
            {
                IconVisible = Visibility.Collapsed;
            }

            messageLabel.Text = message;

            submitButton.Content = submitButtonText;

            cancelButton.Content = cancelButtonText;

            // Hidden by default, leaving only the submit button.
            cancelButton.Visibility = showCancelButton ? Visibility.Visible : Visibility.Collapsed;

            if (submitClicked != null)
            {
                // The callback is subscribed to the event rather than stored, so handlers added
                // later by callers also run on the same click.
                this.OnSubmitClicked += () => submitClicked();
            }

            if (cancelClicked != null)
            {
                this.OnCancelClicked += () => cancelClicked();
            }
        }

        /// <summary>
        /// Casts Parent to Grid, so another parent type throws InvalidCastException and no parent
        /// throws NullReferenceException.
        /// </summary>
        private void RemoveFromParent()
        {
            ((Grid)this.Parent).Children.Remove(this);
        }


        /// <summary>
        /// Closing counts as cancelling and runs the cancel handlers.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnCancelClicked != null)
            {
                OnCancelClicked();
            }
            RemoveFromParent();
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnSubmitClicked != null)
            {
                OnSubmitClicked();
            }
            RemoveFromParent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnCancelClicked != null)
            {
                OnCancelClicked();
            }
            RemoveFromParent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // open
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "https://www.vpnprovider.example/account/clientarea",
                UseShellExecute = true
            };
            // UseShellExecute hands the web address to the system, which opens it in the default
            // browser.
            Process.Start(psi);
        }
    }
}
