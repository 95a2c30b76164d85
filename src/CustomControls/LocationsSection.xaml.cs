using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ValraTo.Models;

namespace ValraTo.CustomControls
{
    public partial class LocationsSection : UserControl
    {
        public event Action<long> OnServerSelected;
        public event Action OnFavoriteChanged;

        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        public LocationsSection(string title, BindingBase servers)
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
            Title = title;
            serverList.SetBinding(ItemsControl.ItemsSourceProperty, servers);
        }

        public void Deselect()
        {
            serverList.UnselectAll();
        }

        public void MarkSelected(long serverid)
        {
            foreach (Server s in serverList.Items)
            {
                if (s.ID == serverid)
                {
                    serverList.SelectedItem = s;
                    return;
                }
            }
        }

        private void ServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && OnServerSelected != null)
                OnServerSelected(((Server)e.AddedItems[0]).ID);
        }

        private void FavoriteBox_Click(object sender, RoutedEventArgs e)
        {
            if (OnFavoriteChanged != null)
                OnFavoriteChanged();
        }
    }
}
