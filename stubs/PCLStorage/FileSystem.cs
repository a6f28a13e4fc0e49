// Stand-in for PCLStorage: the app's local storage is a real folder, FileSystem.LocalStoragePath ($APP_DATA or ./appdata by default).
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum CreationCollisionOption
    {
        OpenIfExists,
        ReplaceExisting
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
    }

    public interface IFolder
    {
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public class FileSystem
    {
        public static string LocalStoragePath = Environment.GetEnvironmentVariable("APP_DATA") ?? "appdata";
        public static FileSystem Current { get; } = new FileSystem();

        /// <summary>
        /// Each read creates the folder when it is missing and wraps its full path in a new Folder,
        /// whereas PCLStorage gives the app's own local data folder on the device.
        /// </summary>
        public IFolder LocalStorage => new Folder(Directory.CreateDirectory(LocalStoragePath).FullName);
    }

    class Folder : IFolder
    {
        readonly string path;

        public Folder(string path)
        {
            this.path = path;
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            string p = System.IO.Path.Combine(path, name);
            return Task.FromResult(File.Exists(p) ? ExistenceCheckResult.FileExists
                : Directory.Exists(p) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string p = System.IO.Path.Combine(path, name);
            if (!File.Exists(p))
                throw new FileNotFoundException("File not found", p);
            return Task.FromResult<IFile>(new LocalFile(p));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string p = System.IO.Path.Combine(path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(p))
                File.WriteAllText(p, "");
            return Task.FromResult<IFile>(new LocalFile(p));
        }
    }

    class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file)
        {
            return Task.FromResult(File.ReadAllText(file.Path));
        }

        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            File.WriteAllText(file.Path, contents);
            return Task.CompletedTask;
        }
    }
}
