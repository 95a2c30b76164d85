using ValraTo.Extensions;
using ValraTo.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class AccountViewModel : INotify
    {
        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public string Email => SettingsHelper.Email;

        public string Plan => SettingsHelper.Plan;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public AccountViewModel()
        {
            // The plan is fetched after the profile, so a new plan also means a new e-mail.
            SettingsHelper.OnPlanChange += (string plan) =>
            {
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(Plan));
            };
        }
    }
}
