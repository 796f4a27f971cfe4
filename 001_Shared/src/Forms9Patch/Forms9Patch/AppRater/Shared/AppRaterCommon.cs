using System;

namespace AppRater
{
	/// <summary>
	/// Identifying information about the application
	/// </summary>
	public class ApplicationInfo
	{
		/// <summary>
		/// Application name
		/// </summary>
		public string ApplicationName;

		/// <summary>
		/// Version name
		/// </summary>
		public string VersionName;
	}

	/// <summary>
	/// Main class for the library
	/// </summary>
	public class AppRaterSettings
	{
		/// <summary>
		/// Days after the first launch till the dialog will be shown
		/// </summary>
		public int ReminderNumDays = 3;

		/// <summary>
		/// Days extension on the second dialognotification
		/// </summary>
		public int ReminderNumDaysSecondChance = 7;

		/// <summary>
		/// Number of app launches till the dialog will be shown
		/// </summary>
		public int ReminderNumLaunches = 3;

		/// <summary>
		/// Number of app launches extension on the second dialognotification
		/// </summary>
		public int ReminderNumLaunchesSecondChance = 5;

		/// <summary>
		/// true if the dialog will contain a cancel button
		/// </summary>
		public bool HasCancelButton = true;

		/// <summary>
		/// true if we want to display the dialog when the app version number changes
		/// </summary>
		public bool IsVersionCheckEnabled = true;


		/// <summary>
		/// App settings
		/// </summary>
		public AppRaterSettings ()
		{

		}

	    /// <summary>
	    /// Default settings.
	    /// </summary>
	    public static AppRaterSettings Default
	    {
	        // Each read builds a new instance, so a caller can change the returned settings
	        // without affecting anyone else.
	        get {
	            return new AppRaterSettings();

	        }
	    }
	}

    /// <summary>
    /// Platform-dependent settings
    /// </summary>
	public class AppRaterPlatformSettings
	{
		/// <summary>
		/// General part of the URL for the application.
		/// </summary>
		public string LaunchUrlStart { get; set; }

		/// <summary>
		/// ID of the shop
		/// </summary>
		public string StoreID;

		/// <summary>
		/// Construtor
		/// </summary>
		public AppRaterPlatformSettings ()
		{
		}
	}

    /// <summary>
    /// Common funtionality of the library for all platforms
    /// </summary>
    public class AppRaterCommon
    {
	    #region "Constants"

        /// <summary>
        /// Name of the preferences group
        /// </summary>
        protected const string PreferencesGroupName = "zen_forms_apprater";

	    /// <summary>
	    /// Name of the potential lanchcount preferences element
	    /// </summary>
	    protected const string PreferencesLaunchCountProperty = "launch_count";

	    /// <summary>
	    /// Name of the potential date of first lanch preferences element
	    /// </summary>
	    protected const string PreferencesFirstLaunchedDateProperty = "date_firstlaunch";

	    /// <summary>
	    /// Name of the potential alreadyrated preferences element
	    /// </summary>
	    protected const string PreferencesAlreadyRatedProperty = "already_rated";

	    /// <summary>
	    /// Name of the potential canceled preferences element
	    /// </summary>
	    protected const string PreferencesCanceledProperty = "canceled";

	    /// <summary>
	    /// Name of the potential remindmelater preferences element
	    /// </summary>
	    protected const string PreferencesRemindLaterProperty = "remindmelater";

	    /// <summary>
	    /// Name of the potential app version preferences element
	    /// </summary>
	    protected const string PreferencesAppVersionProperty = "app_version_name";

        #endregion

        #region "Properties"

        /// <summary>
        /// Raterparameters
        /// </summary>
        protected readonly AppRaterSettings settings;

        /// <summary>
        /// Platformdependent settings
        /// </summary>
        protected readonly AppRaterPlatformSettings platformSettings;

        /// <summary>
        /// Application Info
        /// </summary>
        protected ApplicationInfo AppInfo;

        // do we have data?
        /// <summary>
        /// Have we read the data?
        /// </summary>
        protected bool DataValid;

        // current launches
        /// <summary>
        /// Number of launches
        /// </summary>
        protected long launches;

