/*
 * Keeps user accounts in the Xamarin.Auth AccountStore under one fixed service ID, identified by
 * user name, with each account's properties held as a string dictionary. Every lookup scans all
 * accounts for that service, and the first match wins when several share a user name or property
 * value. ClearAccounts deletes accounts one user name at a time through RemoveAccount.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Accounts;
using Xamarin.Auth;
using Account = Xamarin.Auth.Account;
using Android.App;
using Android.Content;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using VelvoVia;

namespace VelvoVia.Droid
{
	[MvvmDroidLazySingletonWithInterface]
	public class SecureAccountStorageService : ISecureAccountStorage
	{
		private AccountStore accountStore;
		private const string serviceId = "VelvoVia";

		public SecureAccountStorageService()
		{
			this.accountStore = AccountStore.Create(Android.App.Application.Context);
		}

		private Account GetAccount(string userName)
		{
			// Returns null when no account for the service has this user name; with duplicate
			// names, the first in store order is used.
			return this.accountStore.FindAccountsForService(serviceId).FirstOrDefault(account => account.Username == userName);
		}

		/// <summary>
		/// Any exception while reading the store is swallowed and reported as null, the same result
		/// as an empty store.
		/// </summary>
		public string FindFirstUser()
		{
			try
			{
				var accounts = this.accountStore.FindAccountsForService(serviceId);
				if (accounts != null && accounts.Count() > 0)
				{
					Account account = accounts.First();
					if (account != null)
						return account.Username;
				}
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		public string FindFirstUserHaving(string key, string value)
		{
			// Compares property values by exact, case-sensitive string equality, and skips
			// accounts that lack the key.
			var account = this.accountStore.FindAccountsForService(serviceId).FirstOrDefault(acc => acc.Properties.ContainsKey(key) && acc.Properties[key] == value);
			if (account == null)
			{
				return null;
			}

			return account.Username;
		}

		public Dictionary<string, string> LoadAccount(string userName)
		{
			var account = this.GetAccount(userName);
			if (account != null)
			{
				// An unknown user yields null, which callers must tell apart from an account with
				// no properties.
				return account.Properties;
			}

			return null;
		}

		public void SaveAccount(string userName, IDictionary<string, string> properties)
		{
			this.accountStore.Save(new Account(userName, properties), serviceId);
		}

		public void RemoveAccount(string userName)
		{
			var account = this.GetAccount(userName);
			if (account != null)
			{
				this.accountStore.Delete(account, serviceId);
			}
		}

		public void ClearAccounts()
		{
			var accounts = this.accountStore.FindAccountsForService(serviceId);

			// Each removal looks the account up again by user name through RemoveAccount.
			foreach (var account in accounts)
			{
				this.RemoveAccount(account.Username);
			}
		}
	}
}
