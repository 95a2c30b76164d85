using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using ValraTo.Models;
using Xunit;

namespace ValraTo.Tests
{
    public class ModelsTests
    {
        private static Server MakeServer(long id, string city, bool isfav, int n)
        {
            return new Server(id, city, "10.0.0." + n, "DE", isfav: isfav, isrecommended: n % 2 == 1, city + " " + n, n, new List<string> { "WireGuard", "OpenVPN" + n },
                n + 0.5f, n + 1.25f, n * 10, 400 + n, 1100 + n, new List<string> { "Standard", "Tag" + n }, "10.64.0." + n, "5182" + n, "key" + n + "=", n, n + 1, n + 2);
        }

        private static void AssertSameValues(Server expected, Server actual, params string[] except)
        {
            foreach (PropertyInfo p in typeof(Server).GetProperties())
            {
                if (System.Array.IndexOf(except, p.Name) < 0)
                    Assert.True(Equals(JsonConvert.SerializeObject(p.GetValue(expected)), JsonConvert.SerializeObject(p.GetValue(actual))), p.Name);
            }
        }

        [Fact]
        public void ServerStoredAsJsonReadsBackEqual()
        {
            Server server = MakeServer(42, "Berlin", true, 3);
            Server back = JsonConvert.DeserializeObject<Server>(JsonConvert.SerializeObject(server));

            AssertSameValues(server, back);
            Assert.True(back.IsFavourite);
            Assert.True(back.IsRecommended);
            Assert.Equal(new List<string> { "Standard", "Tag3" }, back.Tags);
        }

        [Fact]
        public void CopyServerFromTakesNewValuesAndKeepsFavourite()
        {
            Server local = MakeServer(7, "Berlin", true, 1);
            Server fromApi = MakeServer(7, "Frankfurt", false, 4);

            local.copyServerFrom(fromApi);

            AssertSameValues(fromApi, local, nameof(Server.IsFavourite));
            Assert.Equal("Frankfurt 4", local.Name);
            Assert.True(local.IsFavourite);
        }

        [Fact]
        public void CloneHasItsOwnServerList()
        {
            Server a = MakeServer(1, "Berlin", false, 1);
            Server b = MakeServer(2, "Munich", false, 2);
            Country germany = new Country() { Name = "Germany", CountryCode = "DE", Servers = new List<Server> { a, b } };

            Country clone = germany.Clone();
            clone.Servers.Remove(a);

            Assert.Equal("Germany", clone.Name);
            Assert.Equal("DE", clone.CountryCode);
            Assert.Equal(new List<Server> { b }, clone.Servers);
            Assert.Equal(new List<Server> { a, b }, germany.Servers);
        }

        [Fact]
        public void CodeToNameGivesEnglishNameOrTheCode()
        {
            Assert.Equal("Germany", Country.CodeToName("DE"));
            Assert.Equal("United States", Country.CodeToName("us"));
            Assert.Equal("XX", Country.CodeToName("XX"));
        }
    }
}
