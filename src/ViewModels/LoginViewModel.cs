/*
 * Holds the sign-in form state for binding. Setting Email or Password reruns the matching
 * Validator check and stores the result in IsEmailValid or IsPasswordValid, and each of those
 * raises its own change notification. A Password change also notifies PasswordChar, whose value is
 * worked out from the current password. SignInClickedAsync sets IsSigningIn, then hands the
 * credential check to ApiManager on a thread-pool task.
 */
using ValraTo.Extensions;
using ValraTo.Networking;
using ValraTo.Resources;
using ValraTo.Views;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class LoginViewModel : INotify
    {
        public event Action OnSignedIn;
        public event Action<string> OnFailedSignIn;
        private bool showPassword;
        private string email;
        private string password;
        private string passwordChar = "●";
        private bool isSigningIn;
        private bool isEmailValid;
        private bool isPasswordValid;

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public string PasswordChar
        {
            get
            {
                // The getter ignores the stored passwordChar and works from Password instead:
                // "abc" gives a bullet, while "   " or no password yet gives a space.
                if ((this.Password ?? "").Trim().Length > 0)
                    return "●";
                else
                    return " ";
            }
            set
            {
                this.passwordChar = value;
                this.OnPropertyChanged(nameof(PasswordChar));
            }
        }

        public bool ShowPassword
        {
            get
            {
                return this.showPassword;
            }
            set
            {
                this.showPassword = value;
                this.OnPropertyChanged("ShowPassword");
                // Notifies PasswordChar as well, so a bound view re-reads the mask character
                // whenever visibility is toggled.
                this.OnPropertyChanged("PasswordChar");
            }
        }

        public void handlePasswordChange(string password)
        {
            // Goes through the Password setter, so validation and both notifications run.
            this.Password = password;
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
                IsEmailValid = Validator.IsEmailValid(value);
                this.OnPropertyChanged(nameof(Email));
            }
        }

        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
                // Validation runs before the notifications, so listeners of Password already see
                // the updated IsPasswordValid.
                IsPasswordValid = Validator.IsPasswordValid(value);
                this.OnPropertyChanged(nameof(Password));
                this.OnPropertyChanged(nameof(PasswordChar));
            }
        }

        public bool IsSigningIn
        {
            get
            {
                return this.isSigningIn;
            }
            set
            {
                this.isSigningIn = value;
                this.OnPropertyChanged("IsSigningIn");
            }
        }

        public bool IsEmailValid
        {
            get
            {
                return this.isEmailValid;
            }
            set
            {
                this.isEmailValid = value;
                this.OnPropertyChanged("IsEmailValid");
            }
        }

        public bool IsPasswordValid
        {
            get
            {
                return this.isPasswordValid;
            }
            set
            {
                this.isPasswordValid = value;
                this.OnPropertyChanged("IsPasswordValid");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            // CallerMemberName supplies the caller's name when no property is given, and nothing
            // is raised while there are no subscribers.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        public LoginViewModel()
        {
        }

        public async void SignInClickedAsync()
        {
            // Set on the calling thread before the task starts, so the form shows the pending
            // state at once. The task is not awaited, so the method returns before CheckLogin
            // finishes, and IsSigningIn is not reset here.
            IsSigningIn = true;
            Task.Run(() =>
            {
                ApiManager.CheckLogin(this.Email, this.Password);
            });
        }




    }
}
