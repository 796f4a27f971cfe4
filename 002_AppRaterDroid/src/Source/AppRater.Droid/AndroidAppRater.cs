/*
 * Android side of the rating prompt. It fills in the hooks the shared base class calls: it shows
 * the rate, remind-later and optional cancel choices in an AlertDialog, opens the store page
 * through a view Intent, and loads and saves the rating state in a private SharedPreferences
 * group. Every one of these steps uses the Context passed to the constructor.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AppRater.Droid
{
	public class AndroidAppRater : AppRaterCommon
	{
		private readonly Context context;

		public AndroidAppRater(Context cnt, AppRaterSettings raterSettings, AppRaterAndroidSettings platformSpecificSettings) 
			: base(raterSettings, platformSpecificSettings)
		{
			context = cnt;
		}
			
		/// <summary>
		/// Builds an instance and drops the reference, so any lasting effect comes from the
		/// constructors.
		/// </summary>
		public static void Setup(Context newContext, AppRaterSettings raterSettings, AppRaterAndroidSettings platformSettings)
		{
			new AndroidAppRater(newContext, raterSettings, platformSettings);
		}

		protected override void DoRateNow(string url)
		{
			try
			{
				// The store ID from the platform settings is appended to the given URL, so the
				// Play prefix plus the ID forms the app's details link. A failure to start the
				// activity is only logged.
				var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url + platformSettings.StoreID));
				context.StartActivity(intent);
			}
			catch (Exception e)
			{
				Log("Exception: " + e);
			}
		}

		protected override void ShowDialog(Action rateAction, Action remindLaterAction, Action cancelAction)
		{
			var settings = platformSettings as AppRaterAndroidSettings;

			AlertDialog.Builder builder;
			// The AlertDialog.Builder overload that takes a theme needs API level 11 (Honeycomb).
			// Older devices, and settings with no theme set, fall back to the default theme.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb && settings.IsDialogThemeSet)
			{
				builder = new AlertDialog.Builder(context, settings.DialogHasDarkTheme
					? AlertDialog.ThemeHoloDark
					: AlertDialog.ThemeHoloLight);
			}
			else
			{
				builder = new AlertDialog.Builder(context);
			}

			// The title resource is used as a format string, with {0} replaced by the application
			// name taken from AppInfo.
			builder.SetTitle(string.Format(context.GetString(settings.DialogTitleResourceId), 
				AppInfo.ApplicationName));
			builder.SetMessage(context.GetString(settings.RateMessageResourceId));
			// Back-key dismissal is allowed only when a cancel button is configured. This reads
			// the base class settings field, not the local Android settings.
			builder.SetCancelable(this.settings.HasCancelButton);

			var dlg = builder.Create();

			// Each button runs its action first and then hides the dialog.
			dlg.SetButton2(context.GetString(settings.RateButtonResourceId), 
				(s, ev) => 
				{ 
					rateAction();
					dlg.Hide(); 
				});
			
			dlg.SetButton3(context.GetString(settings.RateLaterResourceId), 
				(s, ev) => 
				{ 
					remindLaterAction();
					dlg.Hide(); 
				});

			if(this.settings.HasCancelButton)
				dlg.SetButton(context.GetString(settings.CancelButtonResourceId), (s, ev) => { cancelAction(); dlg.Hide(); });

			dlg.Show();
		}

		protected override void ReadData()
		{
			ISharedPreferences prefs = context.GetSharedPreferences(PreferencesGroupName, FileCreationMode.Private);
			alreadyRated = prefs.GetBoolean(PreferencesAlreadyRatedProperty, false);
			isSecondChance = prefs.GetBoolean(PreferencesRemindLaterProperty, false);
			canceled = prefs.GetBoolean(PreferencesCanceledProperty, false);
			launches = prefs.GetLong(PreferencesLaunchCountProperty, 0);

			long ticks = prefs.GetLong(PreferencesFirstLaunchedDateProperty, 0);
			// A tick count of zero means no date was stored yet, so the current time is used. It
			// is saved only when WriteData runs.
			if (ticks == 0)
			{
				firstLaunchDate = DateTime.Now;
			}
			else
			{
				firstLaunchDate = new DateTime(ticks);
			}

			storedAppVersionString = prefs.GetString(PreferencesAppVersionProperty, "none");
			DataValid = true;
		}

		protected override void WriteData()
		{
			ISharedPreferences prefs = context.GetSharedPreferences(PreferencesGroupName, FileCreationMode.Private);
			ISharedPreferencesEditor editor = prefs.Edit();

			editor.PutBoolean(PreferencesAlreadyRatedProperty, alreadyRated);
			editor.PutBoolean(PreferencesRemindLaterProperty, isSecondChance);
			editor.PutBoolean(PreferencesCanceledProperty, canceled);
			// Stored as ticks so that ReadData can rebuild it with new DateTime(ticks).
			editor.PutLong(PreferencesFirstLaunchedDateProperty, firstLaunchDate.Ticks);
			editor.PutLong(PreferencesLaunchCountProperty, launches);
			editor.PutString(PreferencesAppVersionProperty, storedAppVersionString);

			// Apply updates the preferences in memory at once and writes them to disk in the
			// background, without returning a result.
			editor.Apply();
		}

		protected override void CreateApplicationInfo()
		{
			PackageManager pm = context.PackageManager;
			Android.Content.PM.ApplicationInfo ai = null;
			PackageInfo pi = null;

			try
			{
				// Both lookups use this app's own package name. If the name is not found, the
				// exception is printed and ai and pi stay null.
				ai = pm.GetApplicationInfo(context.ApplicationInfo.PackageName, 0);
				pi = pm.GetPackageInfo(context.ApplicationInfo.PackageName, 0);
			}
			catch (PackageManager.NameNotFoundException e)
			{
				Console.WriteLine("exception: " + e.Message);
			}

			AppInfo = new ApplicationInfo();
			AppInfo.ApplicationName = pm.GetApplicationLabel(ai);
			AppInfo.VersionName = pi.VersionName;
		}
	}
}
