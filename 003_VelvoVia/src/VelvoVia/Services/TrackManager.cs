/*
 * Keeps an in-memory list of tracks in sync with GPX files in a Routes storage folder, one file
 * per track, named after its server id. The constructor starts loading the stored files in the
 * background. Registering a track adds it to the list and writes its file, and deleting removes
 * both. Loading turns each file name back into an id and parses the GPX into a track.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using Common;
using PCLStorage;

namespace VelvoVia
{
	[MvvmLazySingleton]
	public class TrackManager
	{
		static string RoutesFolder = "Routes";
		static string GpxExtension = ".gpx";

		StorageService storageService;
		public List<Track> TrackList = new List<Track>();
		public TrackManager(StorageService sService)
		{
			storageService = sService;
			// Loading is not awaited, so TrackList may still be filling after construction, and
			// any failure is only logged.
			Initialize().Forget();
		}

		public async Task Initialize()
		{
			try
			{
				await LoadTracksAsync();
			}
			catch (Exception e)
			{
				Common.Logger.LogException(e);
			}
		}

		public Track GetTrackWithId(int id)
		{
			return TrackList.Find(r => r.ServerId == id);
		}

		public async Task RegisterAsync(Track newTrack)
		{
			TrackList.Add(newTrack);
			await SaveAsync(newTrack);
		}

		public async Task LoadTracksAsync()
		{
			foreach (IFile file in await storageService.EnumerateFiles(RoutesFolder))
			{
				// Cuts the extension's length off the end of the name, e.g. "42.gpx" gives "42".
				string track = file.Name.Substring(0, file.Name.Length - TrackManager.GpxExtension.Length);
				try
				{
					// A name that is not a number throws here; that file is logged and skipped,
					// and the loop goes on to the next file.
					int trackId = Convert.ToInt32(track);
					Track loaded = await LoadAsync(file.Path, trackId);
					if (loaded != null)
					{
						TrackList.Add(loaded);
					}
				}
				catch (Exception e)
				{
					Common.Logger.LogException(e);
				}
			}
		}

		public async Task DeleteTrackAsync(Track t)
		{
			TrackList.Remove(t);
			await storageService.DeleteFileAsync(GetTrackName(t), RoutesFolder);
		}

		public async Task DeleteAllTracks()
		{
			foreach (Track track in TrackList)
			{
				await storageService.DeleteFileAsync(GetTrackName(track), RoutesFolder);
			}
			TrackList.Clear();
		}

		public async Task<Track> LoadAsync(string filename, int serverId)
		{
			try
			{
				using (Stream stream = await storageService.OpenFileAsync(filename, RoutesFolder))
				{
					Track track = VelvoViaGpx.Read(stream).ToTrack(serverId);
					Common.Logger.Log<Common.DefaultLogFilter>(Common.LogLevel.Info, $"Loading track {filename} succeeded.");
					return track;
				}
			}
			catch (FileNotFoundException)
			{
				Common.Logger.Log<Common.DefaultLogFilter>(Common.LogLevel.Warning, $"Track {filename} was not found in local storage.");
			}
			catch (Exception e)
			{
				Common.Logger.Log<Common.DefaultLogFilter>(Common.LogLevel.Error, $"Loading track {filename} failed: {e.Message}");
			}
			// Reached after either failure is logged, so callers get null instead of an exception.
			return null;
		}

		public async Task SaveAsync(Track mytrack)
		{
			using (Stream stream = await storageService.CreateFileAsync(GetTrackName(mytrack), RoutesFolder))
			{
				VelvoViaGpx.FromTrack(mytrack).Write(stream);
				Common.Logger.Log<Common.DefaultLogFilter>(Common.LogLevel.Info, $"Saving track with ID {mytrack.ServerId} succeeded.");
			}
		}

		string GetTrackName(Track mytrack)
		{
			// Id 42 gives "42.gpx", the same name LoadTracksAsync parses back into an id.
			return Convert.ToString(mytrack.ServerId) + GpxExtension;
		}
	}
}
