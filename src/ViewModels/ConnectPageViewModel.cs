using ValraTo.Extensions;
using ValraTo.Models;
using ValraTo.Resources;
using ValraTo.VPN;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ValraTo.ViewModels
{
    class ConnectPageViewModel : INotify
    {
        private VPNConnectionWrapper connection;
        private string pingTime;
        private string waitMessage;
        private string tryMessage;
        private DateTime connectedSince;
        private Timer clock;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public ConnectionStates ConnectionState => connection.ConnectionState;

        public string ConnectionTimer => ConnectionState == ConnectionStates.Connected ? (DateTime.Now - connectedSince).ToString(@"hh\:mm\:ss") : "";

        public Server SelectedServer
        {
            get { return SettingsHelper.CurrentServer; }
            set
            {
                SettingsHelper.CurrentServer = value;
                OnPropertyChanged();
            }
        }

        public string PingTime
        {
            get { return pingTime; }
            set
            {
                pingTime = value;
                OnPropertyChanged();
            }
        }

        public string WaitMessage
        {
            get { return waitMessage; }
            set
            {
                waitMessage = value;
                OnPropertyChanged();
            }
        }

        public string TryMessage
        {
            get { return tryMessage; }
            set
            {
                tryMessage = value;
                OnPropertyChanged();
            }
        }

        public bool QuickLaunchEnabled => SettingsHelper.QuickLaunchEnabled;

        public VerticalAlignment ButtonPosition => QuickLaunchEnabled ? VerticalAlignment.Top : VerticalAlignment.Center;

        public string App1
        {
            get { return SettingsHelper.App1; }
            set { SettingsHelper.App1 = value; OnPropertyChanged(); }
        }

        public string App2
        {
            get { return SettingsHelper.App2; }
            set { SettingsHelper.App2 = value; OnPropertyChanged(); }
        }

        public string App3
        {
            get { return SettingsHelper.App3; }
            set { SettingsHelper.App3 = value; OnPropertyChanged(); }
        }

        public string App4
        {
            get { return SettingsHelper.App4; }
            set { SettingsHelper.App4 = value; OnPropertyChanged(); }
        }

        public string App5
        {
            get { return SettingsHelper.App5; }
            set { SettingsHelper.App5 = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public ConnectPageViewModel(VPNConnectionWrapper connection)
        {
            this.connection = connection;
            clock = new Timer(_ => OnPropertyChanged("ConnectionTimer"));
            connection.StateChanged += (ConnectionStates state) =>
            {
                if (state == ConnectionStates.Connected)
                {
                    connectedSince = DateTime.Now;
                    clock.Change(0, 1000);
                }
                else
                {
                    clock.Change(Timeout.Infinite, Timeout.Infinite);
                }
                OnPropertyChanged("ConnectionState");
                OnPropertyChanged("ConnectionTimer");
            };
        }

        public void ConnectPressed(bool userInitiated)
        {
            connection.isUserInitiated = userInitiated;
            if (connection.ConnectionState == ConnectionStates.Disconnected || connection.ConnectionState == ConnectionStates.Error)
            {
                AppCoordinator.DebugOutput("Connect pressed");
                connection.userObjective = ConnectionStates.Connected;
                Task.Run(() => connection.Connect(true));
            }
            else
            {
                AppCoordinator.DebugOutput("Disconnect pressed");
                connection.userObjective = ConnectionStates.Disconnected;
                Task.Run(() => connection.Disconnect());
            }
        }
    }
}
