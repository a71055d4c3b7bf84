using NORDATIX.Program.Models;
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
		/// In mock mode, 100 is taken off the balance locally and nothing is sent.
		/// </summary>
		public async Task<User> SetProjectCodeHide(Guid projectId, User user)
		{
			if (App.IsMock)
			{
				user.Balance -= 100;
				return user;
			}
			string credentials = $"{user.Username}:{user.Password}";
			string base64Credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

			using (HttpClient client = new HttpClient())
			{
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64Credentials);

				UserProject userProject = new UserProject()
				{
					Project_id = projectId,
					Author_id = user.Id
				};

				var jsonString = JsonSerializer.Serialize(userProject, new JsonSerializerOptions(JsonSerializerDefaults.Web));
				string url = $"https://studio-portal.example/projects/api/register/";
				var response = await client.PostAsync(url, new StringContent(jsonString, Encoding.UTF8, "application/json"));

				if (response.IsSuccessStatusCode)
				{
					// The service response has no password, so the one already in use is copied
					// back onto the returned user.
					User _user = JsonSerializer.Deserialize<User>(await response.Content.ReadAsStringAsync(), new JsonSerializerOptions(JsonSerializerDefaults.Web));
					_user.Password = user.Password;
					return _user;
				}
				else
				{
					throw new Exception($"Ошибка при выполнении запроса. Статус: {response.StatusCode}");
				}
			}
		}

		public async Task<User> SignIn(string login, string password)
		{
			if (App.IsMock)
			{
				return new User()
				{
					Id = 1,
					First_name = "Test User",
					Username = login,
					Password = password,
					Balance = 1000
				};
			}
			// This request has a 5-second timeout; a non-success status throws.
			var json = await GetData(login, password, "person/api/info/");
			var user = JsonSerializer.Deserialize<User>(json, new JsonSerializerOptions(JsonSerializerDefaults.Web));
			user.Password = password;
			return user;
		}

		public void SaveLoginPasswordToCache(string login, string password)
		{
			SecurityService securityService = new SecurityService("USER_CACHE_KEY_PLACEHOLDER");
			UserLP user = new UserLP()
			{
				Username = login,
				Password = password
			};
			// Credentials are stored encrypted at the user cache path and overwrite what is there.
			securityService.SerializeAndEncrypt(SettingService.GetUserFromCache(), user);
		}

		public UserLP? GetLoginPasswordFromCache()
		{
			SecurityService securityService = new SecurityService("USER_CACHE_KEY_PLACEHOLDER");
			string userCachePath = SettingService.GetUserFromCache();
			// An empty file means the user was cleared, so null is returned.
			if (File.Exists(userCachePath) && File.ReadAllBytes(userCachePath).Length > 0)
			{

				return securityService.DeserializeAndDecrypt<UserLP>(userCachePath);
			}
			return null;
		}

		public void ClearUserSettings()
		{
			// The cache file is emptied rather than deleted, and GetLoginPasswordFromCache treats
			// that as no user.
			File.WriteAllText(SettingService.GetUserFromCache(), "");
		}

		public async Task<bool> IsProjectHided(Guid projectId)
		{
			if (App.IsMock)
			{
				return true;
			}

			using (HttpClient client = new HttpClient())
			{
				string url = $"https://studio-portal.example/" + $"projects/api/?project_id={projectId}";

				HttpResponseMessage response = await client.GetAsync(url);

				if (response.IsSuccessStatusCode)
				{
					string responseData = await response.Content.ReadAsStringAsync();
					// Any success response that deserializes to a non-null value counts as hidden;
					// 404 means not hidden.
					return JsonSerializer.Deserialize<UserProject>(responseData) != null;
				}
				else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
				{
					return false;
				}
				else
				{
					throw new Exception($"Ошибка при выполнении запроса.");
				}
			}
		}

		public async Task SendUserIP()
		{
			using (HttpClient client = new HttpClient())
			{
				try
				{
					// Any failure, including having no IPv4 address, is swallowed so this call
					// never throws.
					var mydata = new UserAData() { Ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork).ToString() };
					StringContent content
							= new StringContent(JsonSerializer.Serialize(mydata, new JsonSerializerOptions(JsonSerializerDefaults.Web)), Encoding.UTF8, "application/json");

					var url = "https://studio-portal.example/" + "person/api/user_ip/";

					await client.PostAsync(url, content);
				}
				catch
				{

				}
			}
		}

		private async Task<string> GetData(string username, string password, string url)
		{
			string credentials = $"{username}:{password}";
			string base64Credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

			using (HttpClient client = new HttpClient())
			{
				client.Timeout = new TimeSpan(0, 0, 5);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64Credentials);

				HttpResponseMessage response = await client.GetAsync("https://studio-portal.example/" + url);

				if (response.IsSuccessStatusCode)
				{
					string responseData = await response.Content.ReadAsStringAsync();
					return responseData;
				}
				else
				{
					throw new Exception($"Ошибка при выполнении запроса.");
				}
			}
		}
	}
}
