using ValraTo.Extensions;
using ValraTo.Resources;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ValraTo
{
    public partial class WelcomeWindow : Window, INotify
    {
        private double loadPercentage = 0;

        public event Action OnSignInClicked;
        public event Action OnSignUpClicked;
        public event Action OnShowAboutClicked;
        public event Action<CancelEventArgs> OnWindowClosing;
        public event Action OnVisibilityChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public Window ApplicationWindow => this;

        public double LoadPercentage
        {
            get { return loadPercentage; }
            set
            {
                loadPercentage = value;
                OnPropertyChanged();
            }
        }

        public WelcomeWindow()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
            DataContext = this;
        }

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public void ButtonsDisplay(bool show)
        {
            buttonsPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            loader.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        private void SignInButton_Click(object sender, RoutedEventArgs e) => OnSignInClicked?.Invoke();

        private void SignUpButton_Click(object sender, RoutedEventArgs e) => OnSignUpClicked?.Invoke();

        private void AboutButton_Click(object sender, RoutedEventArgs e) => OnShowAboutClicked?.Invoke();

        private void Window_Closing(object sender, CancelEventArgs e) => OnWindowClosing?.Invoke(e);

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) => OnVisibilityChanged?.Invoke();
    }
}
