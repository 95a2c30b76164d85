/*
 * Code-behind for an IP check page that raises back and home events for its host and lets the user
 * retry the address lookup.
 */
using ValraTo.ViewModels;
using System;
using System.Windows.Controls;

namespace ValraTo.Views
{

    public partial class IPCheckPage : Page
    {
        /// <summary>
        /// Casts DataContext on every read, so an IPCheckViewModel must be set as DataContext
        /// before retry is clicked.
        /// </summary>
        private IPCheckViewModel viewModel => (IPCheckViewModel)DataContext;

        public IPCheckPage()
        {
            InitializeComponent();
			this.FlowDirection = SettingsHelper.Pagedirection; //Flip the direction of the page if needed
		}
		
		/* Events */
		
        public event Action OnBackClicked;
        public event Action OnHomeClicked;
        public event Action OnIPCheckClicked;

        /* NavigationBar */
        
        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();
        
        /* Buttons */

        private void ButtonGotoConnect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
			OnHomeClicked();
        }
		
		/// <summary>
		/// Unlike the other buttons, retry calls the view model directly instead of raising an
		/// event, so the host is not involved.
		/// </summary>
		private void ButtonRetry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
			//Retry method
			viewModel.GetPublicIP();
        }
    }
}
