/*
 * Maps the JSON keys id, template and title to strings, and the class is written as XML when saved
 * as a setting.
 */
using System.Configuration;
using Newtonsoft.Json;

namespace ValraTo.Models
{
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class OpenVPNConfig
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("template")]
        public string template { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }
    }
}
