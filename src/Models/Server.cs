using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ValraTo.Extensions;

namespace ValraTo.Models
{
    public class Server : INotify
    {
        private bool isFavourite;

        public long ID { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Country { get; set; }
        public bool IsRecommended { get; set; }
        public string Name { get; set; }
        public int ServerStatus { get; set; }
        public List<string> Protocol { get; set; }
        public float ServerLoad { get; set; }
        public float ServerLoadAuto { get; set; }
        public float LoadRange { get; set; }
        public int OpenVpnPortTcp { get; set; }
        public int OpenVpnPortUdp { get; set; }
        public List<string> Tags { get; set; }
        public string WgDns { get; set; }
        public string WgPort { get; set; }
        public string WgPublicKey { get; set; }
        public int IsAvailable { get; set; }
        public int AppDefault { get; set; }
        public int RecommendedOrder { get; set; }

        public string DnsName => Address;

        public bool IsFavourite
        {
            get
            {
                return this.isFavourite;
            }
            set
            {
                this.isFavourite = value;
                this.OnPropertyChanged("IsFavourite");
            }
        }

        public Server(long id, string city, string address, string country, bool isfav, bool isrecommended, string name, int serverstatus,
            List<string> protocol, float serverload, float serverloadauto, float loadrange, int openvpn_port_tcp, int openvpn_port_udp,
            List<string> tags, string wg_dns, string wg_port, string wg_public_key, int available, int app_default, int recommended_order)
        {
            ID = id;
            City = city;
            Address = address;
            Country = country;
            isFavourite = isfav;
            IsRecommended = isrecommended;
            Name = name;
            ServerStatus = serverstatus;
            Protocol = protocol;
            ServerLoad = serverload;
            ServerLoadAuto = serverloadauto;
            LoadRange = loadrange;
            OpenVpnPortTcp = openvpn_port_tcp;
            OpenVpnPortUdp = openvpn_port_udp;
            Tags = tags;
            WgDns = wg_dns;
            WgPort = wg_port;
            WgPublicKey = wg_public_key;
            IsAvailable = available;
            AppDefault = app_default;
            RecommendedOrder = recommended_order;
        }

        public void copyServerFrom(Server other)
        {
            ID = other.ID;
            City = other.City;
            Address = other.Address;
            Country = other.Country;
            IsRecommended = other.IsRecommended;
            Name = other.Name;
            ServerStatus = other.ServerStatus;
            Protocol = other.Protocol;
            ServerLoad = other.ServerLoad;
            ServerLoadAuto = other.ServerLoadAuto;
            LoadRange = other.LoadRange;
            OpenVpnPortTcp = other.OpenVpnPortTcp;
            OpenVpnPortUdp = other.OpenVpnPortUdp;
            Tags = other.Tags;
            WgDns = other.WgDns;
            WgPort = other.WgPort;
            WgPublicKey = other.WgPublicKey;
            IsAvailable = other.IsAvailable;
            AppDefault = other.AppDefault;
            RecommendedOrder = other.RecommendedOrder;
            this.OnPropertyChanged(string.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string property = "")
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
