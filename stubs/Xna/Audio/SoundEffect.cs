// Stand-in for XNA 3.1's SoundEffect (Microsoft.Xna.Framework.Audio): a silent sound of a known length; there is
// no sound device, so nothing is heard; each play is traced as `Sound: <asset name>`.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        readonly string name;
        readonly TimeSpan duration;

        internal SoundEffect(string name, TimeSpan duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public SoundEffectInstance Play()
        {
            return Play(1, 0, 0, false);
        }

        public SoundEffectInstance Play(float volume, float pitch, float pan, bool loop)
        {
            Trace.WriteLine("Sound: " + name);
            SoundEffectInstance instance = new SoundEffectInstance(duration, loop);
            instance.Pan = pan;
            instance.Play();
            return instance;
        }
    }
}
