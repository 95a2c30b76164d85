/*
 * Two-way binding between a Transports value and a TCP/UDP radio-button pair, where each button's
 * converter parameter names its transport.
 */
using ValraTo.VPN;
using System;
using System.Windows.Data;

namespace ValraTo.Converters
{
    public class TransportRadioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the exact strings TCP and UDP are recognised; any other parameter gives false.
            switch ((string)parameter)
            {
                case "TCP":
                    if ((Transports)value == Transports.TCP)
                    {
                        return true;
                    }
                    break;
                case "UDP":
                    if ((Transports)value == Transports.UDP)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        public object  ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A checked TCP or UDP button maps to that transport.
            switch ((string)parameter)
            {
                case "TCP":
                    if ((bool)value)
                    {
                        return Transports.TCP;
                    }
                    break;
                case "UDP":
                    if ((bool)value)
                    {
                        return Transports.UDP;
                    }
                    break;
            }
            // An unchecked button or an unknown parameter returns null rather than a transport
            // value.
            return null;
        }
    }
}
