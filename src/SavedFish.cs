/*
 * A plain data record for one fish in a saved tank: which fish it is, where it sits, its scale,
 * and its angle, speed and distance limits.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SkinnedModel;

#endregion

namespace BRIRIVO
{
    public class SavedFish
    {
        public string fish;
        public Vector3 position;
        public float scale;
        public int MinAngle;
        public int MaxAngle;
        public int MaxSpeed;
        public int MaxDistance;
    }
}
