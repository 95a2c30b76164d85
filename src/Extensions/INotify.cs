/*
 * Adds a raiser whose CallerMemberName default supplies the calling member's name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValraTo.Extensions
{
    public interface INotify : INotifyPropertyChanged
    {
        void OnPropertyChanged([CallerMemberName]String property = "");
    }
}
