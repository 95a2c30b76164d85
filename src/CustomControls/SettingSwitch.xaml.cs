/*
 * Holds a setting's title, optional description and hint, and its on/off value as dependency
 * properties for the switch's markup. Title, Description and State bind two-way by default, so a
 * toggle in the markup is written back to the bound setting without the binding asking for it.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace ValraTo.CustomControls
{
    /// <summary>
    /// Interaction logic for SettingSwitch.xaml
    /// </summary>
    public partial class SettingSwitch : UserControl
    {
        #region Properties
        public static readonly DependencyProperty title = DependencyProperty.Register("Title", typeof(string), typeof(SettingSwitch), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty description = DependencyProperty.Register("Description", typeof(string), typeof(SettingSwitch), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty state = DependencyProperty.Register("State", typeof(Boolean), typeof(SettingSwitch), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Unlike the others, Hint defaults to null and binds one-way unless a binding asks
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty hint= DependencyProperty.Register("Hint", typeof(string), typeof(SettingSwitch), new FrameworkPropertyMetadata(null));
        #endregion
        #region Properties
        public string Hint
        {
            get
            {
                return (string)this.GetValue(hint);
            }
            set
            {
                this.SetValue(hint, value);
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

        public Boolean State { get {
                return (bool)this.GetValue(state);
            }
            set
            {
                this.SetValue(state, value);
            }
        }
        public string Description
        {
            get
            {
                return (string)this.GetValue(description);
            }
            set
            {
                this.SetValue(description, value);
            }
        }

        /// <summary>
        /// Collapsed when Description is null or empty, visible otherwise. It is worked out on read
        /// and the class raises no change notice for it, so a later Description change is not
        /// pushed to bindings on this property.
        /// </summary>
        public Visibility DescriptionVisibility
        {
            get
            {
                if (Description==null || Description.Length == 0) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        #endregion
        public SettingSwitch()
        {
            this.InitializeComponent();
        }
    }
}
