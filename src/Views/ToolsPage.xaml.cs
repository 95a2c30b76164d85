using ValraTo.Extensions;
using ValraTo.Resources;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.Views
{
    public partial class ToolsPage : Page, INotify
    {
        public ToolsPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
            // No view model is given to this page, so its labels bind to its own AppStrings.
            DataContext = this;
        }

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /* Events */

        public event Action OnBackClicked;
        public event Action OnIPCheckClicked;

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked();

        private void IPCheckButton_Click(object sender, RoutedEventArgs e) => OnIPCheckClicked();
    }
}
