/*
 * Builds and filters the server location tree. RefreshServerList groups the
 * SettingsHelper.ServersList entries with serverstatus 1 into Country objects by country code. It
 * then either fills an empty Servers collection or merges into it in place, updating, adding and
 * removing servers and countries, and afterwards rebuilds Tags and the flat allServers,
 * recommendedServers and favoriteServers lists. The bindable getters reapply the search text, the
 * favourites-only flag and the selected tag on every read. SearchFilter and the OptionsClicked
 * popup change those inputs and then notify every list so the view re-reads them.
 */
using ValraTo.Classes;
using ValraTo.Extensions;
using ValraTo.Models;
using ValraTo.Resources;
using ValraTo.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class SelectLocationViewModel : INotify
    {
        /// <summary>
        /// Static, so it is shared by all instances: it records which tag sections have already
        /// been added to a page, and updateSections skips those tags even for a new view model.
        /// </summary>
        private static List<string> Sections = new List<string>();

        public ObservableCollection<Server> recommendedServers = new ObservableCollection<Server>();
        public ObservableCollection<Server> recentServers = new ObservableCollection<Server>();
        public ObservableCollection<Server> favoriteServers = new ObservableCollection<Server>();
        public ObservableCollection<Server> allServers = new ObservableCollection<Server>();
        /// <summary>
        /// A scratch list reused by the Servers getter and cleared on each filtered read; the
        /// constructor creates it.
        /// </summary>
        List<Country> filteredservers;

        public ObservableCollection<Country> servers;
        public event Action<Server> OnServerSelect;
        public event Action OnServerListRefresh;
        public StaticStrings AppStrings => StaticStrings.GetInstance(this);
        private bool ShowOnlyFavorites = false;
        private List<string> Tags;
        /// <summary>
        /// 0 means no tag filter; a value n selects Tags[n - 1], so tag indices coming from the
        /// popup are one-based.
        /// </summary>
        private int currentTag = 0;

        public ObservableCollection<Server> AllServers
        {
            get
            {
                return this.allServers;
            }
            set
            {
                this.allServers = value;
                OnPropertyChanged("AllServers");
            }
        }

        public ObservableCollection<Server> RecommendedServers
        {
            get
            {
                // Builds a new collection on each read, so changes to the returned collection
                // never reach recommendedServers.
                var list = new ObservableCollection<Server>();
                var templist = new List<Server>();
                foreach(Server s in recommendedServers)
                {
                    if(MatchesCurrentFilters(s, ShowOnlyFavorites))
                    {
                        templist.Add(s);
                    }
                }
                // Orders by RecommendedOrder ascending; List.Sort is not stable, so servers with
                // equal RecommendedOrder can come back in any order.
                templist.Sort((a,b) => a.RecommendedOrder.CompareTo(b.RecommendedOrder));
                foreach(Server s in templist)
                {
                    list.Add(s);
                }

                return list;
            }
        }
        public ObservableCollection<Server> RecentServers
        {
            get
            {
                // Reuses the recentServers field, clearing and refilling it on every read. Order
                // follows SettingsHelper.RecentServers, and IDs that are not found in the
                // unfiltered servers, or that fail the filters, are skipped.
                this.recentServers.Clear();
                foreach (long serverid in SettingsHelper.RecentServers)
                {
                    bool added = false;
                    foreach (Country country in this.servers)
                    {
                        foreach (Server server in country.Servers)
                        {
                            if (server.ID == serverid && MatchesCurrentFilters(server, ShowOnlyFavorites))
                            {
                                this.recentServers.Add(server);
                                added = true;
                                break;
                            }
                        }
                        // Leaving both loops after the first hit means each recent ID adds at most
                        // one server.
                        if (added)
                            break;
                    }
                }
                return this.recentServers;
            }
        }
        public ObservableCollection<Server> FavoriteServers
        {
            get
            {
                var list = new ObservableCollection<Server>();
                foreach (Server server in favoriteServers)
                {
                    // Always passes true, whatever ShowOnlyFavorites is. favoriteServers holds
                    // every server, so this is the only place where IsFavourite is checked for
                    // this list.
                    if(MatchesCurrentFilters(server, true))
                    {
                        list.Add(server);
                    }
                }
                return list;
            }
        }
        /// <summary>
        /// With a tag selected, the first of the server's tags that equals the selected one decides
        /// the result by the name check; a server with no such tag falls through to false. With no
        /// tag selected, only the name check applies. Example: search " Ber ", no tag, name "Berlin
        /// 2": "berlin 2" contains "ber", so the result is true. onlyFavorites additionally
        /// requires IsFavourite. Country names are not considered here.
        /// </summary>
        bool MatchesCurrentFilters(Server server, bool onlyFavorites)
        {
            if (currentTag != 0)
            {
                foreach (string tag in server.Tags)
                {
                    if (tag == Tags[currentTag - 1])
                    {
                        if (server.Name.ToLower().Contains(SearchFilter.Trim().ToLower()))
                        {
                            if(onlyFavorites)
                            {
                                if(server.IsFavourite)
                                    return true;
                                else
                                    return false;
                            }
                            return true;
                        }
                        return false;
                    }
                }
            }
            else if (server.Name.ToLower().Contains(SearchFilter.Trim().ToLower()))
            {
                if(onlyFavorites)
                {
                    if(server.IsFavourite)
                        return true;
                    else
                        return false;
                }
                return true;
            }
            return false;
        }
        public bool AllServersExpanded
        {
            get
            {
                return this.allserversExpanded;
            }
            set
            {
                this.allserversExpanded = value;
                this.OnPropertyChanged("AllServersExpanded");
            }
        }
        void AddIfNotInList(Server servertoadd, ObservableCollection<Server> serverlist)
        {
            // Compares by ID rather than by reference, so a server rebuilt with the same ID is not
            // added again and the entry already in the list is kept.
            bool alreadyinlist = false;
            foreach (Server s in serverlist)
            {
                if (s.ID == servertoadd.ID)
                {
                    alreadyinlist = true;
                    break;
                }
            }
            if (!alreadyinlist)
            {
                serverlist.Add(servertoadd);
            }
        }
        public Visibility NoResults
        {
            get
            {
                // Reads all four filtered getters, so every filter runs again; RecentServers is
                // refilled and Servers may schedule a tree expansion.
                if (Servers.Count + RecommendedServers.Count + RecentServers.Count + FavoriteServers.Count == 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public ObservableCollection<Country> Servers
        {
            get
            {
                // This path returns the stored servers collection itself, so code that adds to or
                // removes from Servers changes the stored list only when no search, favourites or
                // tag filter is active.
                if (SearchFilter.Trim() == "" && !ShowOnlyFavorites && currentTag == 0)
                    return this.servers;
                this.filteredservers.Clear();
                foreach (Country country in this.servers)
                {
                    bool CountryMatch = false;
                    bool serversfound = false;
                    List<Server> serversfiltered = new List<Server>();
                    // When the country name contains the search text, every server in that country
                    // passes the text check, still subject to the favourites and tag filters. For
                    // example, "ger" matches "Germany", so all its servers pass.
                    if (country.Name.ToLower().Contains(SearchFilter.Trim().ToLower()))
                    {
                        CountryMatch = true;
                    }
                    foreach (Server server in country.Servers)
                    {
                        if (ShowOnlyFavorites)
                        {
                            if (!server.IsFavourite)
                                continue;
                        }
                        if (currentTag != 0)
                        {
                            foreach (string tag in server.Tags)
                            {
                                if (tag == Tags[currentTag - 1])
                                {
                                    if (CountryMatch || server.Name.ToLower().Contains(SearchFilter.Trim().ToLower()))
                                    {
                                        serversfiltered.Add(server);
                                        serversfound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (CountryMatch || server.Name.ToLower().Contains(SearchFilter.Trim().ToLower()))
                            {
                                serversfiltered.Add(server);
                                serversfound = true;
                            }
                        }
                    }
                    serversfiltered.Sort((a, b) => a.Name.CompareTo(b.Name));
                    if (serversfound)
                    {
                        // The filtered list is assigned to the clone rather than to country.
                        Country filteredcountry = country.Clone();
                        filteredcountry.Servers = serversfiltered;
                        this.filteredservers.Add(filteredcountry);
                    }
                }
                this.filteredservers.Sort((a, b) => a.Name.CompareTo(b.Name));
                var list = new ObservableCollection<Country>();
                foreach (Country c in filteredservers)
                {
                    c.Servers.Sort((a, b) => a.Name.CompareTo(b.Name));
                    list.Add(c);
                }
                // When exactly one country remains, it is expanded after a 50 ms wait, then on the
                // dispatcher at Background priority, giving the tree time to create item
                // containers. ContainerFromItem returns null for items that have no container yet,
                // and those are skipped. Any read with a single result triggers this, including
                // reads made by NoResults.
                if(list.Count == 1)
                {
                    Task.Run(() =>
                    {
                        Thread.Sleep(50);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var child in treeControl.Items)
                            {
                                var item = treeControl.ItemContainerGenerator.ContainerFromItem(child);
                                if (item != null)
                                    ((TreeViewItem)item).ExpandSubtree();
                            }
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    });
                }
                return list;
            }
            set
            {
                this.servers = value;
                OnPropertyChanged("Servers");
            }
        }
        private void addTag(string tag)
        {
            // Uses an exact, case-sensitive match and keeps first-seen order, so tag indices
            // follow the order in which tags first appear in the tree.
            bool alreadyinlist = false;
            foreach (string currenttag in this.Tags)
            {
                if (currenttag == tag)
                {
                    alreadyinlist = true;
                    break;
                }
            }
            if (!alreadyinlist)
            {
                this.Tags.Add(tag);
            }
        }
        private void UpdateTags()
        {
            // Rebuilds Tags from the unfiltered servers, clearing the existing list in place.
            if (this.Tags == null)
            {
                this.Tags = new List<string>();
            }
            else
                this.Tags.Clear();
            foreach (Country country in this.servers)
            {
                foreach (Server server in country.Servers)
                {
                    foreach (string tag in server.Tags)
                    {
                        addTag(tag);
                    }
                }
            }
        }

        public void OptionsClicked(Page page)
        {
            UpdateTags();
            // Tags may have shrunk since the last selection. Example: currentTag 4 with 3 tags
            // left resets to 0, while currentTag 3 stays and now selects Tags[2], whichever tag
            // sits there.
            if (currentTag > Tags.Count)
            {
                currentTag = 0;
            }
            // The callback receives the favourites flag and a one-based tag index. These are
            // mirrored into FilteringOptions, with "" meaning no tag, before every list is
            // notified.
            PageExtensions.ShowMenuPopup(page, ShowOnlyFavorites, Tags, currentTag, (showfavs, tagindex) =>
            {
                this.ShowOnlyFavorites = showfavs;
                this.currentTag = tagindex;
                FilteringOptions.favoritesOnly = showfavs;
                if(currentTag == 0)
                {
                    FilteringOptions.tag = "";
                }
                else
                {
                    FilteringOptions.tag = Tags[this.currentTag - 1];
                }
                OnPropertyChanged("NoResults");
                OnPropertyChanged("Servers");
                OnPropertyChanged("FavoriteServers");
                OnPropertyChanged("RecentServers");
                OnPropertyChanged("RecommendedServers");
                OnPropertyChanged("AllServers");
            });
        }

        public void updateSections()
        {
            foreach(string s in Tags)
            {
                bool add = true;
                foreach(string section in Sections)
                {
                    if(section == s)
                    {
                        add = false;
                        break;
                    }
                }
                if(add)
                {
                    // With no page, nothing is added or recorded.
                    if (this.locationPage == null)
                        continue;
                    // A tag is recorded only when AddSection returns true, so a refused tag is
                    // tried again on the next call.
                    if(this.locationPage.AddSection(s))
                    {
                        Sections.Add(s);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Changes collections bound to WPF, so it must run on the UI thread; ReceiveServerUpdate
        /// dispatches it there.
        /// </summary>
        public void RefreshServerList()
        {
            AppCoordinator.DebugOutput("Refreshing server list");
            List<Country> countriesfromapi = new List<Country>();
            // Favourites are loaded first so that isFavorite reflects the saved state while the
            // servers are built.
            SettingsHelper.LoadFavorites();
            foreach (var serverapi in SettingsHelper.ServersList)
            {
                bool countryexists = false;
                foreach (var countryapi in countriesfromapi)
                {
                    // Grouping compares country codes case-insensitively, while the merge below
                    // uses a case-sensitive ==.
                    if (countryapi.CountryCode.ToLower() == serverapi.country.ToLower())
                    {
                        countryexists = true;
                        // Entries whose serverstatus is not 1 are dropped. If a country's first
                        // entry is inactive, no country is created yet, and a later active entry
                        // with that code creates it.
                        if(serverapi.serverstatus == 1)
                            countryapi.Servers.Add(new Server(serverapi.id, serverapi.city, serverapi.address,
                            serverapi.country, isfav: SettingsHelper.isFavorite(serverapi.id), isrecommended: serverapi.recommended == 1,
                            serverapi.name, serverapi.serverstatus, serverapi.protocol, serverapi.serverload, serverapi.serverloadauto, serverapi.loadrange, serverapi.openvpn_port_tcp, serverapi.openvpn_port_udp, serverapi.tags, serverapi.wg_dns, serverapi.wg_port, serverapi.wg_public_key,serverapi.available,serverapi.app_default, serverapi.recommended_order));
                    }
                }
                // This condition governs the if below, so a new country is made only for an unseen
                // code with an active server.
                if (!countryexists)
                
                if (serverapi.serverstatus == 1)
                {
                countriesfromapi.Add(new Country()
                {
                    Name = Country.CodeToName(serverapi.country),
                    CountryCode = serverapi.country,
                    Servers = new List<Server> { new Server(serverapi.id, serverapi.city, serverapi.address, serverapi.country, isfav: SettingsHelper.isFavorite(serverapi.id), isrecommended: serverapi.recommended == 1, serverapi.name, serverapi.serverstatus, serverapi.protocol, serverapi.serverload, serverapi.serverloadauto, serverapi.loadrange, serverapi.openvpn_port_tcp, serverapi.openvpn_port_udp, serverapi.tags, serverapi.wg_dns, serverapi.wg_port, serverapi.wg_public_key,serverapi.available,serverapi.app_default, serverapi.recommended_order) }
                });
                }
            }
            // Works on the stored servers, not on the filtered copy that the Servers getter gives
            // while a filter is active. An empty list takes the initial path: countries and their
            // servers are sorted by name and appended.
            if (this.servers.Count == 0)
            {
                //add everything
                countriesfromapi.Sort((a, b) => a.Name.CompareTo(b.Name));
                foreach(Country c in countriesfromapi)
                {
                    c.Servers.Sort((a, b) => a.Name.CompareTo(b.Name));
                }
                foreach (Country c in countriesfromapi)
                {
                    this.servers.Add(c);
                }
            }
            else
            {
                //might need to clear a couple things or add more servers to a certain country
                for (int i = 0; i < countriesfromapi.Count; i++)
                {
                    var countryapi = countriesfromapi[i];
                    bool countryexists = false;
                    for (int j = 0; j < servers.Count; j++)
                    {
                        var countrylocal = servers[j];
                        if (countryapi.CountryCode == countrylocal.CountryCode)
                        {
                            countryexists = true;
                            for (int a = 0; a < countryapi.Servers.Count; a++)
                            {
                                var serverapi = countryapi.Servers[a];
                                bool serverexists = false;
                                for (int k = 0; k < countrylocal.Servers.Count; k++)
                                {
                                    var serverlocal = countrylocal.Servers[k];
                                    if (serverapi.ID == serverlocal.ID)
                                    {
                                        serverexists = true;
                                        serverlocal.copyServerFrom(serverapi);
                                    }
                                }
                                if (!serverexists)
                                {
                                    countrylocal.Servers.Add(serverapi);
                                }
                            }
                            //gotta also check to see if a server exists locally that doesn't exist in the api
                            for (int a = 0; a < countrylocal.Servers.Count; a++)
                            {
                                var serverlocal = countrylocal.Servers[a];
                                bool serverexists = false;
                                for (int k = 0; k < countryapi.Servers.Count; k++)
                                {
                                    if (countryapi.Servers[k].ID == serverlocal.ID)
                                    {
                                        serverexists = true;
                                    }
                                }
                                if (!serverexists)
                                {
                                    countrylocal.Servers.Remove(serverlocal);
                                    // Steps back so that the element shifted into index a is not
                                    // skipped after the removal.
                                    a--;
                                }
                            }
                        }

                    }
                    if (!countryexists)
                    {
                        // New countries are appended at the end rather than sorted into position.
                        this.servers.Add(countriesfromapi[i]);
                    }
                }
                //now we have to go over the countries local list and see if there are countries here that dont exist in the list from api, then we will remove it
                for (int i = 0; i < servers.Count; i++)
                {
                    var countrylocal = servers[i];
                    bool countryexists = false;
                    for (int j = 0; j < countriesfromapi.Count; j++)
                    {
                        if (countriesfromapi[j].CountryCode == countrylocal.CountryCode)
                            countryexists = true;
                    }
                    // Countries whose code no longer appears in the API list are removed, and the
                    // ones that remain get their servers re-sorted by name.
                    if (!countryexists)
                    {
                        this.servers.Remove(countrylocal);
                        i--;
                    }
                    else
                    {
                        countrylocal.Servers.Sort((a, b) => a.Name.CompareTo(b.Name));
                    }
                }
            }

            if(Tags == null)
            {
                this.Tags = new List<string>();
            }
            else
                this.Tags.Clear();
            this.allServers.Clear();
            this.recommendedServers.Clear();
            this.favoriteServers.Clear();
            foreach(Country c in this.servers)
            {
                foreach (Server s in c.Servers)
                {
                    //tags
                    foreach (string tag in s.Tags)
                    {
                        this.addTag(tag);
                    }
                    // Every server goes into allServers and favoriteServers whatever its favourite
                    // flag, and only recommended servers go into recommendedServers. The lists are
                    // emptied first, so servers gone from the tree leave them.
                    AddIfNotInList(s, this.allServers);
                    if(s.IsRecommended)
                    {
                        AddIfNotInList(s, this.recommendedServers);
                    }
                    AddIfNotInList(s, this.favoriteServers);
                }
            }
            updateSections();
            OnPropertyChanged("NoResults");
            OnPropertyChanged("Servers");
            OnPropertyChanged("AllServers");
            OnPropertyChanged("FavoriteServers");
            OnPropertyChanged("RecentServers");
            OnPropertyChanged("RecommendedServers");
            // Raised last, after all the property notifications.
            if (this.OnServerListRefresh != null)
                this.OnServerListRefresh();
        }

        #region Filters
        private SelectLocationPage locationPage;
        private System.Windows.Controls.TreeView treeControl;
        private bool allserversExpanded = true;
        private string searchfilter = "";
        private bool searchFilterFocus = false;
        public bool SearchFilterFocus
        {
            get 
            { return this.searchFilterFocus; }
            set
            {
                this.searchFilterFocus = value;
                this.OnPropertyChanged("SearchFilterFocus");
            }
        }
        public string SearchFilter
        {
            get
            {
                return this.searchfilter;
            }
            set
            {
                // The raw text is kept for binding, while FilteringOptions.search gets the
                // trimmed, lowercased form. Every list is notified because each one depends on the
                // filter.
                this.searchfilter = value;
                FilteringOptions.search = this.SearchFilter.Trim().ToLower();
                
                this.OnPropertyChanged("SearchFilter");
                this.OnPropertyChanged("Servers");
                this.OnPropertyChanged("AllServers");
                this.OnPropertyChanged("FavoriteServers");
                this.OnPropertyChanged("RecommendedServers");
                this.OnPropertyChanged("RecentServers");
                this.OnPropertyChanged("NoResults");
            }
        }

        public void ReceiveServerUpdate()
        {
            // An empty ServersList is never merged, because the merge would drop the local
            // countries. Invoke blocks the caller until the refresh has run.
            if (SettingsHelper.ServersList.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.RefreshServerList();
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        #endregion



        public SelectLocationViewModel(TreeView treeControl, SelectLocationPage locationPage)
        {
            this.treeControl = treeControl;
            this.locationPage = locationPage;
            // The setter fires before anyone has subscribed. filteredservers must exist before any
            // filtered read of Servers.
            this.Servers = new ObservableCollection<Country>();
            this.filteredservers = new List<Country>();
            try
            {
                this.RefreshServerList();
            }
            catch(Exception ex)
            {
                // Errors from the first refresh are logged and swallowed, so construction still
                // completes with whatever was loaded.
                AppCoordinator.DebugOutput("SelectLocationViewModel constructor: " + ex.Message);
            }
            
        }

        Country GetCountryByName(string name)
        {
            // Searches Servers, so while a filter is active the results come from the filtered
            // view; the lookups below do the same.
            foreach(Country c in Servers)
            {
                if (c.Name == name)
                    return c;
            }
            return null;
        }

        Country GetCountryForServer(Server _server)
        {
            foreach (Country c in Servers)
            {
                foreach (Server s in c.Servers)
                {
                    // Matches by Equals rather than by ID.
                    if (s.Equals(_server))
                        return c;
                }
            }
            return null;
        }

        Server GetServerByName(string name, Country country)
        {
            foreach (Server s in country.Servers)
            {
                if (s.Name == name)
                    return s;
            }
            return null;
        }

        Server GetFirstFavoriteServer(Country country)
        {
            foreach (Server s in country.Servers)
            {
                if (s.IsFavourite)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Raises OnServerSelect for the first server in the current, possibly filtered, view that
        /// has this ID and IsAvailable equal to 1; an unknown or unavailable ID does nothing.
        /// </summary>
        public void SelectedServerChanged(long serverid)
        {
            foreach (Country c in Servers)
            {
                foreach (Server s in c.Servers)
                {
                    if (s.ID == serverid && s.IsAvailable == 1)
                    {
                        this.OnServerSelect(s);
                        return;
                    }
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                // When the strings change, the servers collection is emptied, Servers is notified
                // and then the same countries are restored, so the tree rebuilds its items with
                // the new strings before the AppStrings notification is raised.
                if (property == nameof(AppStrings))
                {
                    var backup = new ObservableCollection<Country>();
                    foreach (Country c in this.servers)
                        backup.Add(c);
                    this.servers.Clear();
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(Servers)));
                    foreach (Country c in backup)
                        this.servers.Add(c);
                }

                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
