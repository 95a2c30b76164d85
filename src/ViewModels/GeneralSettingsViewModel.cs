using ValraTo.Extensions;
using ValraTo.Models;
using ValraTo.Resources;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ValraTo.ViewModels
{
    class GeneralSettingsViewModel : INotify
    {
        public bool promptsResetBox = false;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public bool StartWithWindows
        {
            get { return SettingsHelper.StartWithWindows; }
            set
            {
                SettingsHelper.StartWithWindows = value;
                this.OnPropertyChanged("StartWithWindows");
            }
        }

        public bool ConnectOnStart
        {
            get { return SettingsHelper.ConnectOnStart; }
            set
            {
                SettingsHelper.ConnectOnStart = value;
                this.OnPropertyChanged("ConnectOnStart");
            }
        }

        public bool MinimizeOnExit
        {
            get { return SettingsHelper.MinimizeOnExit; }
            set
            {
                SettingsHelper.MinimizeOnExit = value;
                this.OnPropertyChanged("MinimizeOnExit");
            }
        }

        public bool AutoConnectOnServerSelect
        {
            get { return SettingsHelper.AutoConnectOnServerSelect; }
            set
            {
                SettingsHelper.AutoConnectOnServerSelect = value;
                this.OnPropertyChanged("AutoConnectOnServerSelect");
            }
        }

        public bool QuickLaunchEnabled
        {
            get { return SettingsHelper.QuickLaunchEnabled; }
            set
            {
                SettingsHelper.QuickLaunchEnabled = value;
                this.OnPropertyChanged("QuickLaunchEnabled");
            }
        }

        // The prompt setters raise SettingsHelper.OnPromptChanged, on which AppCoordinator notifies these names
        // and closes the reset box once every prompt is on again.
        public bool PromptOnServerSelect
        {
            get { return SettingsHelper.PromptOnServerSelect; }
            set
            {
                SettingsHelper.PromptOnServerSelect = value;
                this.OnPropertyChanged("ShowPromptsResetBox");
            }
        }

        public bool PromptOnFailedAttempts
        {
            get { return SettingsHelper.PromptOnFailedAttempts; }
            set
            {
                SettingsHelper.PromptOnFailedAttempts = value;
                this.OnPropertyChanged("ShowPromptsResetBox");
            }
        }

        public bool PromptOnExit
        {
            get { return SettingsHelper.PromptOnExit; }
            set
            {
                SettingsHelper.PromptOnExit = value;
                this.OnPropertyChanged("ShowPromptsResetBox");
            }
        }

        // The reset box lists only the prompts that were turned off; the button shows while any is.
        public Visibility ShowPromptOnServerSelect => PromptOnServerSelect ? Visibility.Collapsed : Visibility.Visible;

        public Visibility ShowPromptOnFailedAttempts => PromptOnFailedAttempts ? Visibility.Collapsed : Visibility.Visible;

        public Visibility ShowPromptOnExit => PromptOnExit ? Visibility.Collapsed : Visibility.Visible;

        public Visibility ShowPromptsResetButton => PromptOnServerSelect && PromptOnFailedAttempts && PromptOnExit ? Visibility.Collapsed : Visibility.Visible;

        public Visibility ShowPromptsResetBox => promptsResetBox ? Visibility.Visible : Visibility.Collapsed;

        public ObservableCollection<Language> Languages => SettingsHelper.GetLanguages();

        public string SelectedLanguage
        {
            get { return SettingsHelper.CurrentLanguage; }
            set
            {
                SettingsHelper.SetLanguage(value);
                this.OnPropertyChanged("SelectedLanguage");
            }
        }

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
