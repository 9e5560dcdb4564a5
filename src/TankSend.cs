/*
 * Holds a snapshot of a tank's settings, its plants and its fish so it can be sent to another
 * player. LiveTank fills it from TankSettings, the bubble emitter and the live scene objects.
 */
using System.Collections.Generic;

namespace BRIRIVO
{
    public class TankSend
    {
        private bool _isUltraVioletLightOn;

        public bool isUltraVioletLightOn
        {
            get { return _isUltraVioletLightOn; }
            set { _isUltraVioletLightOn = value; }
        }
        private bool _isStarfishEnabled;

        public bool isStarfishEnabled
        {
            get { return _isStarfishEnabled; }
            set { _isStarfishEnabled = value; }
        }
        /// <summary>
        /// Holds the Bubbles.bubbleType value as an int, where 0 is None and 3 is Wall.
        /// </summary>
        private int _BubbleType;

        public int BubbleType
        {
            get { return _BubbleType; }
            set { _BubbleType = value; }
        }

        private int _FeatureID;

        public int FeatureID
        {
            get { return _FeatureID; }
            set { _FeatureID = value; }
        }

        private int _GravelID;

        public int GravelID
        {
            get { return _GravelID; }
            set { _GravelID = value; }
        }

        private int _WallpaperID;

        public int WallpaperID
        {
            get { return _WallpaperID; }
            set { _WallpaperID = value; }
        }
        /// <summary>
        /// A list of names kept separate from Fish. LiveTank writes Fish and Plants and leaves this
        /// one unset.
        /// </summary>
        private List<string> _SavedFish;

        public List<string> SavedFish
        {
            get { return _SavedFish; }
            set { _SavedFish = value; }
        }
        /// <summary>
        /// Every list is null until one is assigned.
        /// </summary>
        private List<SavedPlant> _Plants;

        public List<SavedPlant> Plants
        {
            get { return _Plants; }
            set { _Plants = value; }
        }
        private List<SavedFish> _Fish;

        public List<SavedFish> Fish
        {
            get { return _Fish; }
            set { _Fish = value; }
        }
    }
}
