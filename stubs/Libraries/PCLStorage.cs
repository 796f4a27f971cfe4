// Stand-in for PCLStorage (portable file system access): not served. Works over System.IO.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
	public enum CreationCollisionOption
	{
		ReplaceExisting,
		OpenIfExists
	}

	public enum FileAccess
	{
		Read,
		ReadAndWrite
	}

	public interface IFile
	{
		string Name { get; }
		string Path { get; }
		Task<Stream> OpenAsync(FileAccess fileAccess);
		Task DeleteAsync();
	}

	public interface IFolder
	{
		string Path { get; }
		Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
		Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
		Task<IFile> GetFileAsync(string name);
		Task<IList<IFile>> GetFilesAsync();
	}

	public interface IFileSystem
	{
		Task<IFolder> GetFolderFromPathAsync(string path);
	}

	public static class FileSystem
	{
		public static IFileSystem Current { get; } = new DesktopFileSystem();
	}

	class DesktopFileSystem : IFileSystem
	{
		public Task<IFolder> GetFolderFromPathAsync(string path)
		{
			return Task.FromResult<IFolder>(Directory.Exists(path) ? new FileSystemFolder(path) : null);
		}
	}

	class FileSystemFile : IFile
	{
		public FileSystemFile(string path)
		{
			Path = path;
		}

		public string Name => System.IO.Path.GetFileName(Path);
		public string Path { get; private set; }

		public Task<Stream> OpenAsync(FileAccess fileAccess)
		{
			Stream stream = fileAccess == FileAccess.Read
				? File.OpenRead(Path)
				: File.Open(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
			return Task.FromResult(stream);
		}

		public Task DeleteAsync()
		{
			if (!File.Exists(Path))
				throw new FileNotFoundException("File not found", Path);
			File.Delete(Path);
			return Task.CompletedTask;
		}
	}

	class FileSystemFolder : IFolder
	{
		public FileSystemFolder(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
		{
			var path = System.IO.Path.Combine(Path, desiredName);
			// The option is ignored, so an existing folder is kept with its contents. PCLStorage's
			// ReplaceExisting deletes that folder and creates it again.
			Directory.CreateDirectory(path);
			return Task.FromResult<IFolder>(new FileSystemFolder(path));
		}

		public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
		{
			var path = System.IO.Path.Combine(Path, desiredName);
			// File.Create empties an existing file whatever the option, so OpenIfExists also
			// replaces its contents here. PCLStorage keeps the existing file for that option.
			File.Create(path).Dispose();
			return Task.FromResult<IFile>(new FileSystemFile(path));
		}

		public Task<IFile> GetFileAsync(string name)
		{
			var path = System.IO.Path.Combine(Path, name);
			if (!File.Exists(path))
				throw new FileNotFoundException("File not found", path);
			return Task.FromResult<IFile>(new FileSystemFile(path));
		}

		public Task<IList<IFile>> GetFilesAsync()
		{
			return Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(p => (IFile)new FileSystemFile(p)).ToList());
		}
	}
}
