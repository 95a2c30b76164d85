/*
 * Code-behind for the sign-in page. It forwards sign-in clicks and the Enter key to the
 * LoginViewModel held in DataContext, raises events for sign-up and forgotten password, and keeps
 * the password fields and the view model in step.
 */
using ValraTo.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValraTo
{
    /// <summary>
    ///     Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage : Page
    {
        /// <summary>
        /// Holds the spinner of the most recently constructed LoginPage, so spinnerLoadedTrigger
        /// can re-raise its Loaded event without an instance.
        /// </summary>
        private static Image spinnerStatic;
        public event System.Action OnSignUpClicked;
        public event System.Action OnForgotPasswordClicked;

        LoginViewModel viewModel => (LoginViewModel)this.DataContext;

        public LoginPage()
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
            spinnerStatic = spinnerImage;
        }

        public static void spinnerLoadedTrigger()
        {
            spinnerStatic.RaiseEvent(new RoutedEventArgs(FrameworkElement.LoadedEvent, spinnerStatic)); 
        }

        private void SignUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Invoke throws when no handler is attached, so the host must subscribe before the
            // page is used.
            OnSignUpClicked.Invoke();
        }

        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            AppCoordinator.DebugOutput("Begin user initiated sign in");
            viewModel.SignInClickedAsync();
        }

        private void ForgotPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            OnForgotPasswordClicked.Invoke();
        }

        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender.GetType().Name == "TextBox")
            {
                // Setting Password raises PasswordChanged again with the PasswordBox as sender;
                // this inequality check stops a loop, though handlePasswordChange then runs a
                // second time.
                if (passwordTextBox.Password != ((TextBox)sender).Text)
                {
                    passwordTextBox.Password = ((TextBox)sender).Text;
                }
                viewModel.handlePasswordChange(((TextBox)sender).Text);
            }
            else
            {
                if (passwordTextBox.Password != ((PasswordBox)sender).Password)
                {
                    passwordTextBox.Password = ((PasswordBox)sender).Password;
                }
                viewModel.handlePasswordChange(((PasswordBox)sender).Password);
            }
        }

        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter signs in only while the button is enabled, matching what a click would
                // allow.
                if (signInButton.IsEnabled)
                {
                    viewModel.SignInClickedAsync();
                }
            }
        }

        private void spinnerImage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
