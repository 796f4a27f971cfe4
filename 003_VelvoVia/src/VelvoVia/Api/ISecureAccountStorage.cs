/*
 * Platform contract storing a string dictionary per user name, with lookups for the first user or
 * the first user having a given key and value.
 */
using System.Collections.Generic;

namespace VelvoVia
{
    public interface ISecureAccountStorage
    {
        string FindFirstUser();

        string FindFirstUserHaving(string key, string value);

        Dictionary<string, string> LoadAccount(string userName);

        void SaveAccount(string userName, IDictionary<string, string> properties);

        void RemoveAccount(string userName);

        void ClearAccounts();
    }
}
