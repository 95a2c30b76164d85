/*
 * Picks a border brush from the application resources to show a field's validation state: blue
 * when undecided, red when invalid, green when valid. The IsPasswordConfirmValid parameter takes a
 * precomputed int code. Every other parameter takes the field text and checks it with Validator.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ValraTo.Converters
{
    public class FieldsBorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((string)parameter == "IsPasswordConfirmValid")
            {
                // Here the value must be a boxed int. Code 1 gives green, 2 gives red, and any
                // other code gives blue.
                switch ((int)value)
                {
                    case 1:
                        return Application.Current.Resources["BVGreen"] as SolidColorBrush;
                    case 2:
                        return Application.Current.Resources["BVRed"] as SolidColorBrush;
                    default:
                        return Application.Current.Resources["BVBlue"] as SolidColorBrush;
                }
            }
            
            String val = (String)value;
            // Null or empty text stays blue, so an untouched field is not marked red.
            if (val == null || val.Length == 0)
            {
                return (Application.Current.Resources["BVBlue"] as SolidColorBrush);
            }
            bool isvalid = false;
            // Any parameter other than the two password names, including null, checks the text as
            // an email.
            if ((string)parameter == "Password" || (string)parameter == "ConfirmPassword")
            {
                isvalid = Validator.IsPasswordValid(val);
            }
            else
            {
                isvalid = Validator.IsEmailValid(val);
            }
            
            if (!isvalid)
            {
                return (Application.Current.Resources["BVRed"] as SolidColorBrush);
            }
            else
            {
                return (Application.Current.Resources["BVGreen"] as SolidColorBrush);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
