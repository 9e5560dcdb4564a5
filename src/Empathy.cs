/*
 * Manages playback from the player's own music library and the on-screen song name or clock. The
 * constructor picks the first local media source, and PlayRandomSong starts a shuffled queue at a
 * random song. ChangeDevice cycles through the media sources and sets needsChange, so the next
 * Play rebuilds the library and starts over instead of skipping a track. The ActiveSongChanged
 * handler keeps songName current, and Draw shows it in a band or shows the time, depending on
 * settings and menu state. Each media call is wrapped so that any failure is silently ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    class Empathy
    {
        SpriteFont largeFont;
        SpriteFont normalFont;

        Texture2D background;

        bool showDeviceChange = false;
        string songName;
        int selectedMediaSource = 0;

        bool needsChange = false;

        MediaLibrary mediaLibrary;
        MediaSource mediaSource;

        SongCollection collection;
        Color color = new Color(255, 255, 255, 150);

        public Empathy(Game game)
        {
            background = game.Content.Load<Texture2D>("Menu\\Paint\\alphaBackground");
            largeFont = game.Content.Load<SpriteFont>("Menu\\largeFont");
            normalFont = game.Content.Load<SpriteFont>("Menu\\normalFontDropShadow");
            MediaPlayer.Volume = 0.7f;

            // If no local device is found or enumeration throws, mediaLibrary stays null, and
            // PlayRandomSong then fails inside its own try block.
            try
            {
                foreach (MediaSource source in MediaSource.GetAvailableMediaSources())
                {
                    if (source.MediaSourceType == MediaSourceType.LocalDevice)
                    {
                        mediaLibrary = new MediaLibrary(source);
                        break;
                    }
                }
            }
            catch
            {
            }
            // This text is shown until a random start or a song change replaces it.
            songName = "loading";
            MediaPlayer.ActiveSongChanged += new EventHandler(MediaPlayer_ActiveSongChanged);
        }

        public void PlayRandomSong()
        {
            try
            {
                // Clearing the flag lets Draw show the song name again after a device change.
                showDeviceChange = false;
                collection = mediaLibrary.Songs;

                if (collection.Count > 0)
                {
                    MediaPlayer.Play(collection, GameHelper.Random.Next(collection.Count()));
                    MediaPlayer.IsShuffled = true;

                    if (MediaPlayer.Queue.ActiveSong != null)
                        songName = MediaPlayer.Queue.ActiveSong.Artist + " - " + MediaPlayer.Queue.ActiveSong.Name;

                    System.Diagnostics.Trace.WriteLine("Random Song" );
                }
            }
            catch
            {
            }
        }

        public int NumAvailableDevices
        {
            get { return MediaSource.GetAvailableMediaSources().Count(); }
        }

        /// <summary>
        /// mediaSource is assigned only by ChangeDevice.
        /// </summary>
        public string MediaName
        {
            get { return mediaSource.Name; }
        }
        public int SelectedDevice
        {
            get { return selectedMediaSource; }
        }
        public bool isMusicPlaying
        {
            get
            {
                if (MediaPlayer.State == MediaState.Playing)
                    return true;
                else
                    return false;
            }
        }

        public void Play()
        {
            try
            {
                showDeviceChange = false;

                // After a device change, the library is rebuilt from the chosen source and a
                // random song starts. Otherwise Play just skips ahead to the next queued song.
                if (needsChange)
                {
                    needsChange = false;

                    mediaLibrary = new MediaLibrary(mediaSource);
                    collection = mediaLibrary.Songs;
                    if (collection.Count > 0)
                    {
                        MediaPlayer.Play(collection, GameHelper.Random.Next(collection.Count()));
                        MediaPlayer.IsShuffled = true;
                    }
                }
                else
                {
                    MediaPlayer.MoveNext();
                }
            }
            catch
            {
            }
        }

        public void ChangeDevice()
        {
            try
            {
                showDeviceChange = true;
                selectedMediaSource++;
                // Wraps past the last source; with three sources, index 2 steps to 0.
                if (selectedMediaSource > MediaSource.GetAvailableMediaSources().Count() - 1)
                    selectedMediaSource = 0;
                needsChange = true;
                // The library is built here and again in Play, which is where playback actually
                // switches to the new source.
                mediaSource = MediaSource.GetAvailableMediaSources()[selectedMediaSource];

                mediaLibrary = new MediaLibrary(mediaSource);
            }
            catch
            {
                
            }
        }

        private void MediaPlayer_ActiveSongChanged(object sender, EventArgs e)
        {
            try
            {
                if (MediaPlayer.Queue.ActiveSong != null)
                    songName = MediaPlayer.Queue.ActiveSong.Artist + " - " + MediaPlayer.Queue.ActiveSong.Name;

                System.Diagnostics.Trace.WriteLine("ActiveSongChanged: " + songName);
            }
            catch
            {
            }
        }

        public void Update(GameTime gameTime)
        {
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, bool isMenuShowing)
        {
            DateTime d = DateTime.Now;
            // The clock is right-aligned, so its right edge sits at x 1150.
            if (TankSettings.DisplayTime)
                spriteBatch.DrawString(largeFont, d.ToShortTimeString(), new Vector2(1150 - largeFont.MeasureString(d.ToShortTimeString()).X, 590), new Color(255, 255, 255, 100));
            else
            {
                // The song band appears only when the game owns the media player, music is playing
                // and the menu is shown.
                if (MediaPlayer.GameHasControl)
                {
                    if (MediaPlayer.State == MediaState.Playing)
                    {
                        if(isMenuShowing)
                        {
                            spriteBatch.Draw(background, new Rectangle(0, 620, 1280, 50), color);
                            try
                            {
                                if (!showDeviceChange)
                                {
                                    // The name is right-aligned at x 1100 and centred vertically
                                    // on y 645, the middle of the 50 px band that starts at 620.
                                    // It stays hidden while a device change waits for Play.
                                    spriteBatch.DrawString(normalFont, songName, new Vector2(1100 - normalFont.MeasureString(songName).X, 645 - normalFont.MeasureString(songName).Y / 2), Color.White);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }

        public static void SetMusicVolume(float volume)
        {
            MediaPlayer.Volume = volume;
        }

            public string GetHumanReadableTime(TimeSpan timeSpan)
        {
            // Returns the time remaining, not the time elapsed; a 3:45 track at 1:40 gives 2:05.
            TimeSpan remainingTimeSpan = timeSpan - MediaPlayer.PlayPosition;

            int minutes = remainingTimeSpan.Minutes;
            int seconds = remainingTimeSpan.Seconds;

            // Seconds are padded to two digits, so 0:05 is not shown as 0:5. Only the Minutes part
            // is used, so any hours are dropped.
            if (seconds < 10)
            {
                return minutes + ":0" + seconds;
            }
            else
            {
                return minutes + ":" + seconds;
            }
        }

        public static void StopMusic()
        {
            MediaPlayer.Stop();
        }
    }
}
