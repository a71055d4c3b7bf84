/*
 * Talks to the portal's web API for sign-in, project registration and visibility checks, and keeps
 * the login in an encrypted local cache. Authenticated requests send the username and password as
 * HTTP Basic credentials built on each call, and responses are read as JSON with web defaults.
 * When App.IsMock is set, the account and project calls return canned results without network
 * access. The cached login lives in SettingService's user file, written through SecurityService
 * with the secrete_user key resource and emptied by ClearUserSettings.
 */
using NORDATIX.Program.Models.Users;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace NORDATIX.Program.Services
{
    internal class UserService
    {
        /// <summary>
        /// Registers the project under the user and returns the user record the server sends back.
        /// In mock mode it only subtracts 100 from the passed user's Balance and returns that same
        /// object.
        /// </summary>
        public async Task<User> SetProjectCodeHide(Guid projectId, User user)
        {
            if (App.IsMock)
            {
                user.Balance -= 100;
                return user;
            }

            var credentials = $"{user.Username}:{user.Password}";
            // Basic credentials are the Base64 of username:password in UTF-8. For user a with
            // password b, the header value is Basic YTpi.
            var encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Basic", encodedCredentials);

                // Web defaults apply camelCase naming, so Project_id and Author_id go out as
                // project_id and author_id.
                var projectToSave = JsonSerializer.Serialize(new UserProject { Project_id = projectId, Author_id = user.Id },
                    new JsonSerializerOptions(JsonSerializerDefaults.Web));

                string url = "https://nodes-portal.example/projects/api/register/";

                var response = await client.PostAsync(url, new StringContent(projectToSave, Encoding.UTF8, "application/json"));

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var userData = JsonSerializer.Deserialize<User>(content, new JsonSerializerOptions(JsonSerializerDefaults.Web));
                    // The local password is copied back onto the server's user record, so the
                    // returned User can authenticate later requests.
                    userData.Password = user.Password;
                    return userData;
                }
                else
                {
                    // Any non-success status becomes a plain Exception carrying the status code.
                    throw new Exception($"Ошибка при выполнении запроса. Статус: {response.StatusCode}");
                }
            }
        }

        public async Task<User> SignIn(string login, string password)
        {
            // Mock mode returns a fixed test user with balance 1000 and the given login. Otherwise
            // a rejected login surfaces as the exception thrown by GetData.
            if (App.IsMock)
                return new User
                {
                    Id = 1,
                    First_name = "Test User",
                    Username = login,
                    Password = password,
                    Balance = 1000
                };
            var userData = JsonSerializer.Deserialize<User>(await GetData(login, password, "person/api/info/"),
                new JsonSerializerOptions(JsonSerializerDefaults.Web));
            // The password is kept on the returned User for later Basic-auth calls.
            userData.Password = password;
            return userData;
        }

        public void SaveLoginPasswordToCache(string login, string password)
        {
            SecurityService securityService = new SecurityService("secrete_user");
            var user = new UserLP { Username = login, Password = password };
            securityService.SerializeAndEncrypt(SettingService.GetUserFromCache(), user);
        }

        public UserLP GetLoginPasswordFromCache()
        {
            SecurityService securityService = new SecurityService("secrete_user");
            string path = SettingService.GetUserFromCache();
            // Returns null when the cache file is absent or empty, which is the state
            // ClearUserSettings leaves. Otherwise decryption errors are shown and also yield null.
            if (File.Exists(path) && File.ReadAllBytes(path).Length != 0)
                return securityService.DeserializeAndDecrypt<UserLP>(path);
            return null;
        }

        public void ClearUserSettings()
        {
            // Empties the file rather than deleting it, so GetLoginPasswordFromCache sees zero
            // length and returns null.
            File.WriteAllText(SettingService.GetUserFromCache(), "");
        }

        public async Task<bool> IsProjectHided(Guid projectId)
        {
            // An unauthenticated check of whether the server knows the project. A 404 gives false,
            // and any other failure status throws. Mock mode always reports true.
            if (App.IsMock)
                return true;
                
            using (HttpClient client = new HttpClient())
            {
                // Формирование URL с параметром project_id
                string apiUrl = "https://nodes-portal.example/" + string.Format("projects/api/?project_id={0}", projectId);

                // Отправка GET-запроса
                HttpResponseMessage response = await client.GetAsync(apiUrl);

                // Проверка успешного выполнения запроса
                if (response.IsSuccessStatusCode)
                {
                    // Чтение содержимого ответа
                    string responseBody = await response.Content.ReadAsStringAsync();

                    // Uses default, case-sensitive options, unlike the other calls. Any non-null
                    // JSON value gives true, and a literal null gives false.
                    var user = JsonSerializer.Deserialize<UserProject>(responseBody);
                    if (user == null)
                        return false;
                    else
                        return true;
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                    return false;
                else
                {
                    throw new Exception("Ошибка при выполнении запроса.");
                }
            }
        }

        public async Task SendUserIP()
        {
            // Sends the machine's first IPv4 address to the portal and ignores the response. Every
            // failure is absorbed, including a host with no IPv4 address, where FirstOrDefault
            // yields null and ToString throws.
            using (var client = new HttpClient())
            {
                try
                {
                    var ipAddress = Dns.GetHostAddresses(Dns.GetHostName())
                    .FirstOrDefault(addr => addr.AddressFamily == AddressFamily.InterNetwork).ToString();
                    var user = new UserAData { Ip = ipAddress };
                    var jsonContent = new StringContent(JsonSerializer.Serialize(user, new JsonSerializerOptions(JsonSerializerDefaults.Web)),
                        Encoding.UTF8, "application/json");

                    string url = "https://nodes-portal.example/person/api/user_ip/";
                    await client.PostAsync(url, jsonContent);
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Shared GET helper. It appends the relative url to the portal base, returns the body as
        /// text, and throws on a non-success status.
        /// </summary>
        private async Task<string> GetData(string username, string password, string url)
        {
            string credentials = $"{username}:{password}";
            string encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            using (var client = new HttpClient())
            {
                // Five-second limit; a timeout surfaces from GetAsync as TaskCanceledException.
                client.Timeout = new TimeSpan(0, 0, 5);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedCredentials);
                var response = await client.GetAsync("https://nodes-portal.example/" + url);

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else
                {
                    throw new Exception("Ошибка при выполнении запроса.");
                }
            }
        }
    }
}
