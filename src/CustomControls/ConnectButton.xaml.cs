/*
 * Exposes a connection state and a ready-made elapsed-time string as dependency properties for the
 * button's markup to bind to, and passes the inner button's click on as OnClick.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using ValraTo.VPN;

namespace ValraTo.CustomControls
{
    /// <summary>
    /// Interaction logic for ConnectButton.xaml
    /// </summary>
    public partial class ConnectButton : UserControl
    {
        #region Properties
        /// <summary>
        /// Plain text, empty by default. The control does no timing or formatting itself, so
        /// whoever sets it supplies the shown value.
        /// </summary>
        public static readonly DependencyProperty connectionTimer = DependencyProperty.Register("ConnectionTimer", typeof(string), typeof(ConnectButton), new PropertyMetadata(""));
        public static readonly DependencyProperty state = DependencyProperty.Register("State", typeof(ConnectionStates), typeof(ConnectButton), new PropertyMetadata(ConnectionStates.Disconnected));
        #endregion

        public ConnectionStates State
        {
            get
            {
                return (ConnectionStates)this.GetValue(state);
            }
            set
            {
                this.SetValue(state, value);
            }
        }

        // Events
        public event EventHandler OnClick;

        /// <summary>
        /// Raised with this control as sender and EventArgs.Empty; with no subscriber the click is
        /// ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnClick != null)
            {
                this.OnClick(this, EventArgs.Empty);
            }
        }
        public string ConnectionTimer
        {
            get
            {
                return (string)this.GetValue(connectionTimer);
            }
            set
            {
                this.SetValue(connectionTimer, value);
            }
        }

        public ConnectButton()
        {
            this.InitializeComponent();
        }
    }
}
