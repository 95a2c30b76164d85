using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ValraTo.Models;
using ValraTo.Resources;

namespace ValraTo.Networking
{
    public static class ApiManager
    {
        public static event Action OnSignedIn;
        public static event Action<string> OnFailedSignIn;

        private static readonly HttpClient client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        private static async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent content = null, int timeoutSeconds = 30)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
            if (url.StartsWith(SettingsHelper.BaseUrl) && SettingsHelper.PasswordToken != "")
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", SettingsHelper.PasswordToken);
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
            {
                return await client.SendAsync(request, cts.Token);
            }
        }

        private static HttpResponseMessage Send(HttpMethod method, string url, HttpContent content = null, int timeoutSeconds = 30)
        {
            return SendAsync(method, url, content, timeoutSeconds).GetAwaiter().GetResult();
        }

        private static StringContent Json(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private static string ErrorMessage(HttpResponseMessage response)
        {
            try
            {
                string message = JsonConvert.DeserializeObject<ErrorApiResponse>(response.Content.ReadAsStringAsync().Result).Message;
                if (!string.IsNullOrEmpty(message))
                    return message;
            }
            catch { }
            return StaticStrings.COMMUNICATION_ERROR;
        }

        internal static string GetText(string url)
        {
            try
            {
                HttpResponseMessage response = Send(HttpMethod.Get, url);
                if (response.IsSuccessStatusCode)
                    return response.Content.ReadAsStringAsync().Result;
                AppCoordinator.DebugOutput("GET " + url + ": " + (int)response.StatusCode + " " + ErrorMessage(response));
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("GET " + url + ": " + ex.Message);
            }
            return "";
        }

        internal static T Get<T>(string url)
        {
            string text = GetText(url);
            try
            {
                if (text != "")
                    return JsonConvert.DeserializeObject<T>(text);
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("GET " + url + ": " + ex.Message);
            }
            return default(T);
        }

        private static T Post<T>(string path, object body)
        {
            try
            {
                HttpResponseMessage response = Send(HttpMethod.Post, SettingsHelper.BaseUrl + path, Json(body));
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                AppCoordinator.DebugOutput("POST " + path + ": " + (int)response.StatusCode + " " + ErrorMessage(response));
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("POST " + path + ": " + ex.Message);
            }
            return default(T);
        }

        public static bool initializeInternet()
        {
            if (FindApiHost(SettingsHelper.ApiServers))
                return true;
            List<string> hosts = new List<string>();
            foreach (string domain in SettingsHelper.DomainRouting)
            {
                List<string> found = Get<List<string>>("https://" + domain + "/api/hosts");
                if (found != null)
                    hosts.AddRange(found);
            }
            if (hosts.Count == 0)
                return false;
            SettingsHelper.ApiServers = hosts;
            return FindApiHost(hosts);
        }

        private static bool FindApiHost(List<string> hosts)
        {
            foreach (string host in hosts)
            {
                try
                {
                    if (Send(HttpMethod.Get, "https://" + host + "/api/ping", null, 10).IsSuccessStatusCode)
                    {
                        AppCoordinator.DebugOutput("API host: " + host);
                        SettingsHelper.BaseUrl = host;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    AppCoordinator.DebugOutput("Ping " + host + ": " + ex.Message);
                }
            }
            return false;
        }

        public static void CheckLogin(string email, string password)
        {
            string message = StaticStrings.COMMUNICATION_ERROR;
            bool signedIn = false;
            try
            {
                HttpResponseMessage response = Send(HttpMethod.Post, SettingsHelper.BaseUrl + "api/login", Json(new { email, password }));
                if (response.IsSuccessStatusCode)
                {
                    JObject tokens = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                    SettingsHelper.Password = password;
                    SettingsHelper.PasswordToken = tokens.Value<string>("password_token");
                    SettingsHelper.PublicToken = tokens.Value<string>("public_token");
                    SettingsHelper.Username = email;
                    signedIn = true;
                }
                else
                    message = ErrorMessage(response);
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("CheckLogin: " + ex.Message);
            }

            if (signedIn)
            {
                if (OnSignedIn != null)
                    OnSignedIn();
            }
            else if (OnFailedSignIn != null)
                OnFailedSignIn(message);
        }

        public static string ChangePassword(string currentPassword, string newPassword)
        {
            try
            {
                HttpResponseMessage response = Send(HttpMethod.Post, SettingsHelper.BaseUrl + "api/password", Json(new { current_password = currentPassword, new_password = newPassword }));
                if (!response.IsSuccessStatusCode)
                    return ErrorMessage(response);
                SettingsHelper.Password = newPassword;
                Settings.Default.Save();
                return "";
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("ChangePassword: " + ex.Message);
            }
            return StaticStrings.COMMUNICATION_ERROR;
        }

        public static LocationInformation GetLocationInformation()
        {
            return Get<LocationInformation>("https://" + SettingsHelper.IpCheckUrl);
        }

        public static WgPeer GetWgPeer(long serverId)
        {
            return Post<WgPeer>("api/wireguard/peers", new { server_id = serverId });
        }

        public static string GetLatestVersion()
        {
            JObject version = Get<JObject>(SettingsHelper.BaseUrl + "api/version");
            return version?.Value<string>("version") ?? "";
        }

        public static string GetReleaseNotes(string ver)
        {
            return GetText(SettingsHelper.BaseUrl + "api/release-notes?version=" + Uri.EscapeDataString(ver));
        }

        public static bool DownloadLatest()
        {
            try
            {
                string folder = Path.GetTempPath() + "ValraTo";
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
                HttpResponseMessage response = Send(HttpMethod.Get, SettingsHelper.BaseUrl + "api/download", null, 600);
                if (response.IsSuccessStatusCode)
                {
                    File.WriteAllBytes(Path.Combine(folder, "ValraToSetup.exe"), response.Content.ReadAsByteArrayAsync().Result);
                    return true;
                }
                AppCoordinator.DebugOutput("DownloadLatest: " + (int)response.StatusCode);
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("DownloadLatest: " + ex.Message);
            }
            return false;
        }

        public static string ZenDeskUpload(string path, string mime)
        {
            try
            {
                ByteArrayContent content = new ByteArrayContent(File.ReadAllBytes(path));
                content.Headers.ContentType = new MediaTypeHeaderValue(mime);
                HttpResponseMessage response = Send(HttpMethod.Post, SettingsHelper.BaseUrl + "api/v2/uploads.json?filename=" + Uri.EscapeDataString(Path.GetFileName(path)), content, 120);
                if (response.IsSuccessStatusCode)
                    return JObject.Parse(response.Content.ReadAsStringAsync().Result)["upload"].Value<string>("token");
                AppCoordinator.DebugOutput("ZenDeskUpload: " + (int)response.StatusCode + " " + ErrorMessage(response));
            }
            catch (Exception ex)
            {
                AppCoordinator.DebugOutput("ZenDeskUpload: " + ex.Message);
            }
            return "";
        }

        public static async Task<string> ZenDeskSubmitTicket(string email, string name, string body, string subject, string[] tokens)
        {
            var ticket = new { request = new { requester = new { name, email }, subject, comment = new { body, uploads = tokens } } };
            HttpResponseMessage response = await SendAsync(HttpMethod.Post, SettingsHelper.BaseUrl + "api/v2/requests.json", Json(ticket));
            if (response.IsSuccessStatusCode)
                return StaticStrings.CRASH_REPORT_SEND_SUCCESS;
            AppCoordinator.DebugOutput("ZenDeskSubmitTicket: " + (int)response.StatusCode + " " + ErrorMessage(response));
            return StaticStrings.CRASH_REPORT_SEND_FAIL;
        }
    }
}
