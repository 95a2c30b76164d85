/*
 * Maps a ConnectionStates value to a Visibility for elements tied to one connection phase. A
 * parameter of disconnecting, connecting or connected shows the element only in that state. Any
 * other parameter, including null, shows the element only when none of those three states is
 * current.
 */
using ValraTo.VPN;
using System;
using System.Windows;
using System.Windows.Data;

namespace ValraTo.Converters
{
    public class ConnectionStateCheck : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parameter strings are matched case-sensitively, so "Connected" falls through to the
            // default branch.
            switch ((string)parameter)
            {
                case "disconnecting":
                    if ((ConnectionStates)value == ConnectionStates.Disconnecting)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case "connecting":
                    if ((ConnectionStates)value == ConnectionStates.Connecting)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case "connected":
                    if ((ConnectionStates)value == ConnectionStates.Connected)
                    {
                        return Visibility.Visible;
                    }
                    break;
                default:
                    // Example: with no parameter, Connecting gives Collapsed, and any state
                    // outside these three gives Visible.
                    if ((ConnectionStates)value == ConnectionStates.Connected ||
                        (ConnectionStates)value == ConnectionStates.Connecting ||
                        (ConnectionStates)value == ConnectionStates.Disconnecting)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
            }
            // Reached only from a named case whose state did not match.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
