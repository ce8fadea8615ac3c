// Replacement for Microsoft.Xna.Framework.Storage, which MonoGame does not have, working on real
// files. The one storage device is a folder: the XNA_STORAGE_DIR environment variable when it is
// set, otherwise "valdaria" under the user's data folder. The selector completes at once with that
// device, and a container is a sub-folder named after the container.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        string _root;

        StorageDevice(string root)
        {
            _root = root;
        }

        static string RootPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("XNA_STORAGE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "valdaria");
                return dir;
            }
        }

        public bool IsConnected { get { return true; } }

        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(callback, state, new StorageDevice(RootPath));
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(_root, displayName);
            Directory.CreateDirectory(path);
            return CompletedResult.Complete(callback, state, new StorageContainer(path));
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        string _path;

        internal StorageContainer(string path)
        {
            _path = path;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(_path, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(_path, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(_path, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(_path, file), mode);
        }

        public void Dispose()
        {
        }
    }
}
