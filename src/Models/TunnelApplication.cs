/*
 * Describes an application by name, file path and WPF BitmapImage icon, along with an Active flag.
 */
using System.Windows.Media.Imaging;

namespace ValraTo.Models
{
    public class TunnelApplication
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Active { get; set; }
        public BitmapImage Icon { get; set; }

        /// <summary>
        /// Active defaults to true when the caller leaves out the last argument.
        /// </summary>
        public TunnelApplication(string name, string path, BitmapImage icon, bool active = true)
        {
            Name = name;
            Path = path;
            Icon = icon;
            Active = active;
        }
    }
}
