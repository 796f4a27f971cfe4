/*
 * Keeps files in a "VelvoVia" folder inside the documents folder that the injected storage
 * provider reports, optionally in a named subfolder, and saves or loads whole objects as JSON
 * text. Each public method first resolves its folder through GetAppFolder, which creates any
 * missing folders, and then works on the file through PCLStorage. Loading and saving catch their
 * failures and log them instead of throwing, and a failed load returns a fresh T.
 */
using System;
using System.Collections.Generic;
using PCLStorage;
using System.Threading.Tasks;
using System.IO;
using Common;
using Newtonsoft.Json;

namespace VelvoVia
{
    [MvvmLazySingleton]
    public class StorageService
    {
        /// <summary>
        /// Supplies DocumentsFolderPath; it is set once by the constructor and read on every folder
        /// lookup.
        /// </summary>
        ILocalStorageProvider localStorage;
        
        public StorageService(ILocalStorageProvider lStorage)
        {
            localStorage = lStorage;
        }
        
        /// <summary>
        /// Opens or creates the VelvoVia folder under the documents folder; a null or empty
        /// folderName both mean that folder itself, otherwise a subfolder of that name is opened or
        /// created under it.
        /// </summary>
        async private Task<IFolder> GetAppFolder(string folderName = null)
        {
            IFolder folder = await FileSystem.Current.GetFolderFromPathAsync(localStorage.DocumentsFolderPath);
            IFolder appFolder = await folder.CreateFolderAsync("VelvoVia", CreationCollisionOption.OpenIfExists);

            if (!string.IsNullOrEmpty(folderName))
            {
                return await appFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
            }
            
            return appFolder;
        }
        
        async public Task<Stream> CreateFileAsync(string fileName, string folderName = null)
        {
            IFolder folder = await GetAppFolder(folderName);
            // ReplaceExisting discards any earlier content of the same name; the caller owns the
            // returned stream and must dispose it.
            IFile file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            return await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite);
        }
        
        async public Task<Stream> OpenFileAsync(string fileName, string folderName = null)
        {
            IFolder folder = await GetAppFolder(folderName);
            IFile file = await folder.GetFileAsync(fileName);
            return await file.OpenAsync(PCLStorage.FileAccess.Read);
        }
        
        async public Task DeleteFileAsync(string fileName, string folderName = null)
        {
            IFolder folder = await GetAppFolder(folderName);
            IFile file = await folder.GetFileAsync(fileName);
            await file.DeleteAsync();
        }

        /// <summary>
        /// Copies the folder's listing into a new list, so callers get a List they can change
        /// without touching the folder.
        /// </summary>
        async public Task<List<IFile>> EnumerateFiles(string folderName)
        {
            List<IFile> retVal = new List<IFile>();
            
            IFolder folder = await GetAppFolder(folderName);          
            var files = await folder.GetFilesAsync();
            
            foreach (IFile file in files)
            {
                retVal.Add(file);
            }
            
            return retVal;
        }

        /// <summary>
        /// Looks only in the VelvoVia folder itself, never in a subfolder; a missing file returns
        /// false without logging, while any other error is logged and also returns false.
        /// </summary>
        async public Task<bool> CheckIfFileExistsAsync(string fileName)
        {
            IFolder folder = await GetAppFolder();

            try
            {
                IFile file = await folder.GetFileAsync(fileName);
                return file != null;
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
                Logger.Log<DefaultLogFilter>(LogLevel.Error, String.Format("File {0} cannot be accessed: {1}", fileName, ex.Message));
            }
            return false;
        }
        
        /// <summary>
        /// Reads from the VelvoVia folder itself; a missing file or any read or parse error is
        /// logged as a warning, and the new() constraint lets the method hand back a
        /// default-constructed T instead.
        /// </summary>
        async public Task<T> LoadObjectAsync<T>(string filename) where T : new()
        {
            try
            {
                using (Stream stream = await OpenFileAsync(filename))
                {
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        string json = await streamReader.ReadToEndAsync();
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                Logger.Log<DefaultLogFilter>(LogLevel.Warning, "File not found on device: " + filename);
            }
            catch (Exception e)
            {
                Logger.Log<DefaultLogFilter>(LogLevel.Warning, "Exception while loading: " + e);
            }

            // Something went wrong: return default instance
            return new T();
        }
        
        /// <summary>
        /// Writes the JSON to the VelvoVia folder itself, replacing any existing file; errors are
        /// only logged, so the caller gets no sign that saving failed.
        /// </summary>
        async public Task SaveObjectAsync(string filename, object obj)
        {
            try
            {
                using (Stream stream = await CreateFileAsync(filename))
                {
                    // Disposing the writer inside the stream's using block flushes the buffered
                    // text before the stream is closed.
                    using (StreamWriter streamWriter = new StreamWriter(stream))
                    {
                        string data = JsonConvert.SerializeObject(obj);
                        await streamWriter.WriteAsync(data);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log<DefaultLogFilter>(LogLevel.Warning, String.Format("Exception while saving file {0}: {1}", filename, e));
            }
        }
    }
}
