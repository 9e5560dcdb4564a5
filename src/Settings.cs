/*
 * Holds serializable user settings: music and time-display flags, per-profile time totals, and
 * gamer tags.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using BRIRIVO;

#endregion

namespace BRIRIVO
{
    [Serializable]
    public struct Settings
    {
        public bool playMusic;
        public bool displayTime;

        public List<TimePerProfile> totalTimeSpent;

        public string[] SendTankGamerTags;
    }
}
