/*
 * Loads a skinned fish model, plays its "idle" clip, and draws it with a camera's view and
 * projection. Each Update moves the fish, builds its world matrix from rotation, scale and a
 * position divided by 100, and advances the animation at five times game speed with that world
 * matrix. Draw then uploads the resulting skin transforms, so the world placement reaches the
 * shader through the bone matrices, not through a separate world parameter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace BRIRIVO
{
    public class OldFish
    {
        AnimationPlayer animation;

        public Matrix WorldMatrix
        {
            get
            {
                return worldMatrix;
            }
            set
            {
                worldMatrix = value;
            }
        }

        Model model = null;
        public Vector3 Position = Vector3.Zero;
        private Vector3 rotation = Vector3.Zero;
        public float Scale = 1f;

        private Vector3 velocity = Vector3.Zero;
        private bool alive = false;
        private Matrix worldMatrix = Matrix.Identity;
        private float rotationY = 0f;

        private Vector3 targetPoint;
        private Vector3 lookAt = Vector3.Zero;
        private Vector3 direction;
        private Vector3 right;

        public OldFish(Game game, string filename)
        {
            model = game.Content.Load<Model>(filename);
            SkinningData skinningData = model.Tag as SkinningData;
            // The skinned animation pipeline stores its clip data in Model.Tag; a plain model has
            // none.
            if (skinningData == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            animation = new AnimationPlayer(skinningData);
            // Throws if the model has no clip named "idle".
            AnimationClip clip = skinningData.AnimationClips["idle"];
            animation.StartClip(clip);

            Position = new Vector3(0, 0, 0);
            lookAt = new Vector3(100, 100, 100);

            targetPoint = new Vector3();
            targetPoint.X = 0;
            targetPoint.Y = 500;
            targetPoint.Z = 0;
        }


        public void Draw(Game game, Camera camera)
        {
            // Compute bone transforms
            Matrix[] bones = animation.GetSkinTransforms();

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Pass skinning matrices to effect
                    effect.Parameters["Bones"].SetValue(bones);
                    effect.Parameters["View"].SetValue(camera.ViewMatrix);
                    effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);
                }

                // Render this mesh
                mesh.Draw();
            }
        }

        public void Update(GameTime gameTime)
        {
            // The rotation vector's components are added directly to the position each frame.
            velocity = rotation;

            // Update the position of the Fish based on the direction and speed.
            Position += velocity;

            // XNA uses row vectors, so the fish is rotated first, then scaled, then moved. The
            // divide by 100 maps a Position of 500 to 5 world units.
            worldMatrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) *
                Matrix.CreateScale(Scale) *
                Matrix.CreateTranslation(new Vector3(Position.X / 100, Position.Y / 100, Position.Z / 100));

            // Multiplying the ticks by 5 plays the clip five times faster: a 16.67 ms frame
            // advances the animation about 83 ms.
            TimeSpan newTime = new TimeSpan(5 * gameTime.ElapsedGameTime.Ticks);
            animation.Update(newTime, true, worldMatrix);
        }

        /// <summary>
        /// Points the model's Right axis along yaw and pitch and scales it to 100 units per second.
        /// A 0.5 second frame gives a vector 50 units long.
        /// </summary>
        private Vector3 GetVelocity(GameTime gameTime)
        {
            Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0);
            return Vector3.Normalize(Vector3.Transform(Vector3.Right, rotationMatrix)) *
                (100f * (float)gameTime.ElapsedGameTime.TotalSeconds);
        }
    }
}
