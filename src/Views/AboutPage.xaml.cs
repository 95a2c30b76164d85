/*
 * Code-behind for an about page that raises back and update-check events for its host to handle,
 * and opens two web pages in the default browser from hyperlinks. It holds no state of its own.
 * The host subscribes to the events and sets the DataContext.
 */
using ValraTo.ViewModels;
using System;
using System.Diagnostics;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class AboutPage : Page
    {
        private AboutViewModel viewModel => (AboutViewModel)DataContext;

        public AboutPage()
        {
            InitializeComponent();
			// Set after InitializeComponent so it overrides any direction given in the markup.
			this.FlowDirection = SettingsHelper.Pagedirection; //Flip the direction of the page if needed
		}
		
		/* Events */
		
		public event Action OnCheckUpdateClicked;
        public event Action OnBackClicked;

        /* NavigationBar */
        
        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        /* NavigationButton */

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) => OnCheckUpdateClicked();
		
		/* HyperLink */
		
		private void SupportHyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // UseShellExecute makes the shell open the address in the browser rather than try to
            // run it as a program.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://support.vpnprovider.example/hc/en-us/requests/new",
                UseShellExecute = true
            });
        }
		
		private void ReleaseNotesHyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://www.vpnprovider.example/download/releasenotes.html",
                UseShellExecute = true
            });
        }
    }
}
