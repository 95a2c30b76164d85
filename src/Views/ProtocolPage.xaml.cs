using System;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class ProtocolPage : Page
    {
        public ProtocolPage()
        {
            InitializeComponent();
            this.FlowDirection = SettingsHelper.Pagedirection;
        }

        /* Events */

        public event Action OnBackClicked;

        /* NavigationBar */

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();
    }
}
