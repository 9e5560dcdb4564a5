/*
 * Moves one skinned starfish that loops its idle clip while crawling toward a random goal point,
 * and picks a new goal once within 2 units on both axes. Update advances the animation by elapsed
 * time scaled by AnimSpeed. It also rebuilds the world matrix from rotation, scale 50 and position
 * and passes it to the animation player. Draw then gives each mesh effect the last bone transforms
 * together with the camera's view and projection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace BRIRIVO
{
    class Starfish
    {
        AnimationPlayer animation;

        Model model = null;

        Matrix worldMatrix = Matrix.Identity;

        private Vector3 position = Vector3.Zero;
        private Vector3 rotation = Vector3.Zero;
        private Vector3 velocity = Vector3.Zero;

        public Vector3 GoToPosition;
        float scale = 50.0f;
        private float _animSpeed;

        public float AnimSpeed
        {
            get { return _animSpeed; }
            set { _animSpeed = value; }
        }
        private bool _isOnFrontGlass;

        public bool isOnFrontGlass
        {
            get { return _isOnFrontGlass; }
            set { _isOnFrontGlass = value; }
        }

        public Starfish(Game game)
        {
            isOnFrontGlass = true;
            model = game.Content.Load<Model>("Fish\\starfishX");
            SkinningData skinningData = model.Tag as SkinningData;
            // The animation player needs the skinning data stored in the model's Tag, so a model
            // without it stops construction here.
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            animation = new AnimationPlayer(skinningData);
            // A model without a clip named idle throws at this lookup.
            AnimationClip clip = skinningData.AnimationClips["idle"];
            animation.StartClip(clip);

            // X is a random integer from -640 to 309, Y from -300 to 299, and Z is fixed at 10.
            position = new Vector3(-640 + GameHelper.Random.Next(950), GameHelper.Random.Next(-300, 300), 10);
            AnimSpeed = 0.5f;
        }

        public void Random()
        {
            position = new Vector3(-640 + GameHelper.Random.Next(950), GameHelper.Random.Next(-300, 300), 10);
            GoToPosition = new Vector3(-640 + GameHelper.Random.Next(950), GameHelper.Random.Next(-300, 300), 10);
        }

        public void Update(GameTime gameTime)
        {
            // At the default AnimSpeed of 0.5, a 1/60 s frame advances the clip by 1/120 s.
            TimeSpan ts = new TimeSpan((long)(AnimSpeed * gameTime.ElapsedGameTime.Ticks));

            float PositionX = this.position.X;
            // Each axis moves 0.2 units per second, about 0.0033 per 60 fps frame. An axis already
            // level with the goal still steps one way each frame.
            float speed = 0.2f;
      
            if (this.GoToPosition.X > this.position.X)
                PositionX += speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                PositionX -= speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            float PositionY = this.position.Y;

            if (GoToPosition.Y > position.Y)
                PositionY += speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                PositionY -= speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Tests the position from before this frame's step. The position that Random() picks
            // is then overwritten at the assignment below, so only the new goal takes effect.
            if (GoToPosition.Y - position.Y < 2f && position.Y - GoToPosition.Y < 2f)
            {
                if (GoToPosition.X - position.X < 2f && position.X - GoToPosition.X < 2f)
                {
                    Random();
                }
            }

            position = new Vector3(PositionX, PositionY, position.Z);
            // Yaw stays at 180 degrees while roll grows 0.5 degrees per second, converted to
            // radians below.
            rotation = new Vector3(rotation.X, 180, rotation.Z + 0.5f * (float)gameTime.ElapsedGameTime.TotalSeconds);
            // Row vectors apply left to right, so the model is rotated and scaled about its origin
            // before being moved to position.
            worldMatrix = Matrix.CreateFromYawPitchRoll(
                                                       MathHelper.ToRadians(rotation.Y),
                         MathHelper.ToRadians(rotation.X),
                        MathHelper.ToRadians(rotation.Z))
                        * Matrix.CreateScale(scale)
                        * Matrix.CreateTranslation(position);
            animation.Update(ts, true, worldMatrix);
        }

        public void Draw(GameTime gameTime, Camera camera)
        {
            // Look up the skin transforms for this model.
            Matrix[] animationTransforms = animation.GetSkinTransforms();
        
            // Draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Each effect must have parameters named Bones, View and Projection. World
                // placement reaches them only through the matrix given to the animation player.
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["Bones"].SetValue(animationTransforms);
                    effect.Parameters["View"].SetValue(camera.ViewMatrix);
                    effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);
                }
                mesh.Draw();
            }
        }
    }
}
