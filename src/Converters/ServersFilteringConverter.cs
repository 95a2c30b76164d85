/*
 * Produces a new, name-sorted ObservableCollection of the servers that belong to one section,
 * given as the converter parameter. It also applies the shared FilteringOptions tag, search text
 * and favourites flag. Convert runs the bound collection through MatchesCurrentFilters, sorts the
 * servers that pass and copies them into the new collection, so the bound collection itself is not
 * reordered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using ValraTo.Models;
using ValraTo.Classes;

namespace ValraTo.Converters
{
    public class ServersFilteringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String sectiontag = (String)parameter;
            ObservableCollection<Server> filteredServers = new ObservableCollection<Server>();
            List<Server> sorter = new List<Server>();
            foreach (Server server in (ObservableCollection<Server>)value)
            {
                if (MatchesCurrentFilters(server, sectiontag))
                {
                    sorter.Add(server);
                }
            }
            // Sorts by Name using culture-sensitive string comparison; List.Sort is not stable, so
            // servers with equal names may come out in either order.
            sorter.Sort(delegate (Server x, Server y)
            {
                return x.Name.CompareTo(y.Name);
            });
            foreach (Server server in sorter)
            {
                filteredServers.Add(server);
            }
            return filteredServers;
        }

        private bool MatchesCurrentFilters(Server server, String sectiontag)
        {
            // A server passes if any one of its tags equals the section tag and also equals the
            // filter tag, where an empty filter tag accepts any tag. Example: tags {A, B}, section
            // B, empty filter tag and search, favouritesOnly false returns true on B.
            foreach (String servertag in server.Tags)
            {
                if (servertag == FilteringOptions.tag || FilteringOptions.tag.Equals(""))
                {
                    if (servertag == sectiontag)
                    {
                        // The name is lowercased but the search text is used as stored, and an
                        // empty search matches every name.
                        if (server.Name.ToLower().Contains(FilteringOptions.search))
                        {
                            if (FilteringOptions.favoritesOnly)
                            {
                                if (server.IsFavourite)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
