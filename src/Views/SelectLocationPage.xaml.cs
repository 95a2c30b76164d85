using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ValraTo.Converters;
using ValraTo.CustomControls;
using ValraTo.Models;
using ValraTo.Resources;

namespace ValraTo.Views
{
    public partial class SelectLocationPage : Page
    {
        public event Action OnBackClicked;
        public event Action<long> OnSelectionChange;
        public event Action<Page> OnOptionsClick;
        public event Action OnFavoritesChange;

        private List<LocationsSection> sections;
        // Set while the page itself changes the selection, so that no server is chosen again.
        private bool marking = false;

        public SelectLocationPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
        }

        public void InitializeSections()
        {
            sections = new List<LocationsSection>();
            var favorites = NewSection(StaticStrings.SERVERS_FAVORITES, new Binding("FavoriteServers"));
            var recent = NewSection(StaticStrings.SERVERS_RECENT, new Binding("RecentServers"));
            var recommended = NewSection(StaticStrings.SERVERS_RECOMMENDED, new Binding("RecommendedServers"));
            StaticStrings.SetSections(favorites, recent, recommended);
        }

        /// <summary>
        /// Refused until InitializeSections has run, so the tag sections follow the fixed ones.
        /// </summary>
        public bool AddSection(string tag)
        {
            if (sections == null)
                return false;
            NewSection(tag, new Binding("AllServers") { Converter = new ServersFilteringConverter(), ConverterParameter = tag });
            return true;
        }

        private LocationsSection NewSection(string title, Binding servers)
        {
            var section = new LocationsSection(title, servers);
            section.OnServerSelected += ServerChosen;
            section.OnFavoriteChanged += FavoriteChanged;
            sections.Add(section);
            sectionsPanel.Children.Add(section);
            return section;
        }

        public void DeselectAll()
        {
            marking = true;
            foreach (TreeViewItem item in TreeItems(locationsListing))
                item.IsSelected = false;
            if (sections != null)
                foreach (LocationsSection section in sections)
                    section.Deselect();
            marking = false;
        }

        public void MarkServersSelected(long serverid)
        {
            marking = true;
            foreach (TreeViewItem item in TreeItems(locationsListing))
                if (item.DataContext is Server s && s.ID == serverid)
                    item.IsSelected = true;
            if (sections != null)
                foreach (LocationsSection section in sections)
                    section.MarkSelected(serverid);
            marking = false;
        }

        /// <summary>
        /// The country items and the server items that have been generated (expanded once).
        /// </summary>
        internal static IEnumerable<TreeViewItem> TreeItems(TreeView tree)
        {
            foreach (object country in tree.Items)
            {
                var countryItem = tree.ItemContainerGenerator.ContainerFromItem(country) as TreeViewItem;
                if (countryItem == null)
                    continue;
                yield return countryItem;
                foreach (object server in countryItem.Items)
                {
                    var serverItem = countryItem.ItemContainerGenerator.ContainerFromItem(server) as TreeViewItem;
                    if (serverItem != null)
                        yield return serverItem;
                }
            }
        }

        private void ServerChosen(long serverid)
        {
            if (!marking && OnSelectionChange != null)
                OnSelectionChange(serverid);
        }

        private void FavoriteChanged()
        {
            if (OnFavoritesChange != null)
                OnFavoritesChange();
        }

        private void LocationsListing_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is Server server)
                ServerChosen(server.ID);
        }

        private void FavoriteBox_Click(object sender, RoutedEventArgs e) => FavoriteChanged();

        private void OptionsButton_Click(object sender, RoutedEventArgs e) => OnOptionsClick?.Invoke(this);

        private void NavigationBar_BackButtonClicked(object sender, EventArgs e) => OnBackClicked?.Invoke();
    }
}
