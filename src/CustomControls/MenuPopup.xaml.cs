using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ValraTo.Resources;

namespace ValraTo.CustomControls
{
    public partial class MenuPopup : UserControl
    {
        private Action<bool, int> submitClicked;

        public MenuPopup(bool showfavoritesonly, List<string> tags, int currenttag, Action<bool, int> submitClicked)
        {
            InitializeComponent();
            FlowDirection = SettingsHelper.Pagedirection;
            this.submitClicked = submitClicked;
            allServersRadio.IsChecked = !showfavoritesonly;
            favoritesRadio.IsChecked = showfavoritesonly;
            // Index 0 is "all categories", so list index n is tags[n - 1]: the one-based tag.
            categoriesList.Items.Add(StaticStrings.FILTER_ALL_CATEGORIES);
            foreach (string tag in tags)
                categoriesList.Items.Add(tag);
            categoriesList.SelectedIndex = currenttag;
        }

        private void RemoveFromParent()
        {
            ((Grid)this.Parent).Children.Remove(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveFromParent();
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            if (submitClicked != null)
                submitClicked(favoritesRadio.IsChecked == true, Math.Max(categoriesList.SelectedIndex, 0));
            RemoveFromParent();
        }
    }
}
