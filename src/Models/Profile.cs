/*
 * Maps a JSON account record onto settable properties, each bound by JsonProperty to a key of the
 * same name, covering identity, contact, address, currency, status and email preferences. Every
 * value is a string except currency, which is an integer, and the two email flags, which are
 * booleans.
 */
using System.Configuration;
using Newtonsoft.Json;

namespace ValraTo.Models
{
    /// <summary>
    /// Tells the .NET settings system to write this type as XML when it is stored as a setting.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class Profile
    {
        [JsonProperty("result")]
        public string result { get; set; }

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("firstname")]
        public string firstname { get; set; }

        [JsonProperty("lastname")]
        public string lastname { get; set; }

        [JsonProperty("fullname")]
        public string fullname { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("address1")]
        public string address1 { get; set; }

        [JsonProperty("address2")]
        public string address2 { get; set; }

        [JsonProperty("state")]
        public string state { get; set; }

        [JsonProperty("country")]
        public string country { get; set; }

        [JsonProperty("phonenumber")]
        public string phonenumber { get; set; }

        [JsonProperty("countryname")]
        public string countryname { get; set; }

        /// <summary>
        /// An integer, unlike currency_code below, so a JSON value here that is not numeric fails
        /// to convert during deserialization.
        /// </summary>
        [JsonProperty("currency")]
        public int currency { get; set; }

        [JsonProperty("defaultgateway")]
        public string defaultgateway { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("emailoptout")]
        public bool emailoptout { get; set; }

        [JsonProperty("marketing_emails_opt_in")]
        public bool marketing_emails_opt_in { get; set; }

        [JsonProperty("currency_code")]
        public string currency_code { get; set; }
    }
}
