/*
 * Where the bypass control draws its application list: common, recent or running.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValraTo.CustomControls
{
    public enum ApplicationSource { Common, Recent, Running }

}
