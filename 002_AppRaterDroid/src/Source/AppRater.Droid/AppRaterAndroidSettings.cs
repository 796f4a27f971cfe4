/*
 * Android settings for the rating prompt: dialog theme flags, string resource IDs for the dialog
 * texts, and a Play Store URL prefix.
 */
namespace AppRater.Droid
{
	public class AppRaterAndroidSettings : AppRaterPlatformSettings
	{
		/// <summary>
		/// Each read returns a new instance.
		/// </summary>
		public static AppRaterAndroidSettings Default
		{
			get { return new AppRaterAndroidSettings(); }
		}

		public bool DialogHasDarkTheme = true;
		public bool IsDialogThemeSet = true;
		public int DialogTitleResourceId;
		public int RateMessageResourceId;
		public int RateButtonResourceId;
		public int RateLaterResourceId;
		public int CancelButtonResourceId;

		private AppRaterAndroidSettings()
		{
			LaunchUrlStart = "https://play.google.com/store/apps/details?id=";
		}
	}
}
