using System.Net;

namespace ValraTo.Networking
{
    public class NetworkAdapter
    {
        public AdapterType Type { get; set; }
        public IPAddress v4Address { get; set; }
        public IPAddress v6Address { get; set; }
        public int InterfaceNumber { get; set; }
    }
}
