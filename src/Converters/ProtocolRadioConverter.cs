/*
 * Two-way binding between a Protocols value and a set of radio buttons, one per protocol, each
 * naming its protocol in the converter parameter. Convert reports whether the bound protocol
 * equals the button's protocol, and ConvertBack maps a checked button to its protocol. Callers
 * must pass exactly Wireguard, PPTP, L2TP, IKEv2 or OpenVPN. Note that the parameter is spelled
 * Wireguard, while the enum member is WireGuard.
 */
using ValraTo.VPN;
using System;
using System.Windows.Data;

namespace ValraTo.Converters
{
    public class ProtocolRadioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unknown or null parameter falls through every case and yields false.
            switch ((string)parameter)
            {
                case "Wireguard":
                    if ((Protocols)value == Protocols.WireGuard)
                    {
                        return true;
                    }
                    break;
                case "PPTP":
                    if ((Protocols)value == Protocols.PPTP)
                    {
                        return true;
                    }
                    break;
                case "L2TP":
                    if ((Protocols)value == Protocols.L2TP)
                    {
                        return true;
                    }
                    break;
                case "IKEv2":
                    if ((Protocols)value == Protocols.IKEv2)
                    {
                        return true;
                    }
                break;
                case "OpenVPN":
                    if ((Protocols)value == Protocols.OpenVPN)
                    {
                        return true;
                    }
                break;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cases are in a different order than in Convert, which has no effect because each
            // case returns on its own.
            switch ((string)parameter)
            {
                case "PPTP":
                    if ((bool)value)
                    {
                        return Protocols.PPTP;
                    }
                    break;
                case "Wireguard":
                    if ((bool)value)
                    {
                        return Protocols.WireGuard;
                    }
                    break;
                case "L2TP":
                    if ((bool)value)
                    {
                        return Protocols.L2TP;
                    }
                    break;
                case "IKEv2":
                    if ((bool)value)
                    {
                        return Protocols.IKEv2;
                    }
                    break;
                case "OpenVPN":
                    if ((bool)value)
                    {
                        return Protocols.OpenVPN;
                    }
                    break;
            }
            // An unchecked button or an unknown parameter returns null rather than a protocol.
            return null;
        }
    }
}
