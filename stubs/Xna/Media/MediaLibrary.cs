// Stand-in for XNA 3.1's MediaLibrary, SongCollection, Song and Artist (Microsoft.Xna.Framework.Media): a
// source's songs are the audio files in its folder, named from the file, by the folder as artist.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        static readonly string[] Extensions = { ".mp3", ".wma", ".ogg", ".wav", ".flac", ".m4a" };
        readonly MediaSource source;

        public MediaLibrary(MediaSource mediaSource)
        {
            source = mediaSource;
        }

        public SongCollection Songs
        {
            get
            {
                List<Song> songs = new List<Song>();
                Artist artist = new Artist(source.Name);
                foreach (FileInfo file in source.Folder.GetFiles())
                {
                    if (Array.IndexOf(Extensions, file.Extension.ToLowerInvariant()) >= 0)
                    {
                        songs.Add(new Song(Path.GetFileNameWithoutExtension(file.Name), artist));
                    }
                }
                songs.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
                return new SongCollection(songs);
            }
        }
    }

    /// <summary>
    /// XNA's SongCollection also has an indexer; this one offers only Count and enumeration.
    /// </summary>
    public sealed class SongCollection : IEnumerable<Song>
    {
        readonly List<Song> songs;

        internal SongCollection(List<Song> songs)
        {
            this.songs = songs;
        }

        public int Count
        {
            get { return songs.Count; }
        }

        public IEnumerator<Song> GetEnumerator()
        {
            return songs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// XNA's Song also has Album, Duration, Genre and PlayCount; this one has only Name and Artist.
    /// </summary>
    public sealed class Song
    {
        internal Song(string name, Artist artist)
        {
            Name = name;
            Artist = artist;
        }

        public string Name { get; private set; }

        public Artist Artist { get; private set; }
    }

    /// <summary>
    /// XNA's Artist exposes Name, Albums and Songs; this one keeps the name only for ToString.
    /// </summary>
    public sealed class Artist
    {
        readonly string name;

        internal Artist(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
