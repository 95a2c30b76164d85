using System;
using System.Windows;
using System.Windows.Controls;
using ValraTo.Models;

namespace ValraTo.Views
{
    public partial class MiniSelectLocationPage : Page
    {
        public event Action OnBackClicked;
        public event Action<long> OnSelectionChange;
        public event Action<Page> OnOptionsClick;
        public event Action OnFavoritesChange;

        // Set while DeselectAll runs, so that no server is chosen again.
        private bool marking = false;

        public MiniSelectLocationPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
        }

        public void DeselectAll()
        {
            marking = true;
            foreach (TreeViewItem item in SelectLocationPage.TreeItems(locationsListing))
                item.IsSelected = false;
            marking = false;
        }

        private void LocationsListing_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!marking && e.NewValue is Server server && OnSelectionChange != null)
                OnSelectionChange(server.ID);
        }

        private void FavoriteBox_Click(object sender, RoutedEventArgs e) => OnFavoritesChange?.Invoke();

        private void OptionsButton_Click(object sender, RoutedEventArgs e) => OnOptionsClick?.Invoke(this);

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked?.Invoke();
    }
}
