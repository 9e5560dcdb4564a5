// Stand-in for XNA 3.1's MediaSource and MediaSourceType (Microsoft.Xna.Framework.Media): one LocalDevice source
// per folder named in the environment variable XNA_MUSIC (separated by the path separator); none when unset.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaSource
    {
        internal readonly DirectoryInfo Folder;

        MediaSource(string folder)
        {
            Folder = new DirectoryInfo(folder);
        }

        public string Name
        {
            get { return Folder.Name; }
        }

        public MediaSourceType MediaSourceType
        {
            get { return MediaSourceType.LocalDevice; }
        }

        public static IList<MediaSource> GetAvailableMediaSources()
        {
            List<MediaSource> sources = new List<MediaSource>();
            string folders = Environment.GetEnvironmentVariable("XNA_MUSIC");
            if (folders != null)
            {
                foreach (string folder in folders.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
                {
                    sources.Add(new MediaSource(folder));
                }
            }
            return sources;
        }
    }

    public enum MediaSourceType
    {
        LocalDevice,
    }
}
