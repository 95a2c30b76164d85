using ValraTo.Extensions;
using ValraTo.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class SettingsViewModel : INotify
    {
        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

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
