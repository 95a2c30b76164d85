using ValraTo.ViewModels;
using System;
using System.Windows;
using System.Windows.Media;

namespace ValraTo.Views
{
    public partial class MiniView : Window
    {
        private ConnectPageViewModel viewModel => (ConnectPageViewModel)DataContext;

        public event Action OnSettingsClicked;
        public event Action OnLocationClicked;
        public event Action OnOpenMainAppClicked;

        public MiniView()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
        }

        public void setClick(int x, int y)
        {
            //// the click is in screen pixels; place the window beside it, inside the work area
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            Rect area = SystemParameters.WorkArea;
            Left = Math.Max(area.Left, Math.Min(x / dpi.DpiScaleX - Width / 2, area.Right - Width));
            Top = Math.Max(area.Top, Math.Min(y / dpi.DpiScaleY - Height, area.Bottom - Height));
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e) => OnSettingsClicked?.Invoke();

        private void LocationButton_Click(object sender, RoutedEventArgs e) => OnLocationClicked?.Invoke();

        private void OpenMainAppButton_Click(object sender, RoutedEventArgs e) => OnOpenMainAppClicked?.Invoke();

        private void ConnectButton_OnClick(object sender, EventArgs e) => viewModel.ConnectPressed(true);
    }
}
