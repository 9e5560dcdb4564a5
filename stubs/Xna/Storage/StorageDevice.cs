// Stand-in for XNA 3.1's StorageDevice and StorageContainer (Microsoft.Xna.Framework.Storage): the one device is
// the folder XNA_STORAGE (default `storage` under the current directory), made when the device is chosen and
// disconnected when the folder is gone; a container is a subfolder of it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string folder;

        internal StorageDevice()
        {
            folder = Directory.CreateDirectory(Path.GetFullPath(Environment.GetEnvironmentVariable("XNA_STORAGE") ?? "storage")).FullName;
        }

        // The folder disappearing stands for the device being pulled out.
        public bool IsConnected
        {
            get { return Directory.Exists(folder); }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(folder, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
