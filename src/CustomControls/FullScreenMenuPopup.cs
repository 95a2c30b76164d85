using System;
using System.Collections.Generic;
using System.Windows;

namespace ValraTo.CustomControls
{
    public class FullScreenMenuPopup : MenuPopup
    {
        public FullScreenMenuPopup(bool showfavoritesonly, List<string> tags, int currenttag, Action<bool, int> submitClicked)
            : base(showfavoritesonly, tags, currenttag, submitClicked)
        {
            popupBorder.MaxWidth = double.PositiveInfinity;
            popupBorder.CornerRadius = new CornerRadius(0);
            popupBorder.HorizontalAlignment = HorizontalAlignment.Stretch;
            popupBorder.VerticalAlignment = VerticalAlignment.Stretch;
        }
    }
}
