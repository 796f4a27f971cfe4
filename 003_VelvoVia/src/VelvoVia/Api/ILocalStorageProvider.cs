/*
 * Platform contract exposing the documents folder path and a per-file storage refresh.
 */
namespace VelvoVia
{
    public interface ILocalStorageProvider
    {
        string DocumentsFolderPath { get;}

        void RefreshStorageIfNeeded(string filePath);
    }
}
