// Stand-in for XNA 3.1's SoundEffectInstance and SoundState (Microsoft.Xna.Framework.Audio): Playing for the
// sound's length in game time (GameClock), or until Stop when looped. Nothing is heard.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffectInstance
    {
        readonly TimeSpan duration;
        readonly bool loop;
        TimeSpan started;
        bool playing;

        internal SoundEffectInstance(TimeSpan duration, bool loop)
        {
            this.duration = duration;
            this.loop = loop;
        }

        public float Pan { get; set; }

        public SoundState State
        {
            get { return playing && (loop || GameClock.Now - started < duration) ? SoundState.Playing : SoundState.Stopped; }
        }

        public void Play()
        {
            started = GameClock.Now;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public enum SoundState
    {
        Playing,
        Stopped,
    }
}
