/*
 * Flips a given control between visible and collapsed each time it runs, and writes the new state
 * to SettingsHelper.DebugMode so the debug flag follows the control's visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValraTo.Commands
{
    public class ToggleDebug : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private Control target;

        public ToggleDebug(Control _target)
        {
            target = _target;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Hidden and Collapsed both count as not visible, so either one switches the control
            // on.
            if (target.Visibility == Visibility.Visible)
            {
                target.Visibility = Visibility.Collapsed;
                SettingsHelper.DebugMode = false;
            }
            else
            {
                SettingsHelper.DebugMode = true;
                target.Visibility = Visibility.Visible;
            }
        }
    }
}
