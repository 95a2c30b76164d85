/*
 * Builds a locations-count caption from an int. Each decimal digit is replaced by its localized
 * string from StaticStrings, and a count label is prefixed with a space. In right-to-left layout a
 * count of exactly 1 takes LOCATIONS_COUNT_LABEL_SINGLE. Every other case uses
 * LOCATIONS_COUNT_LABEL.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ValraTo.Resources;
using ValraTo;

namespace ValraTo.Converters
{
    public class NumberTranslateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String str = "";
            // The value must be a boxed int. Example: 12 is walked as '1' then '2', giving
            // NUMBER_1 followed directly by NUMBER_2 with no separator.
            foreach (Char c in ((int)value).ToString())
            {
                switch (c)
                {
                    case '0':
                        str += StaticStrings.NUMBER_0;
                        break;
                    case '1':
                        str += StaticStrings.NUMBER_1;
                        break;
                    case '2':
                        str += StaticStrings.NUMBER_2;
                        break;
                    case '3':
                        str += StaticStrings.NUMBER_3;
                        break;
                    case '4':
                        str += StaticStrings.NUMBER_4;
                        break;
                    case '5':
                        str += StaticStrings.NUMBER_5;
                        break;
                    case '6':
                        str += StaticStrings.NUMBER_6;
                        break;
                    case '7':
                        str += StaticStrings.NUMBER_7;
                        break;
                    case '8':
                        str += StaticStrings.NUMBER_8;
                        break;
                    case '9':
                        str += StaticStrings.NUMBER_9;
                        break;
                    default:
                        // Non-digit characters, such as the minus sign of a negative count, are
                        // copied unchanged.
                        str += c.ToString();
                        break;
                }
            }
            // The direction comes from the global SettingsHelper.Pagedirection, not from the
            // culture argument.
            if (SettingsHelper.Pagedirection == System.Windows.FlowDirection.RightToLeft)
            {
                if ((int)value == 1)
                {
                    str = StaticStrings.LOCATIONS_COUNT_LABEL_SINGLE + " " + str;
                }
                else
                {
                    str = StaticStrings.LOCATIONS_COUNT_LABEL + " " + str;
                }
            }
            else
            {
                // Left-to-right layout always uses the same label, even for a count of 1.
                str = StaticStrings.LOCATIONS_COUNT_LABEL + " " + str;
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
