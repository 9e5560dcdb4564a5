/*
 * Describes one kind of fish the player can place. The constructor loads the model from the Fish
 * content folder and stores the scale and the angle, speed and distance limits it is given. The
 * count and lock properties are left for callers to fill in. Instances hold settings only and do
 * not draw or move anything themselves.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace BRIRIVO
{
    public class FishInBag
    {
        #region Fields

        Model model;
        float scale;
        string name;

        /// <summary>
        /// count and locked are not set by the constructor, so they start at 0 and false.
        /// </summary>
        int count;
        bool locked;
        int maxAngle;
        int minAngle;
        int maxDistance;
        int maxSpeed;

        #endregion
        #region Properties

        public Model Model
        {
            get { return model; }
            set { model = value; }
        }
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        public bool isLocked
        {
            get { return locked; }
            set { locked = value; }
        }
        public int MaxAngle
        {
            get { return maxAngle; }
            set { maxAngle = value; }
        }
        public int MinAngle
        {
            get { return minAngle; }
            set { minAngle = value; }
        }
        public int MaxDistance
        {
            get { return maxDistance; }
            set { maxDistance = value; }
        }
        public int MaxSpeed
        {
            get { return maxSpeed; }
            set { maxSpeed = value; }
        }

        #endregion

        public FishInBag(Game game, string filename, string fishName,float scale, int maxAngle, int minAngle, int maxSpeed,int maxDistance)
        {
            // The file name is relative to the Fish folder, so "X" loads the asset Fish\X.
            Model = game.Content.Load<Model>("Fish\\" + filename);
            // Name is taken from the content file name that was loaded above.
            Name = filename;
            Scale = scale;
            MaxAngle = maxAngle;
            MinAngle = minAngle;
            MaxSpeed = maxSpeed;
            MaxDistance = maxDistance;

        }
    }
}
