/*
 * Where the bypass control draws its application list: common, recent or running.
 */
using ValraTo.Extensions;
using ValraTo.Models;
using ValraTo.Resources;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.CustomControls
{
    public enum ApplicationSource { Common, Recent, Running }

    public partial class ApplicationSelect : UserControl, INotify
    {
        private readonly Action<ObservableCollection<TunnelApplication>> submitted;
        private ApplicationSource source = ApplicationSource.Common;
        private ObservableCollection<TunnelApplication> applications;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public ObservableCollection<TunnelApplication> Applications
        {
            get { return applications; }
            set
            {
                applications = value;
                OnPropertyChanged("Applications");
            }
        }

        // The radio converter hands back null for the radio being unchecked: nullable so that null is ignored.
        public ApplicationSource? Source
        {
            get { return source; }
            set
            {
                if (value == null) return;
                source = value.Value;
                Applications = LoadApplications(source);
                OnPropertyChanged("Source");
            }
        }

        public ApplicationSelect(Action<ObservableCollection<TunnelApplication>> submitted)
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
            this.submitted = submitted;
            DataContext = this;
            Applications = LoadApplications(source);
        }

        // Common: the installed browsers; Recent: the programs Windows' compatibility assistant saw run; Running: the processes.
        private static ObservableCollection<TunnelApplication> LoadApplications(ApplicationSource source)
        {
            List<string> paths = new List<string>();
            if (source == ApplicationSource.Common)
            {
                foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
                    using (RegistryKey clients = root.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet"))
                        if (clients != null)
                            foreach (string name in clients.GetSubKeyNames())
                                using (RegistryKey command = clients.OpenSubKey(name + @"\shell\open\command"))
                                    if (command != null && command.GetValue("") is string line)
                                        paths.Add(line.StartsWith("\"") ? line.Split('"')[1] : line.Trim());
            }
            else if (source == ApplicationSource.Recent)
            {
                using (RegistryKey store = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Compatibility Assistant\Store"))
                    if (store != null)
                        paths.AddRange(store.GetValueNames().Where(p => p.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)));
            }
            else
            {
                foreach (Process process in Process.GetProcesses())
                    try { paths.Add(process.MainModule.FileName); } catch { }
            }
            List<TunnelApplication> list = new List<TunnelApplication>();
            foreach (string path in paths.Distinct(StringComparer.OrdinalIgnoreCase).Where(File.Exists))
            {
                TunnelApplication app = MakeApplication(path);
                if (app != null) list.Add(app);
            }
            return new ObservableCollection<TunnelApplication>(list.OrderBy(a => a.Name));
        }

        private static TunnelApplication MakeApplication(string path)
        {
            try
            {
                string name = FileVersionInfo.GetVersionInfo(path).FileDescription;
                if (string.IsNullOrEmpty(name) || name.Length > 32) name = Path.GetFileName(path);
                return new TunnelApplication(name, path, SettingsHelper.BitmapToImageSource(SettingsHelper.IconFromFilePath(path).ToBitmap()));
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("ApplicationSelect " + path + ": " + ex.Message);
                return null;
            }
        }

        private void RemoveFromParent()
        {
            ((Grid)this.Parent).Children.Remove(this);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "*.exe|*.exe" };
            if (dialog.ShowDialog() != true) return;
            TunnelApplication app = MakeApplication(dialog.FileName);
            if (app == null) return;
            Applications.Add(app);
            applicationsList.SelectedItems.Add(app);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            submitted(new ObservableCollection<TunnelApplication>(applicationsList.SelectedItems.Cast<TunnelApplication>()));
            RemoveFromParent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) => RemoveFromParent();

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

}
