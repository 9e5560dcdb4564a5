// Stand-in for XNA 3.1's GameTime (Microsoft.Xna.Framework): a snapshot of the game's clock for one step.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get; private set; }

        public TimeSpan TotalGameTime { get; private set; }

        public TimeSpan ElapsedGameTime { get; private set; }
    }
}
