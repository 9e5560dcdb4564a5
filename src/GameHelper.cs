/*
 * Holds process-wide static state shared across the game: a clock-seeded random generator, the
 * storage manager, flags and byte buffers for sending and receiving tanks and fish, gamer lists
 * and the controlling player. It also has two geometry helpers. RayIntersectsModel tests a ray
 * against a fixed sphere at a given position, and TransformBoundingSphere moves a sphere by a
 * matrix and grows its radius to the largest axis scale. GamerDetails keeps invite flags for each
 * gamer tag.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace BRIRIVO
{
    public class GameHelper
    {
        #region Fields

        /// <summary>
        /// The seed is the clock's tick count cast to int.
        /// </summary>
        public static Random Random = new Random((int)DateTime.Now.Ticks);
        public static StorageDeviceManager storageDeviceManager;
        public static TankSend tankToSend = new TankSend();
        public static bool hasReceivedTank = false;
        public static bool hasReceivedFish = false;
        public static bool saveNetworkTank = false;
        public static bool saveNetworkFish = false;
        public static byte[] paintFish = null;
        public static byte[] receivedFish = null;
        public static List<GamerDetails> GamerDetails;
        public static bool hasSentTankToGamer = true;
        public static bool hasSentSomething = false;
        public static List<SavedGamerCards> SavedGamerCards = new List<SavedGamerCards>();

        #endregion
        #region Properties

        private static PlayerIndex? controllingPlayer;
        public static PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            set { controllingPlayer = value; }
        }

        #endregion

        public static bool RayIntersectsModel(Vector3 Position, Ray ray, Model model,
                                       Matrix worldTransform, Matrix[] absoluteBoneTransforms)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix meshTransform = absoluteBoneTransforms[mesh.ParentBone.Index] * worldTransform;
                // The test uses a 30-unit sphere around Position, not the mesh bounds. A ray
                // passing within 30 units counts as a hit, and the result is false when the model
                // has no meshes.
                BoundingSphere sphere = new BoundingSphere(Position, 30f);
                if (sphere.Intersects(ray) != null)
                    return true;
            }
            return false;
        }

        public static BoundingSphere TransformBoundingSphere(BoundingSphere sphere, Matrix transform)
        {
            BoundingSphere transformedSphere;
            // Each axis vector of length Radius is transformed without translation, and its length
            // is the scale along that axis. For example, radius 2 under scale (1,3,1) gives
            // lengths 2, 6 and 2, so the new radius is 6.
            float scaleX = Vector3.TransformNormal(new Vector3(sphere.Radius, 0, 0), transform).Length();
            float scaleY = Vector3.TransformNormal(new Vector3(0, sphere.Radius, 0), transform).Length();
            float scaleZ = Vector3.TransformNormal(new Vector3(0, 0, sphere.Radius), transform).Length();
            transformedSphere.Radius = Math.Max(scaleX, Math.Max(scaleY, scaleZ));

            // The center takes the full transform, including translation.
            transformedSphere.Center = Vector3.Transform(sphere.Center, transform);

            return transformedSphere;
        }

    }
    /// <summary>
    /// Records, for one gamer tag, whether a tank invite and a fish invite have been received.
    /// </summary>
    public class GamerDetails
    {
        public string gamerTag;
        public bool hasReceivedInviteForTank;
        public bool hasReceivedInviteForFish;
    }
}
