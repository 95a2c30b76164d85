using ValraTo.Extensions;
using ValraTo.Networking;
using ValraTo.Resources;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ValraTo.ViewModels
{
    class ChangePasswordViewModel : INotify
    {
        public event Action<string> OnPasswordSave;
        public event Action<string> OnFailedPasswordSave;
        private string currentPassword = "";
        private string newPassword = "";
        private string confirmPassword = "";

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public string CurrentPassword
        {
            get
            {
                return this.currentPassword;
            }
            set
            {
                this.currentPassword = value;
                this.OnPropertyChanged(nameof(CurrentPassword));
            }
        }

        public string NewPassword
        {
            get
            {
                return this.newPassword;
            }
            set
            {
                this.newPassword = value;
                this.OnPropertyChanged(nameof(NewPassword));
                this.OnPropertyChanged(nameof(IsPasswordConfirmValid));
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return this.confirmPassword;
            }
            set
            {
                this.confirmPassword = value;
                this.OnPropertyChanged(nameof(ConfirmPassword));
                this.OnPropertyChanged(nameof(IsPasswordConfirmValid));
            }
        }

        // What FieldsBorderColorConverter reads for the confirmation field: 0 empty, 1 valid, 2 not.
        public int IsPasswordConfirmValid
        {
            get
            {
                if (this.confirmPassword.Length == 0)
                    return 0;
                return this.confirmPassword == this.newPassword && Validator.IsPasswordValid(this.confirmPassword) ? 1 : 2;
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

        public async void SavePasswordClickedAsync()
        {
            if (IsPasswordConfirmValid != 1)
            {
                OnFailedPasswordSave(StaticStrings.PASSWORD_SAVE_FAILED);
                return;
            }
            string current = this.currentPassword, changed = this.newPassword;
            string result = await Task.Run(() => ApiManager.ChangePassword(current, changed));
            if (result == "")
            {
                OnPasswordSave(StaticStrings.PASSWORD_SAVE_SUCCESS);
            }
            else
            {
                AppCoordinator.DebugOutput("Password change failed: " + result);
                OnFailedPasswordSave(result);
            }
        }
    }
}
