/*
 * Two-way binding between an ApplicationSource value and a group of radio buttons, one per source,
 * each naming its source in the converter parameter. Convert checks a button only when the bound
 * value equals that button's source, and ConvertBack turns a checked button back into its source.
 */
using ValraTo.CustomControls;
using System;
using System.Windows.Data;

namespace ValraTo.Converters
{
    public class ApplicationSourceRadioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a string or null, because the cast throws for any other type.
            switch ((string)parameter)
            {
                case "Common":
                    if ((ApplicationSource)value == ApplicationSource.Common)
                    {
                        return true;
                    }
                    break;
                case "Running":
                    if ((ApplicationSource)value == ApplicationSource.Running)
                    {
                        return true;
                    }
                break;
                case "Recent":
                    if ((ApplicationSource)value == ApplicationSource.Recent)
                    {
                        return true;
                    }
                break;
            }
            // Reached for an unknown parameter or a different source, which leaves the button
            // unchecked.
            return false;
        }

        public object  ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((string)parameter)
            {
                case "Common":
                    if ((bool)value)
                    {
                        return ApplicationSource.Common;
                    }
                    break;
                case "Recent":
                    if ((bool)value)
                    {
                        return ApplicationSource.Recent;
                    }
                break;
                case "Running":
                    if ((bool)value)
                    {
                        return ApplicationSource.Running;
                    }
                break;
            }
            // Unchecking a button, or passing an unknown parameter, yields null rather than a
            // source.
            return null;
        }
    }
}
