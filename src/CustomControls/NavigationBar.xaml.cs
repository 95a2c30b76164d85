/*
 * Shows a page header with a title and back and next captions, all held in dependency properties,
 * and turns the two button clicks into BackButtonClicked and NextButtonClicked events. The control
 * is its own DataContext, so its markup binds straight to these members. ArrowSource holds the
 * back-arrow image path, picked from SettingsHelper.Pagedirection once in the constructor and
 * again whenever OnPropertyChanged is called for AppStrings while a PropertyChanged handler is
 * attached.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ValraTo.Resources;
using ValraTo.Extensions;

namespace ValraTo.CustomControls
{
	/// <summary>
	/// Interaction logic for NavigationBar.xaml
	/// </summary>
	public partial class NavigationBar : UserControl, INotify, INotifyPropertyChanged
	{
        #region Dependency Properties
        /// <summary>
        /// AffectsRender makes a new value re-render the control; all three captions default to an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty title = DependencyProperty.Register("Title", typeof(string), typeof(NavigationBar), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty backButtonTitle = DependencyProperty.Register("BackButtonTitle", typeof(string), typeof(NavigationBar), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty nextButtonTitle = DependencyProperty.Register("NextButtonTitle", typeof(string), typeof(NavigationBar), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));
        public event EventHandler BackButtonClicked;
        public event EventHandler NextButtonClicked;
        public string ArrowSource
        {
            get { return this.GetValue(arrowSource).ToString(); }
            set { this.SetValue(arrowSource, value); OnPropertyChanged(); }
        }
        /// <summary>
        /// Defaults to the left arrow, which suits left-to-right pages; the constructor swaps it
        /// only for right-to-left.
        /// </summary>
        public static readonly DependencyProperty arrowSource = DependencyProperty.Register("ArrowSource", typeof(string), typeof(NavigationBar), new FrameworkPropertyMetadata("../Images/Application/LeftArrowWhite.png", FrameworkPropertyMetadataOptions.AffectsRender));
        
        // We need PropertyChanged for actually changing ArrowSource dynamically
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing unless a PropertyChanged handler is attached. For AppStrings it first picks
        /// the arrow for the current page direction. Setting ArrowSource re-enters this method
        /// under its own name, so listeners get the ArrowSource notice before the AppStrings one.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                if (property == "AppStrings")
                {
                    if (SettingsHelper.Pagedirection == FlowDirection.LeftToRight) ArrowSource = "../Images/Application/LeftArrowWhite.png";
                    else ArrowSource = "../Images/Application/RightArrowWhite.png";
                }
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        #region Properties
        public StaticStrings AppStrings
        {
            get
            {
                return StaticStrings.GetInstance(this);
            }
        }

        public string Title
        {
			get
			{
                return (string)this.GetValue(title);
			}
			set
			{
				this.SetValue(title, value);
			}
		 }

		public string NextButtonTitle
		{
			get
			{
                return (string)this.GetValue(nextButtonTitle);

			}
			set
			{
				this.SetValue(nextButtonTitle, value);
			}
		 }

		public Visibility NextButtonVisible
		{
			get
			{
				// Worked out from the next caption on each read: an empty caption collapses the
				// button. No change notice is raised for it, so it only reflects the caption at
				// the moment a binding reads it.
				return this.GetValue(nextButtonTitle).ToString() != string.Empty ? Visibility.Visible : Visibility.Collapsed;

			}
		 }

		public string BackButtonTitle
		{
			get
			{
                return this.GetValue(backButtonTitle).ToString();
			}
			set
			{
				this.SetValue(backButtonTitle, value);
			 }
		}
        #endregion

        public NavigationBar()
		{
			this.InitializeComponent();
			// Bindings in the markup resolve against this control's own properties.
			this.DataContext = this;
			// No handler can be attached yet, so this assignment raises no PropertyChanged.
			if (SettingsHelper.Pagedirection == FlowDirection.RightToLeft) ArrowSource = "../Images/Application/RightArrowWhite.png";
		}
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Raised with this control as sender and EventArgs.Empty; with no subscriber the click
            // is ignored.
            if (this.BackButtonClicked != null)
            {
                this.BackButtonClicked(this, EventArgs.Empty);
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NextButtonClicked != null)
            {
                this.NextButtonClicked(this, EventArgs.Empty);
            }
        }
    }
}
