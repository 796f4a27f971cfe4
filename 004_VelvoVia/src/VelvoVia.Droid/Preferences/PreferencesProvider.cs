/*
 * Stores and reads boolean settings in one private Android shared-preferences file named by
 * appPreferencesNameString, using the application context that Setup holds. Each call opens the
 * preferences again instead of keeping a reference.
 */
using Android.Content;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;

namespace VelvoVia.Droid
{
    [MvvmDroidLazySingletonWithInterface]
    public class PreferencesProvider : IPreferencesProvider
    {
        public static string appPreferencesNameString = "velvovia";
        public PreferencesProvider()
        {
        }

        public void SaveSettingBool(string key, bool value)
        {
            var editor = Setup.ApplicationContext.GetSharedPreferences(appPreferencesNameString, FileCreationMode.Private).Edit();
            editor.PutBoolean(key, value);
            // Commit writes synchronously, so the value is stored before the method returns.
            editor.Commit();
        }

        public bool LoadSettingBool(string key, bool defaultValue)
        {
            var preferences = Setup.ApplicationContext.GetSharedPreferences(appPreferencesNameString, FileCreationMode.Private);
            // When the key has never been saved, defaultValue is returned.
            return preferences.GetBoolean(key, defaultValue);
        }
    }
}
