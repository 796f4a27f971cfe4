using System;
using System.IO;
using VelvoVia;

namespace VelvoVia.Tests
{
	/// <summary>A fresh device storage folder, as a fresh install has.</summary>
	public class DeviceFolder : ILocalStorageProvider
	{
		public DeviceFolder()
		{
			DocumentsFolderPath = Path.Combine(Path.GetTempPath(), "velvovia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DocumentsFolderPath);
		}

		public string DocumentsFolderPath { get; private set; }

		public void RefreshStorageIfNeeded(string filePath)
		{
		}
	}
}
