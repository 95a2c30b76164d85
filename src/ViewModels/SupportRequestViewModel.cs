using ValraTo.Extensions;
using ValraTo.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValraTo.ViewModels
{
    class SupportRequestViewModel : INotify
    {
        private string subject = "";
        private string body = "";
        private bool attachLog;
        private bool reportSubmitOngoing;
        public string attachedImage = "";

        public StaticStrings AppStrings => StaticStrings.GetInstance(this);

        public string Subject
        {
            get
            {
                return this.subject;
            }
            set
            {
                this.subject = value;
                this.OnPropertyChanged(nameof(Subject));
            }
        }

        public string Body
        {
            get
            {
                return this.body;
            }
            set
            {
                this.body = value;
                this.OnPropertyChanged(nameof(Body));
            }
        }

        public bool AttachLog
        {
            get
            {
                return this.attachLog;
            }
            set
            {
                this.attachLog = value;
                this.OnPropertyChanged(nameof(AttachLog));
            }
        }

        public string AttachedImage
        {
            get
            {
                return this.attachedImage;
            }
            set
            {
                this.attachedImage = value;
                this.OnPropertyChanged(nameof(AttachedImage));
            }
        }

        public bool ReportSubmitOngoing
        {
            get
            {
                return this.reportSubmitOngoing;
            }
            set
            {
                this.reportSubmitOngoing = value;
                this.OnPropertyChanged(nameof(ReportSubmitOngoing));
                this.OnPropertyChanged(nameof(SubmitEnabled));
            }
        }

        public bool SubmitEnabled => !this.reportSubmitOngoing;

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
