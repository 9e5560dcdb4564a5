/*
 * An animated plant built on Entity. Either constructor needs a skinned model whose Tag holds
 * SkinningData, starts its "idle" clip at five times normal speed and marks the plant alive.
 * Update rebuilds the world matrix from rotation in degrees, scale and position, then advances the
 * animation. A plant flagged for deletion is only moved, to 720 units below the given position and
 * rolled 30 degrees, while isRemoving is set. Draw passes the skin bones and camera matrices to
 * every mesh effect. UpdateBB must be called after moving a plant to refresh its box.
 */
#region Using Directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;

#endregion

namespace BRIRIVO
{
    class Plant : Entity
    {
        Vector2 position2d;

        /// <summary>
        /// Set only by UpdateBB, so it goes stale when Position changes.
        /// </summary>
        BoundingBox boundingBox;

        string filename;

        /// <summary>
        /// Starts false, so a new plant neither updates nor draws until it is made visible.
        /// </summary>
        bool visible;

        public Vector2 Position2D
        {
            get { return position2d; }
            set { position2d = value; }
        }
        public BoundingBox BoundingBox
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }
        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }
        public bool isVisible
        {
            get { return visible; }
            set { visible = value; }
        }

        public Plant(Game game, PlantType type)
        {
            switch (type)
            {
                case PlantType.reed:
                    model = game.Content.Load<Model>("Tank\\Plants\\Plant1X");
                    break;
                case PlantType.reed2:
                    model = game.Content.Load<Model>("Tank\\Plants\\Plant2X");
                    break;
                case PlantType.reed3:
                    model = game.Content.Load<Model>("Tank\\Plants\\Plant3X");
                    break;
                case PlantType.reed4:
                    model = game.Content.Load<Model>("Tank\\Plants\\Plant4X");
                    break;
            }

            // Models without skinning data throw here, rather than failing later in Draw.
            SkinningData skinningData = model.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            this.animation = new AnimationPlayer(skinningData);

            // The model must contain a clip named "idle", or this lookup fails.
            AnimationClip clip = skinningData.AnimationClips["idle"];

            this.animation.StartClip(clip);

            isAlive = true;

            AnimSpeed = 5f;

        }

        /// <summary>
        /// Uses a model that is already loaded. The setup below matches the other constructor.
        /// </summary>
        public Plant(Model model)
        {
            this.model = model;
            SkinningData skinningData = model.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            this.animation = new AnimationPlayer(skinningData);

            AnimationClip clip = skinningData.AnimationClips["idle"];

            this.animation.StartClip(clip);

            isAlive = true;

            AnimSpeed = 5f;

        }

        public void UpdateBB()
        {
            // The box is 140 units wide centred on X, 300 tall up from the base Y, and 50 deep
            // from Z. For example, a plant at (100,0,0) gets a box from (30,0,0) to (170,300,50).
            BoundingBox = new BoundingBox(new Vector3(Position.X - 70, Position.Y, Position.Z),
                                          new Vector3(Position.X + 70, Position.Y + 300, Position.Z + 50));
        }

        public override void Update(GameTime gameTime, bool isRemoving, Vector3 pos)
        {
            if (isVisible)
            {
                // A plant marked for deletion keeps its last world matrix unless isRemoving is
                // set.
                if (toDelete)
                {
                    if (isRemoving)
                    {
                        // Y follows pos.Y minus 720 on every call. The extra 20 on X appears only
                        // in the matrix, not in Position.
                        Position = new Vector3(Position.X, pos.Y - 720, Position.Z);
                        Rotation = new Vector3(Rotation.X, Rotation.Y, 30);

                        // Yaw, pitch and roll are stored in degrees. Vertices are rotated first,
                        // then scaled, then translated.
                        worldMatrix = Matrix.CreateFromYawPitchRoll(
                                    MathHelper.ToRadians(Rotation.X),
                                    MathHelper.ToRadians(Rotation.Y),
                                    MathHelper.ToRadians(Rotation.Z))
                                    * Matrix.CreateScale(this.Scale)
                                    * Matrix.CreateTranslation(new Vector3(Position.X + 20, Position.Y, Position.Z));
                    }
                }
                else
                {
                    worldMatrix = Matrix.CreateFromYawPitchRoll(
                                MathHelper.ToRadians(Rotation.X),
                                MathHelper.ToRadians(Rotation.Y),
                                MathHelper.ToRadians(Rotation.Z))
                                * Matrix.CreateScale(this.Scale)
                                * Matrix.CreateTranslation(new Vector3(Position.X, Position.Y, Position.Z));
                }

                // Scales the frame time by AnimSpeed. At 5 and a 1/60 s frame, the clip advances
                // 1/12 s.
                TimeSpan elapsedTime = TimeSpan.FromTicks((long)(AnimSpeed * gameTime.ElapsedGameTime.Ticks));

                // The world matrix is passed as the root transform of the skin transforms, so Draw
                // sets no World parameter.
                animation.Update(elapsedTime, true, worldMatrix);
            }

        }

        public override void Draw(Camera camera)
        {
            if (isAlive)
            {
                if (isVisible)
                {
                    // The bones must come from an animation updated this frame. Each effect must
                    // expose parameters named Bones, View and Projection.
                    Matrix[] bones = animation.GetSkinTransforms();

                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {
                            effect.Parameters["Bones"].SetValue(bones);
                            effect.Parameters["View"].SetValue(camera.ViewMatrix);
                            effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);
                        }

                        mesh.Draw();
                    }
                }
            }
        }
    }
}
