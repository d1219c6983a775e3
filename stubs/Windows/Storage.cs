// Stand-in for the Windows Runtime: application data and files, kept in real folders of this
// machine, one set per app.
using System;
using System.IO;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption { ReplaceExisting = 1 }

    public enum FileAccessMode { Read = 0, ReadWrite = 1 }

    /// <summary>
    /// The app's folders lie under the user's local application data, in Packages/FAMILYNAME.
    /// </summary>
    public sealed class ApplicationData
    {
        private static readonly ApplicationData _current = new ApplicationData();

        public static ApplicationData Current { get { return _current; } }

        public StorageFolder LocalFolder { get { return Folder("LocalState"); } }
        public StorageFolder RoamingFolder { get { return Folder("RoamingState"); } }
        public StorageFolder TemporaryFolder { get { return Folder("TempState"); } }

        private static StorageFolder Folder(string name)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                "Packages", Package.Current.Id.FamilyName, name);
            Directory.CreateDirectory(path);
            return new StorageFolder(path);
        }
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path) { Path = path; }

        public string Path { get; private set; }

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            return AsyncOperation<StorageFile>.Run(() =>
            {
                var path = global::System.IO.Path.Combine(Path, desiredName);
                File.WriteAllBytes(path, new byte[0]);
                return new StorageFile(path);
            });
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return AsyncOperation<StorageFile>.Run(() =>
            {
                var path = global::System.IO.Path.Combine(Path, name);
                if (!File.Exists(path))
                    throw new FileNotFoundException("The system cannot find the file specified.", path);
                return new StorageFile(path);
            });
        }

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name)
        {
            return AsyncOperation<StorageFolder>.Run(() =>
            {
                var path = global::System.IO.Path.Combine(Path, name);
                if (!Directory.Exists(path))
                    throw new FileNotFoundException("The system cannot find the file specified.", path);
                return new StorageFolder(path);
            });
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path) { Path = path; }

        public string Path { get; private set; }

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            return AsyncOperation<IRandomAccessStream>.Run(() => (IRandomAccessStream)new FileRandomAccessStream(accessMode == FileAccessMode.Read
                ? new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read)
                : new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)));
        }
    }
}

namespace Windows.Storage.Streams
{
    /// <summary>
    /// No members here; the Windows Runtime interface has Size, Position, Seek and its input and
    /// output stream methods.
    /// </summary>
    public interface IRandomAccessStream : IDisposable { }

    internal sealed class FileRandomAccessStream : IRandomAccessStream
    {
        internal readonly Stream Stream;

        internal FileRandomAccessStream(Stream stream) { Stream = stream; }

        public void Dispose() { Stream.Dispose(); }
    }
}

namespace System.IO
{
    using global::Windows.Storage.Streams;

    public static class WindowsRuntimeStreamExtensions
    {
        /// <summary>
        /// Hands back the underlying FileStream itself and works only on streams opened by this
        /// stub's StorageFile; anything else fails the cast.
        /// </summary>
        public static Stream AsStreamForRead(this IRandomAccessStream windowsRuntimeStream)
        {
            return ((FileRandomAccessStream)windowsRuntimeStream).Stream;
        }

        public static Stream AsStreamForWrite(this IRandomAccessStream windowsRuntimeStream)
        {
            return ((FileRandomAccessStream)windowsRuntimeStream).Stream;
        }
    }
}