        // date of the first launch
        /// <summary>
        /// Date of the first launch.
        /// </summary>
        protected DateTime firstLaunchDate;

        // are we rated already?
        /// <summary>
        /// Are we already rated?
        /// </summary>
        protected bool alreadyRated;

        // second chance notification
        /// <summary>
        /// Is this a second chance?
        /// If it is, the dialog will be shown later.
        /// </summary>
        protected bool isSecondChance;

        // is the user canceled the dialog?
        /// <summary>
        /// If it is, the user cancelled the dialog.
        /// </summary>
        protected bool canceled;

        // stored app version
        /// <summary>
        /// The app version from the last time
        /// </summary>
        protected string storedAppVersionString;

	    #endregion


		#region Public interface

		/// <summary>
		/// Evaluation of the settings
		/// </summary>
		/// <param name="forceShow">Do we want to force showing of the dialog?</param>
		/// <returns></returns>
		public static bool ShowRatingDialog(bool forceShow = false)
        {
            // Throws until a platform-dependent subclass has been constructed, because that
            // constructor is what sets Instance.
            CheckInstance();

            // DataValid becomes true in ResetAllData, which AppLaunch reaches when the app version
            // changes; calling this before AppLaunch throws.
            if (!Instance.DataValid)
				throw new Exception("AppRater: Please call AppLaunch first!");

            // Forcing skips the already-rated check but never the canceled one. It also skips the
            // launch and day thresholds that AppLaunch applies.
            if (Instance.DialogIsAllowed(forceShow))
            {
                Instance.ShowDialogAndEvaluate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reset all data as a new app started
        /// </summary>
        public static void ResetData()
		{
            CheckInstance();

			// This must run before ResetAllData, which reads AppInfo.VersionName.
			Instance.CreateApplicationInfo();
			Instance.ResetAllData();
			// Saves the reset state so it is what ReadData loads on the next launch.
			Instance.WriteData();
		}

		/// <summary>
		/// Call this function before ShowRatingDialog
		/// </summary>
		public static void AppLaunch()
		{
			CheckInstance();

			Instance.AppLaunchCore();
		}
		#endregion


        /// <summary>
        /// Constructor
        /// Protected so that only platform-dependent descendants can create it.
        /// </summary>
        /// <param name="raterSettings">Rater Settings</param>
        /// <param name="platformSpecificSettings">Platform-dependent parameters</param>
        protected AppRaterCommon(AppRaterSettings raterSettings, AppRaterPlatformSettings platformSpecificSettings)
        {
            settings = raterSettings;
            platformSettings = platformSpecificSettings;

            // The most recently constructed instance replaces any earlier one, and every static
            // entry point acts on it.
            Instance = this;
        }

        #region Singleton

        private static AppRaterCommon Instance { get; set; }

        private static void CheckInstance()
        {
            if (Instance == null)
            {
                throw new Exception("AppRater: Please call the platform-dependent Setup first!");
            }	
        }

        #endregion

        #region Main functionality

        private void AppLaunchCore()
        {
            try
            {
                // AppInfo has to exist before the version comparison below and before
                // ResetAllData.
                CreateApplicationInfo();

                // read saved parameters
                ReadData();

                // Check to see if user is running a new version of your App
                if (settings.IsVersionCheckEnabled)
                {
                    // If ReadData leaves storedAppVersionString null while VersionName is set,
                    // this counts as a new version and all counters and flags are reset.
                    if (AppInfo.VersionName != storedAppVersionString)
                    {
						// new version: let's reset data
                        ResetAllData();
                    }
                }

                // Increment the launch counter
                // after the version check
                launches++;

                // Show the dialog if neccessary
                if (!DialogIsAllowed(false))
					// if we should not show the dialog, 
					// there's no need to write back the data
                    return;

                // The launch counter was already incremented, so the current launch counts toward
                // the threshold. When the dialog is shown, that new count is saved only by one of
                // the three dialog callbacks.
                if (DialogMustBeShown())
                    ShowDialogAndEvaluate();
                else
					// we should write back - launch counter has changed
                    WriteData();
            }
            catch (Exception ex)
            {
                // Every exception, including one from a platform override, is logged and swallowed
                // so that app startup goes on.
                Log("Exception occured:" + ex);
            }
        }

        private void ShowDialogAndEvaluate()
        {
                    // Each callback saves its own state change. If the dialog closes without
                    // invoking any callback, nothing from this launch is saved.
                    ShowDialog(
                        () =>
                        {
                            // user wants to rate now
                            alreadyRated = true;
                            // Saving before DoRateNow keeps the rated flag even if opening the
                            // store takes the user out of the app.
                            WriteData();
                            DoRateNow(platformSettings.LaunchUrlStart);
                        },
                        () =>
                        {
                            // user wants to remind it later
                            firstLaunchDate = DateTime.Now;
                            // Reminding later restarts both the day window and the launch count,
                            // and switches to the second-chance thresholds.
                            launches = 0;
                            isSecondChance = true;
                            WriteData();
                        },
                        () =>
                        {
                            // cancel
                            canceled = true;
                            // Once canceled, the dialog never appears again, even when forced,
                            // until a reset or a version change.
                            WriteData();
                        }
                    );
        }

        /// <summary>
        /// Check if we are allowed to check the dialog
        /// </summary>
        /// <param name="force">Do we want to force showing the dialog?</param>
        /// <returns>True if it is allowed</returns>
        private bool DialogIsAllowed(bool force)
        {
            // if we've already set this app to a final state (rated or canceled)
            // we still may call the dialog if we force it, unless canceled.
            if (force)
                return !canceled;

            // otherwiseif neither of the states is true
            return !canceled && !alreadyRated;
        }

        /// <summary>
        /// We may or not show the dialog, depening on the number of launches and number of days
        /// if it is a second chance notification, these thresholds are different
        /// </summary>
        /// <returns>True if the dialog is to be shown</returns>
        protected bool DialogMustBeShown()
        {
            // With the defaults, the first prompt needs 3 launches and 3 days; the second-chance
            // prompt needs 5 launches and 7 days.
            int launchesThreshold = isSecondChance ? settings.ReminderNumLaunchesSecondChance : settings.ReminderNumLaunches;
            int daysThreshold = isSecondChance ? settings.ReminderNumDaysSecondChance : settings.ReminderNumDays;

            // Both limits must be met. For example, with 3 days and 3 launches, a third launch on
            // day 2 does not show the dialog, but the next launch on or after day 3 does.
            if (launches >= launchesThreshold
                && DateTime.Now >= firstLaunchDate.AddDays(daysThreshold))
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// Resets data to default values.
		/// </summary>
		protected void ResetAllData()
        {
			launches = 0;
			firstLaunchDate = DateTime.Now;
			alreadyRated = false;
			// Clearing the second-chance flag puts the original, shorter thresholds back into
			// effect.
			isSecondChance = false;
			canceled = false;
			// AppInfo must already be created here, otherwise this line throws a
			// NullReferenceException.
			storedAppVersionString = AppInfo.VersionName;
			// Marks the state as usable, so ShowRatingDialog stops throwing.
			DataValid = true;
		}

        #endregion

        #region Platform-dependent expectations
        // The descendant classes are expected to override these methods.

        /// <summary>
        /// Creates the platform-dependent ApplicationInfo
        /// </summary>
        protected virtual void CreateApplicationInfo()
        {
        }

        /// <summary>
        /// Shows the dialog
        /// </summary>
        /// <param name="rateAction">What to perform if we want to rate now</param>
        /// <param name="remindLaterAction">What to perform if we want to remind later</param>
        /// <param name="cancelAction">What to perform if the user cancels the dialog</param>
        protected virtual void ShowDialog(Action rateAction, Action remindLaterAction, Action cancelAction)
        {
        }

        /// <summary>
        /// Read the settings
        /// </summary>
        protected virtual void ReadData()
        {
        }

        /// <summary>
        /// Write back the settings
        /// </summary>
        protected virtual void WriteData()
        {
        }

        /// <summary>
        /// Redirects the user to the proper page
        /// </summary>
        protected virtual void DoRateNow(string url)
        {
        }

        /// <summary>
        /// Logging function
        /// </summary>
        protected virtual void Log(string s)
        {
        }

        #endregion
    }
}
