/*
 * Plays its songs in order, one after another, going back to the first after the last. Play must
 * be polled over and over. It starts the next song only when the media player has just gone from
 * Playing to Stopped, and it records the state on every call to catch that change.
 */
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    class Music : Collection<Song>
    {
        int nextSong;
        MediaState previousMediaState;

        public Music(ContentManager content)
        {
            MediaPlayer.IsRepeating = false;
            MediaPlayer.IsShuffled = false;
            MediaPlayer.Volume = 0.25f;

            // Starting as Playing means the first Play call made while the player is stopped
            // starts song 0.
            previousMediaState = MediaState.Playing;
            nextSong = 0;
        }

        public void Play()
        {
            if ((MediaPlayer.State == MediaState.Stopped) && (previousMediaState == MediaState.Playing))
            {
                //call the next song
                MediaPlayer.Play(this[nextSong]);
                //create a new index number for the next song
                nextSong++;

                // With three songs, the counter wraps to 0 after index 2 is played.
                if (nextSong > (this.Count - 1))
                {
                    nextSong = 0;
                }
            }

            previousMediaState = MediaPlayer.State;
        }

        public void AddSong(Song newSong)
        {
            this.Add(newSong);
        }
        public void Stop()
        {
            MediaPlayer.Stop();
        }
        public void Pause()
        {
            MediaPlayer.Pause();
        }
        public void Resume()
        {
            MediaPlayer.Resume();
        }
    }
}
