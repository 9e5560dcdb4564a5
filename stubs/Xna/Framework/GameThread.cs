// Stand-in for the XNA 3.1 game thread's hand-off (no XNA type): actions posted from any thread (Guide callbacks)
// run on the game thread at the start of the next Game.Tick; GameClock is the total game time Tick has reached.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    internal static class GameThread
    {
        static readonly List<Action> pending = new List<Action>();

        internal static void Post(Action action)
        {
            lock (pending)
            {
                pending.Add(action);
            }
        }

        internal static void RunPending()
        {
            Action[] actions;
            lock (pending)
            {
                actions = pending.ToArray();
                pending.Clear();
            }
            foreach (Action action in actions)
            {
                action();
            }
        }
    }

    internal static class GameClock
    {
        internal static TimeSpan Now;
    }
}
