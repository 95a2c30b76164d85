using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValraTo.Models;

namespace ValraTo.Networking
{
    static class DataFetch
    {
        public static event Action ServersUpdated;
        public static event Action<bool> UserRelatedFetched;
        public static bool gotProfile;
        public static bool gotService;
        public static bool gotProduct;

        public static void GetUserRelated(AppCoordinator coordinator)
        {
            Task.Run(() =>
            {
                gotProfile = gotService = gotProduct = false;
                Profile profile = ApiManager.Get<Profile>(SettingsHelper.BaseUrl + "api/profile");
                if (profile != null)
                {
                    SettingsHelper.Email = profile.email;
                    SettingsHelper.Fullname = profile.fullname;
                    gotProfile = true;
                    coordinator.incrementLoader();
                }

                ServiceResponse services = ApiManager.Get<ServiceResponse>(SettingsHelper.BaseUrl + "api/services");
                Service active = services?.Data?.Find(s => s.DomainStatus == "Active");
                if (active != null)
                {
                    SettingsHelper.ServicePackageId = active.PackageId.ToString();
                    SettingsHelper.authUsername = active.Username;
                    SettingsHelper.authPassword = active.Password;
                    gotService = true;
                    coordinator.incrementLoader();
                }

                List<Product> products = ApiManager.Get<List<Product>>(SettingsHelper.BaseUrl + "api/products");
                if (products != null)
                {
                    Product product = active == null ? null : products.Find(p => p.Id == active.PackageId);
                    if (product != null)
                        SettingsHelper.Plan = product.Name;
                    gotProduct = true;
                    coordinator.incrementLoader();
                }

                if (UserRelatedFetched != null)
                    UserRelatedFetched(gotProfile && gotService && gotProduct);
            });
        }

        public static void GetServers()
        {
            Task.Run(() =>
            {
                List<Serverinfo> list = new List<Serverinfo>();
                string url = SettingsHelper.BaseUrl + "api/servers?page=1";
                while (url != null)
                {
                    Servers page = ApiManager.Get<Servers>(url);
                    if (page == null)
                    {
                        list = null;
                        break;
                    }
                    list.AddRange(page.data);
                    string next = page.links?.next?.href;
                    url = string.IsNullOrEmpty(next) ? null : new Uri(new Uri(SettingsHelper.BaseUrl), next).ToString();
                }

                if (list != null)
                    SettingsHelper.ServersList = list;
                AppCoordinator.DebugOutput("Servers fetched: " + (list == null ? "failed" : list.Count.ToString()));
                if (ServersUpdated != null)
                    ServersUpdated();
            });
        }

        public static void GetOpenVPNConfig(AppCoordinator coordinator)
        {
            Task.Run(() =>
            {
                List<OpenVPNConfig> configs = ApiManager.Get<List<OpenVPNConfig>>(SettingsHelper.BaseUrl + "api/openvpn-configs");
                if (configs == null)
                    return;
                foreach (OpenVPNConfig config in configs)
                {
                    if (config.title == "TCP")
                        SettingsHelper.OpenVpnConfigTCP = config.template;
                    else if (config.title == "UDP")
                        SettingsHelper.OpenVpnConfigUDP = config.template;
                }
                coordinator.incrementLoader();
            });
        }

        public static void GetTranslations()
        {
            Task.Run(() =>
            {
                string translations = ApiManager.GetText(SettingsHelper.BaseUrl + "api/translations");
                if (translations != "")
                    SettingsHelper.SetTranslations(translations);
            });
        }
    }
}
