using System;

namespace BRIRIVO
{
    /// <summary>
    /// Custom event arguments for when an award is unlocked that includes a reference
    /// to the unlocked award and the gamer who unlocked it.
    /// </summary>
    public class AwardUnlockedEventArgs : EventArgs
    {
        /// <summary>
        /// The award that was unlocked
        /// </summary>
        public Award Award { get; private set; }

        /// <summary>
        /// The gamertag of the gamer who unlocked the award
        /// </summary>
        public string Gamertag { get; private set; }

        /// <summary>
        /// Creates a new AwardUnlockedEventArgs.
        /// </summary>
        /// <param name="award">The Award that was unlocked.</param>
        /// <param name="gamertag">The gamertag of the gamer who unlocked the award.</param>
        public AwardUnlockedEventArgs(Award award, string gamertag)
        {
            // Both values are set only here, and the setters are private, so handlers receiving
            // these arguments cannot reassign the award or the gamertag.
            this.Award = award;
            this.Gamertag = gamertag;
        }
    }
}
