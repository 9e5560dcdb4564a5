// Stand-in for XNA 3.1's MediaPlayer, MediaQueue and MediaState (Microsoft.Xna.Framework.Media): keeps the queue,
// the active song, the state and shuffle, and raises ActiveSongChanged. Nothing is heard.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        static readonly MediaQueue queue = new MediaQueue();
        static readonly Random random = new Random();
        static List<Song> songs = new List<Song>();
        static int index;
        static TimeSpan started;

        public static event EventHandler ActiveSongChanged;

        public static bool IsShuffled { get; set; }

        public static bool IsRepeating { get; set; }

        public static float Volume { get; set; }

        public static MediaState State { get; private set; }

        public static bool GameHasControl
        {
            // Always true in this stub, unlike XNA, where it turns false while the user plays
            // their own music through the Guide.
            get { return true; }
        }

        public static TimeSpan PlayPosition
        {
            // Counts from the last Start on the game clock, so it keeps running while paused,
            // unlike XNA, whose position holds during a pause.
            get { return State == MediaState.Stopped ? TimeSpan.Zero : GameClock.Now - started; }
        }

        public static MediaQueue Queue
        {
            get { return queue; }
        }

        public static void Play(SongCollection songs, int index)
        {
            MediaPlayer.songs = new List<Song>(songs);
            Start(index);
        }

        public static void Play(Song song)
        {
            songs = new List<Song> { song };
            Start(0);
        }

        public static void Stop()
        {
            State = MediaState.Stopped;
        }

        public static void Pause()
        {
            State = MediaState.Paused;
        }

        public static void Resume()
        {
            State = MediaState.Playing;
        }

        public static void MoveNext()
        {
            if (songs.Count > 0)
            {
                Start(IsShuffled ? random.Next(songs.Count) : (index + 1) % songs.Count);
            }
        }

        static void Start(int next)
        {
            Song previous = queue.ActiveSong;
            index = next;
            queue.ActiveSong = songs[index];
            started = GameClock.Now;
            State = MediaState.Playing;
            if (queue.ActiveSong != previous && ActiveSongChanged != null)
            {
                ActiveSongChanged(null, EventArgs.Empty);
            }
        }
    }

    public sealed class MediaQueue
    {
        public Song ActiveSong { get; internal set; }
    }

    public enum MediaState
    {
        Stopped,
        Playing,
        Paused,
    }
}
