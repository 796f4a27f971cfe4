/*
 * Stands in for the phone's services, behind five core interfaces, in one object. Each instance
 * gets its own new temp folder for storage. The position is fixed at Stephansplatz. Location
 * updates arrive as a single delayed event fed through FeedCoordinates. Accounts and bool
 * preferences live in dictionaries that last only as long as the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common;

namespace VelvoVia.Tests
{
	/// <summary>The phone's services as the core asks for them: storage in a fresh folder, a settable position, accounts and preferences in memory.</summary>
	public class FakeDevice : ILocalStorageProvider, ILocationService, ISecureAccountStorage, IPreferencesProvider, IPresentationModeController
	{
		public static readonly Coordinate Stephansplatz = new Coordinate(48.2085, 16.3721);

		readonly Dictionary<string, Dictionary<string, string>> accounts = new Dictionary<string, Dictionary<string, string>>();
		readonly Dictionary<string, bool> preferences = new Dictionary<string, bool>();

		public FakeDevice()
		{
			DocumentsFolderPath = Path.Combine(Path.GetTempPath(), "velvovia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DocumentsFolderPath);
		}

		public string DocumentsFolderPath { get; private set; }
		public Coordinate Position { get; } = Stephansplatz;
		public AppWarning Warning { get; }

		public void RefreshStorageIfNeeded(string filePath) { }

		public event EventHandler<Location> LocationUpdate;
		public Task<Location> GetLastLocationAsync() => Task.FromResult(Here());
		public void Setup(LocationQoS qos) { }
		/// <summary>
		/// Sends one update about 10 ms later on a task continuation, not a stream.
		/// StopLocationUpdates does nothing, so an update already scheduled still arrives.
		/// </summary>
		public void StartLocationUpdates() => Task.Delay(10).ContinueWith(t => FeedCoordinates(Here()));
		public void StopLocationUpdates() { }
		public Task<AppStartError> Init(Action<AppStartError> callback) => Task.FromResult(AppStartError.NoError);
		public AppWarning GetAppWarnings() => Warning;
		/// <summary>
		/// With no subscribers the update is dropped.
		/// </summary>
		public void FeedCoordinates(Location location) => LocationUpdate?.Invoke(this, location);
		/// <summary>
		/// Each call is stamped with the current UTC time and an accuracy of 5.
		/// </summary>
		Location Here() => new Location { Coordinate = Position, Timestamp = DateTime.UtcNow, HorizontalAccuracy = 5 };

		/// <summary>
		/// Returns the first key in the dictionary's enumeration order, which is the only user when
		/// there is one, or null when none is stored.
		/// </summary>
		public string FindFirstUser() { foreach (var name in accounts.Keys) return name; return null; }
		/// <summary>
		/// Finds no one, whatever key or value is asked for.
		/// </summary>
		public string FindFirstUserHaving(string key, string value) => null;
		/// <summary>
		/// Returns the stored dictionary itself, so a caller's changes to it alter the saved
		/// account.
		/// </summary>
		public Dictionary<string, string> LoadAccount(string userName) => accounts.TryGetValue(userName, out var a) ? a : null;
		/// <summary>
		/// Copies the properties, so later changes to the caller's dictionary do not reach the
		/// store. Saving under an existing name replaces that account.
		/// </summary>
		public void SaveAccount(string userName, IDictionary<string, string> properties) => accounts[userName] = new Dictionary<string, string>(properties);
		/// <summary>
		/// The null check matters because Dictionary.Remove throws on a null key.
		/// </summary>
		public void RemoveAccount(string userName) { if (userName != null) accounts.Remove(userName); }
		public void ClearAccounts() => accounts.Clear();

		public void SaveSettingBool(string key, bool value) => preferences[key] = value;
		/// <summary>
		/// Keys that were never saved give the caller's default.
		/// </summary>
		public bool LoadSettingBool(string key, bool defaultValue) => preferences.TryGetValue(key, out var v) ? v : defaultValue;

		public void RegisterAsSideMenuItem(Type viewModelType) { }
		public void SetSideMenuType(Type sidemenuVM) { }
	}
}
