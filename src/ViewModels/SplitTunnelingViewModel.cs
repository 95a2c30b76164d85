/*
 * Exposes the split-tunnelling settings for binding. InvertedMode and SplitTunnelingEnabled read
 * and write SettingsHelper directly, and Applications holds a reference to
 * SettingsHelper.Applications, so adding and removing here changes that shared collection.
 * AddApplication places an ApplicationSelect control in the page. When the user submits from it,
 * ApplicationListSubmitted appends apps whose path is not listed yet. RemoveApplication drops the
 * entries that match the given items by path.
 */
using ValraTo.CustomControls;
using ValraTo.Extensions;
using ValraTo.Models;
using ValraTo.Resources;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class SplitTunnelingViewModel : INotify
    {
        public event Action OnInvertedChanged;
        private ObservableCollection<TunnelApplication> applications;

        public ObservableCollection<TunnelApplication> Applications
        {
            get
            {
                return this.applications;
            }
            set
            {
                this.applications = value;
                this.OnPropertyChanged("Applications");
            }
        }
        public string ArrowSource
        {
            get
            {
                // Chooses the arrow image by page flow direction and is re-read whenever the
                // strings change (see OnPropertyChanged).
                if (SettingsHelper.Pagedirection == FlowDirection.LeftToRight)
                    return "../Images/Application/LeftArrowWhite.png";
                else
                    return "../Images/Application/RightArrowWhite.png";
            }
        }
        public StaticStrings AppStrings => StaticStrings.GetInstance(this);
        public bool InvertedMode
        {
            get
            {
                return SettingsHelper.SplitFilteringType;
            }
            set
            {
                SettingsHelper.SplitFilteringType = value;
                // OnInvertedChanged is raised after the setting is stored and before the property
                // notification.
                if(this.OnInvertedChanged != null)
                    this.OnInvertedChanged();
                this.OnPropertyChanged("InvertedMode");
            }
        }
        public bool SplitTunnelingEnabled
        {
            get
            {
                return SettingsHelper.SplitTunnelingEnabled;
            }
            set
            {
                SettingsHelper.SplitTunnelingEnabled = value;
                this.OnPropertyChanged("SplitTunnelingEnabled");
            }
        }

        public void RemoveApplication(System.Collections.IList collection)
        {
            // Matches are collected first and removed afterwards, because removing from
            // Applications while enumerating it would throw. Paths are compared exactly, whereas
            // ApplicationListSubmitted ignores case.
            List<TunnelApplication> taken = new List<TunnelApplication>();
            foreach (var item in collection)
            {
                var casteditem = (TunnelApplication)item;
                foreach (TunnelApplication app in this.Applications)
                {
                    if(app.Path == casteditem.Path)
                    {
                        taken.Add(app);
                        break;
                    }
                }
            }
            foreach (TunnelApplication app in taken)
                this.Applications.Remove(app);
        }

        public void AddApplication(Page page)
        {
            ApplicationSelect selectpage = new ApplicationSelect(ApplicationListSubmitted);

            // The page must contain an element named contentGrid that is a Grid.
            var contentgrid = (Grid)page.FindName("contentGrid");
            contentgrid.Children.Add(selectpage);
        }

        //Called when users gets a new application list from the select app control
        // this just adds applications that are not in the list
        private void ApplicationListSubmitted(ObservableCollection<TunnelApplication> newlist)
        {
            foreach (TunnelApplication app in newlist)
            {
                bool add = true;
                // Applications is checked again for each app, so duplicate paths inside newlist
                // itself are added only once.
                foreach (TunnelApplication appl in this.Applications)
                {
                    if (appl.Path.ToLower() == app.Path.ToLower())
                    {
                        add = false;
                        break;
                    }
                }
                if (add)
                    this.Applications.Add(app);
            }
        }


        public SplitTunnelingViewModel()
        {
            // Values are written back through the setters, so the same settings are stored again.
            // No handlers are attached yet at this point.
            this.Applications = SettingsHelper.Applications;
            this.InvertedMode = SettingsHelper.SplitFilteringType;
            this.SplitTunnelingEnabled = SettingsHelper.SplitTunnelingEnabled;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                if(property == nameof(AppStrings))
                {
                    // When the strings change, ArrowSource is notified too, so the arrow image is
                    // re-read along with them.
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ArrowSource)));
                }
                
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
