using ValraTo.Extensions;
using ValraTo.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class AboutViewModel : INotify
    {
        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public string AboutText => StaticStrings.ABOUT_TEXT.Replace("{b}", "\n");

        public string PhoneNumber => StaticStrings.PHONE_NUMBER;

        public string GetVersion => StaticStrings.CURRENT_APPLICATION_VERSION + " " + App.GetVersionString();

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
