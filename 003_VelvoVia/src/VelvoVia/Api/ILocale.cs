/*
 * Platform contract returning the current locale string, which RouteCamerasViewModel passes as the
 * autocomplete language.
 */
namespace VelvoVia
{
    public interface ILocale
    {
        string GetCurrent();
    }
}
