/*
 * Describes a location as country, region, city, coordinates and an IP address, all held as plain
 * strings in public fields, plus a list that pairs local IP strings with public ones.
 */
using System.Collections.Generic;

namespace ValraTo.Models
{
    public class localpublicpair
    {
        public string localip { get; set; }
        public string publicip { get; set; }

        /// <summary>
        /// The first argument goes to localip and the second to publicip, so swapping them swaps
        /// the pair.
        /// </summary>
        public localpublicpair(string loc, string pub)
        {
            this.localip = loc;
            this.publicip = pub;
        }
    }

    public class LocationInformation
    {
        public string countryCode;
        public string country;
        public string state;
        public string city;
        public string latitude;
        public string longitude;
        public string ipAddress;

        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public List<localpublicpair> socketbinds;
    }
}
