using System;
using System.Collections.Generic;
using System.Globalization;

namespace ValraTo.Models
{
    public class Country
    {
        public string Name { get; set; }
        public string CountryCode { get; set; }
        public List<Server> Servers { get; set; }

        public Country Clone()
        {
            return new Country() { Name = Name, CountryCode = CountryCode, Servers = new List<Server>(Servers) };
        }

        public static string CodeToName(string code)
        {
            try
            {
                return new RegionInfo(code).EnglishName;
            }
            catch (ArgumentException)
            {
                return code;
            }
        }
    }
}
