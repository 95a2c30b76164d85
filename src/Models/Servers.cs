/*
 * Maps one page of a paged JSON server list. Servers carries the counts, the page number, the
 * entries in data and the navigation links. Links groups the self, next, last, prev and first
 * links, each a Link holding one href. Serverinfo describes a single server. Every property is
 * bound by JsonProperty to its JSON key, and only pingtime is a plain field with a default.
 */
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;

namespace ValraTo.Models
{
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]

    public class Servers
    {
        [JsonProperty("totalCount")]
        public int totalCount { get; set; }

        [JsonProperty("pageCount")]
        public int pageCount { get; set; }

        [JsonProperty("currentPage")]
        public int currentPage { get; set; }

        /// <summary>
        /// Held as long while the other count fields are int.
        /// </summary>
        [JsonProperty("perPage")]
        public long perPage { get; set; }

        /// <summary>
        /// Typed as object, so it accepts whatever JSON value arrives under result without a fixed
        /// shape.
        /// </summary>
        [JsonProperty("result")]
        public object result { get; set; }

        /// <summary>
        /// Stays null when the JSON has no data key, so a loop over it needs a null check first.
        /// </summary>
        [JsonProperty("data")]
        public List<Serverinfo> data { get; set; }

        [JsonProperty("links")]
        public Links links { get; set; }
    }

    /// <summary>
    /// Any of these five links stays null when its key is absent from the JSON.
    /// </summary>
    public class Links
    {
        [JsonProperty("self")]
        public Link self { get; set; }

        [JsonProperty("next")]
        public Link next { get; set; }

        [JsonProperty("last")]
        public Link last { get; set; }

        [JsonProperty("prev")]
        public Link prev { get; set; }

        [JsonProperty("first")]
        public Link first { get; set; }
    }

    public class Link
    {
        [JsonProperty("href")]
        public string href { get; set; }
    }

    public class Serverinfo
    {
        [JsonProperty("id")]
        public long id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("address")]
        public string address { get; set; }

        [JsonProperty("country")]
        public string country { get; set; }

        [JsonProperty("city")]
        public string city { get; set; }

        [JsonProperty("serverstatus")]
        public int serverstatus { get; set; }

        /// <summary>
        /// A list, so one server can carry several protocol names.
        /// </summary>
        [JsonProperty("protocol")]
        public List<string> protocol { get; set; }

        [JsonProperty("serverload")]
        public float serverload { get; set; }

        [JsonProperty("serverloadauto")]
        public float serverloadauto { get; set; }

        [JsonProperty("loadrange")]
        public float loadrange { get; set; }


        [JsonProperty("openvpn_port_tcp")]
        public int openvpn_port_tcp { get; set; }

        [JsonProperty("openvpn_port_udp")]
        public int openvpn_port_udp { get; set; }

        [JsonProperty("recommended")]
        public int recommended { get; set; }

        [JsonProperty("recommended_order")]
        public int recommended_order { get; set; }

        [JsonProperty("available")]
        public int available { get; set; }

        [JsonProperty("app_default")]
        public int app_default { get; set; }

        /// <summary>
        /// Both timestamps stay as raw strings, and no date parsing happens here.
        /// </summary>
        [JsonProperty("created_at")]
        public string created_at { get; set; }

        [JsonProperty("updated_at")]
        public string updated_at { get; set; }

        [JsonProperty("tags")]
        public List<string> tags { get; set; }

        [JsonProperty("wg_public_key")]
        public string wg_public_key { get; set; }

        /// <summary>
        /// The port is a string here, unlike the two int OpenVPN ports above.
        /// </summary>
        [JsonProperty("wg_port")]
        public string wg_port { get; set; }

        [JsonProperty("wg_dns")]
        public string wg_dns { get; set; }

        [JsonProperty("ultrahd_support")]
        public int ultrahd_support { get; set; }

        /// <summary>
        /// Has no JsonProperty and starts at -1, which it keeps until something assigns it. As a
        /// public field, Json.NET still reads and writes it under the name pingtime.
        /// </summary>
        public long pingtime = -1;
    }
}
