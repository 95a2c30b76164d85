/*
 * Code-behind for a settings page whose back and reset-prompts buttons only raise events. The host
 * decides what navigation or reset follows.
 */
using ValraTo.Helpers;
using ValraTo.ViewModels;
using System;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class GeneralSettingsPage : Page
    {
        private GeneralSettingsViewModel viewModel => (GeneralSettingsViewModel)DataContext;
        
        public GeneralSettingsPage()
        {
            InitializeComponent();
			// Runs after InitializeComponent so it replaces any direction from the markup. It is
			// read once here, so a later change reaches only pages built afterwards.
			this.FlowDirection = SettingsHelper.Pagedirection; //Flip the direction of the page if needed
		}

        /* Events */

        public event Action OnBackClicked;
        public event Action OnResetPromptsClicked;
        
        /* NavigationBar */

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();
        
        /* NavigationButton */

        private void ResetPromptsButton_Click(object sender, System.Windows.RoutedEventArgs e) => OnResetPromptsClicked();
    }
}
