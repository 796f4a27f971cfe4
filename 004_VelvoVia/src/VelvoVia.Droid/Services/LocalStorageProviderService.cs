/*
 * Supplies a storage root and media-scan requests on Android. The documents path is the external
 * storage root when external media is mounted; otherwise it is the personal folder reported by
 * .NET. After writing a file, callers can ask the system media scanner to index it.
 */
using System;
using VelvoVia;
using Android.OS;
using Java.IO;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Database;
using Android.Provider;

using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using VelvoVia.Droid;

namespace VelvoVia.Droid
{
    [MvvmDroidLazySingletonWithInterface]
    public class LocalStorageProviderService : ILocalStorageProvider
    {
        public String DocumentsFolderPath
        {
            get
            {
                if (Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted)
                {
                    return Android.OS.Environment.ExternalStorageDirectory.Path;
                }
                else
                {
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
            }
        }

        public void RefreshStorageIfNeeded(string filePath)
        {
            File file = new File(filePath);
            // The broadcast is sent through the application context, so no activity is needed; the
            // path is wrapped in a file URI as the scan intent expects.
            Android.App.Application.Context.SendBroadcast(new Intent(Intent.ActionMediaScannerScanFile, Android.Net.Uri.FromFile(file)));
        }
    }
}
