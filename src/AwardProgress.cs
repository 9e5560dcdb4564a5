/*
 * Records one gamertag's progress toward one Award. It counts as unlocked once Progress reaches
 * the award's ProgressNeeded.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    public class AwardProgress
    {
        private Award _award;
        private string _gamertag;
        private int _progress;

        public Award Award
        {
            get { return _award; }
            set { _award = value; }
        }

        public string Gamertag
        {
            get { return _gamertag; }
            set { _gamertag = value; }
        }

        public int Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        /// <summary>
        /// The test uses &gt;=, so an equal count unlocks: with ProgressNeeded 5, a Progress of 5
        /// is unlocked. Reading this while Award is unset throws.
        /// </summary>
        public bool IsUnlocked { get { return this.Progress >= this.Award.ProgressNeeded; } }

        public AwardProgress() { }
    }
}
