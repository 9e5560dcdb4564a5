/*
 * Holds a serializable tank snapshot: light and starfish flags, numeric scenery choices, and saved
 * plants and fish.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using BRIRIVO;

#endregion

namespace BRIRIVO
{
    [Serializable]
    public struct TankDetails
    {
        public bool isUltraVioletLightOn;
        public int FeatureID;

        public int GravelID;
        public int WallpaperID;

        public bool isStarfishEnabled;

        public int BubbleType;

        /// <summary>
        /// Both lists are null in a default struct until assigned.
        /// </summary>
        public List<SavedPlant> Plants;
        public List<SavedFish> Fish;
    }
}
