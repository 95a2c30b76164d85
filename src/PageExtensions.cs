/*
 * Places overlay controls (alerts, a connection-failure alert, location menu popups) on a page or
 * window. Each method builds the control from its arguments and appends it to the children of the
 * element named contentGrid, where later children draw above earlier ones.
 */
using ValraTo.CustomControls;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ValraTo
{
    /// <summary>
    ///     Provides additional ShowAlert method to the <see cref="Page" /> class to show an alert overlay.
    /// </summary>
    public static class PageExtensions
    {
        public static void ShowAlert(this object page, string message, bool showLink = false, System.Action submitClicked = null, System.Action cancelClicked = null, string OKText = "Ok", string CancelText = "Cancel", bool showCancel = false, bool showIcon = true)
        {
            var alert = new AlertView(message, showLink, OKText, CancelText, showCancel, showIcon, false, submitClicked, cancelClicked);

            // Only direct subclasses of Window match; any other object is cast to Page, which
            // throws for anything else. Either way contentGrid must exist and be a Grid, since
            // FindName returns null when no element has that name.
            if(page.GetType().BaseType.FullName == "System.Windows.Window")
            {
                var container = (Grid)((System.Windows.Window)page).FindName("contentGrid");
                container.Children.Add(alert);
            }
            else
            {
                var container = (Grid)((Page)page).FindName("contentGrid");
                container.Children.Add(alert);
            }
        }

        public static void ShowConnectFailedAlert(this object page, string message, System.Action<bool> goLocationClicked = null, System.Action<bool> goProtocolClicked = null)
        {
            var alert = new ConnectionFailedAlert(message, goLocationClicked, goProtocolClicked);
            if (page.GetType().BaseType.FullName == "System.Windows.Window")
            {
                var container = (Grid)((System.Windows.Window)page).FindName("contentGrid");
                container.Children.Add(alert);
            }
            else
            {
                var container = (Grid)((Page)page).FindName("contentGrid");
                container.Children.Add(alert);
            }
        }

        public static void ShowMenuPopup(this object page, bool showfavoritesonly, List<string> tags, int currenttag, System.Action<bool, int> submitClicked)
        {
            // Chosen by class name: MiniSelectLocationPage gets the full-screen popup and every
            // other page gets the regular one; both branches treat the object as a Page.
            if (page.GetType().Name == "MiniSelectLocationPage")
            {
                var alert = new FullScreenMenuPopup(showfavoritesonly, tags, currenttag, submitClicked);

                var container = (Grid)((Page)page).FindName("contentGrid");
                container.Children.Add(alert);
            }
            else
            {
                var alert = new MenuPopup(showfavoritesonly, tags, currenttag, submitClicked);

                var container = (Grid)((Page)page).FindName("contentGrid");
                container.Children.Add(alert);
            }

        }
    }
}
