/*
 * Holds tank configuration. BloomSettings groups six bloom values and offers four named presets.
 * TankSettings keeps the current tank choices in static fields shared by the whole program:
 * lighting, music, feature, gravel and wallpaper indexes, time display, starfish and bubble
 * options, time spent per gamer, placed plants and fish, and gamer tags to send to. TimePerProfile
 * pairs a gamer tag with a count of minutes and is marked Serializable.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace BRIRIVO
{
    public class BloomSettings
    {
        /// <summary>
        /// Only Name is fixed after construction. Changing a numeric field of a preset changes it
        /// for every user of that shared array entry.
        /// </summary>
        public readonly string Name;
        public float BloomThreshold;
        public float BlurAmount;
        public float BloomIntensity;
        public float BaseIntensity;
        public float BloomSaturation;
        public float BaseSaturation;

        /// <summary>
        /// Arguments follow the constructor order: threshold, blur, bloom intensity, base
        /// intensity, bloom saturation, base saturation. So Lava at index 3 differs from Crazy at
        /// index 1 only in a bloom intensity of 1.25 instead of 1.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Standard", 0.65f, 4, 2, 1, 1, 1),
            new BloomSettings("Crazy", 0.25f, 2, 1, 1, 1, 1),
            new BloomSettings("Level", 0.8f, 2, 1, 1, 1, 1),
            new BloomSettings("Lava", 0.25f, 2, 1.25f, 1, 1, 1),
        };

        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }
    }
    /// <summary>
    /// There is one tank configuration per process, held in statics, and nothing here resets it.
    /// </summary>
    class TankSettings
    {
        public static bool isUltraVioletLightOn
        {
            get { return uv; }
            set { uv = value; }
        }
        public static bool playMusic
        {
            get { return playMusicOn; }
            set { playMusicOn = value; }
        }
        public static int FeatureID
        {
            get { return featureType; }
            set { featureType = value; }
        }
        public static int GravelID
        {
            get { return gravelType; }
            set { gravelType = value; }
        }
        public static int WallpaperID
        {
            get { return wallpaperType; }
            set { wallpaperType = value; }
        }
        public static bool DisplayTime
        {
            get { return displayTime; }
            set { displayTime = value; }
        }
        public static bool isStarfishEnabled
        {
            get { return starfishEnabled; }
            set { starfishEnabled = value; }
        }
        public static int BubbleType
        {
            get { return bubble; }
            set { bubble = value; }
        }
        /// <summary>
        /// The list and array properties return null until assigned, because their backing fields
        /// have no initializer.
        /// </summary>
        public static List<TimePerProfile> TotalTimeSpent
        {
            get { return timeSpentInTank; }
            set { timeSpentInTank = value; }
        }
        public static List<SavedPlant> Plants
        {
            get { return plants; }
            set { plants = value; }
        }
        public static List<SavedFish> Fish
        {
            get { return fishInTank; }
            set { fishInTank = value; }
        }
        public static string[] SendTankGamerTags
        {
            get { return sendGamerTags; }
            set { sendGamerTags = value; }
        }


        /// <summary>
        /// The flag and index fields default to false and 0 until set.
        /// </summary>
        static bool uv;
        static bool playMusicOn;
        static int featureType;
        static int gravelType;
        static int wallpaperType;
        static bool displayTime;
        static bool starfishEnabled;
        static int bubble;
        static List<TimePerProfile> timeSpentInTank;
        static List<SavedPlant> plants;
        static List<SavedFish> fishInTank;
        static string[] sendGamerTags;

    }
    /// <summary>
    /// A struct, so assignment copies it. Changing an item read out of a List of these changes only
    /// the copy until it is stored back.
    /// </summary>
    [Serializable]
    public struct TimePerProfile
    {
        string gamerTag;
        int timeinMinutes;

        public string GamerTag
        {
            get { return gamerTag; }
            set { gamerTag = value; }
        }
        /// <summary>
        /// Time is kept in whole minutes only.
        /// </summary>
        public int TimeInMinutes
        {
            get { return timeinMinutes; }
            set { timeinMinutes = value; }
        }
    }
}
