/*
 * Platform contract for saving and loading boolean settings by key, with a default.
 */
namespace VelvoVia
{
    public interface IPreferencesProvider
    {
        void SaveSettingBool(string key, bool value);

        bool LoadSettingBool(string key, bool defaultValue);
    }
}
