// Stand-in for Xamarin.Auth's account store: accounts (user name and properties) per service, kept in
// Device.Folder/accounts.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android;
using Android.Content;

namespace Xamarin.Auth
{
	public class Account
	{
		public Account(string username, IDictionary<string, string> properties)
		{
			Username = username;
			Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
		}

		public string Username { get; set; }
		public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
	}

	public class AccountStore
	{
		static readonly object gate = new object();

		AccountStore()
		{
		}

		static string FilePath => Path.Combine(Device.Folder, "accounts.json");

		/// <summary>
		/// The context is ignored in this stub, while Xamarin.Auth's Android store uses it to open
		/// its keystore file in the app's private files.
		/// </summary>
		public static AccountStore Create(Context context) => new AccountStore();

		public IEnumerable<Account> FindAccountsForService(string serviceId)
		{
			lock (gate)
				return Load().TryGetValue(serviceId, out var accounts) ? accounts.Select(a => new Account(a.Key, a.Value)).ToList() : new List<Account>();
		}

		/// <summary>Adds the account, or replaces the one of the same user name.</summary>
		public void Save(Account account, string serviceId)
		{
			Change(serviceId, accounts => accounts[account.Username] = new Dictionary<string, string>(account.Properties));
		}

		public void Delete(Account account, string serviceId)
		{
			Change(serviceId, accounts => accounts.Remove(account.Username));
		}

		static void Change(string serviceId, System.Action<Dictionary<string, Dictionary<string, string>>> change)
		{
			lock (gate)
			{
				var all = Load();
				if (!all.TryGetValue(serviceId, out var accounts))
					all[serviceId] = accounts = new Dictionary<string, Dictionary<string, string>>();
				change(accounts);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
			}
		}

		static Dictionary<string, Dictionary<string, Dictionary<string, string>>> Load() => File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(File.ReadAllText(FilePath))
			: new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
	}
}
