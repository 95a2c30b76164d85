/*
 * Maps a JSON peer record onto string properties: username, private and public keys, manual config
 * text, server id, label, termination time and local IP.
 */
using System.Configuration;
using Newtonsoft.Json;

namespace ValraTo.Models
{
    /// <summary>
    /// Marks the type to be written as XML when it is stored as an application setting.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class WgPeer
    {
        [JsonProperty("username")]
        public string username { get; set; }

        [JsonProperty("private_key")]
        public string private_key { get; set; }

        [JsonProperty("public_key")]
        public string public_key { get; set; }

        [JsonProperty("manual_config")]
        public string manual_config { get; set; }

        [JsonProperty("server_id")]
        public string server_id { get; set; }

        [JsonProperty("config_label")]
        public string config_label { get; set; }

        /// <summary>
        /// Kept as a string, so no date format is checked during deserialization.
        /// </summary>
        [JsonProperty("time_terminated")]
        public string time_terminated { get; set; }

        [JsonProperty("local_ip")]
        public string local_ip { get; set; }
    }
}
