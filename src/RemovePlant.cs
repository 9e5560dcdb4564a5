/*
 * Runs a plant-removal tool. While isMenuEnabled is set, the left thumbstick moves a target
 * treated as 128 pixels square, and Remove flags every plant that a ray through its centre hits.
 * Remove also sets Catch, which starts an arm animation in Update: time climbs past 1 to lower the
 * open hand, then the closed hand appears, bubbles are released, and time falls below 0 while the
 * arm rises. Only then are flagged plants taken out of both the plant and entity lists. Rays come
 * from unprojecting screen points through the camera matrices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    class RemovePlant
    {
        /// <summary>
        /// Drives the arm. Going down it rises at 3 per second, about a third of a second from 0 to
        /// 1. Coming up it falls at 1.3 per second, about 0.77 seconds back to 0.
        /// </summary>
        float time = 0f;
        /// <summary>
        /// Index into arm: 0 is the open hand, 1 the closed hand shown once the grab happens.
        /// </summary>
        int iFrame = 0;
        /// <summary>
        /// Set when time passes 1, and it reverses the direction time moves in.
        /// </summary>
        public bool pullOut = false;
        Texture2D[] arm;
        Texture2D target;
        /// <summary>
        /// Scales both the arm sprite and its offsets. For example, -(int)(750 * 1.2) = -900 starts
        /// the arm above the screen.
        /// </summary>
        float scale = 1.2f;
        float scrollUp;
        Bubble[] bubbles;
        Texture2D bubble;
        private Vector2 _position;
        private Vector2 _targetPosition;
        private bool _isMenuEnabled;
        private bool _Catch;
        private float _positionY;
        private Ray _rayPosition;

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 TargetPosition
        {
            get { return _targetPosition; }
            set { _targetPosition = value; }
        }

        public bool isMenuEnabled
        {
            get { return _isMenuEnabled; }
            set { _isMenuEnabled = value; }
        }

        public bool Catch
        {
            get { return _Catch; }
            set { _Catch = value; }
        }

        public float PositionY
        {
            get { return _positionY; }
            set { _positionY = value; }
        }

        public Ray RayPosition
        {
            get { return _rayPosition; }
            set { _rayPosition = value; }
        }
        

        public RemovePlant(Game game)
        {
            isMenuEnabled = false;

            arm = new Texture2D[2];
            arm[0] = game.Content.Load<Texture2D>("Menu\\Handopen1");
            arm[1] = game.Content.Load<Texture2D>("Menu\\Handclosed1");
            target = game.Content.Load<Texture2D>("Menu\\Target");
            // Puts the target's centre at (640, 360).
            TargetPosition = new Vector2(576, 296);
            // Starts at the same height SmoothStep returns when time is 0.
            Position = new Vector2(0, -(int)(750 * scale));

            bubble = game.Content.Load<Texture2D>("Effects\\bubble");
            // Seventy bubbles. Their StartPosition set here is overwritten by Update every frame.
            bubbles = new Bubble[70];

            for (int a = 0; a < bubbles.Length; a++)
            {
                bubbles[a] = new Bubble();
                bubbles[a].Colour = Color.White;
                bubbles[a].Position = new Vector2(TargetPosition.X + a, -10);
                bubbles[a].StartPosition = new Vector2(Position.X + a, Position.Y);
                bubbles[a].Velocity = new Vector2(0, 0);
                bubbles[a].isCreated = true;
            }
        }
        /// <summary>
        /// Flags plants rather than removing them, because Update deletes them only after the arm
        /// rises again. The Position set here is replaced by the next Update that sees Catch.
        /// </summary>
        public void Remove(Game game, Camera camera, List<Plant> models)
        {
            Position = new Vector2(TargetPosition.X - (int)(40 * scale), TargetPosition.Y - (int)(500 * scale));
            Catch = true;
            Ray r = CalculateCursorRay(game, camera.ProjectionMatrix, camera.ViewMatrix);
            for (int i = 0; i < models.Count(); i++)
            {
                if (r.Intersects(models[i].BoundingBox) != null)
                {
                    models[i].toDelete = true;
                }
            }
        }

        /// <summary>
        /// Only enables all 70 bubbles. Their motion comes from Bubble.Update, which Update calls
        /// every frame.
        /// </summary>
        public void CreateBubbles()
        {
            for (int a = 0; a < bubbles.Length; a++)
            {
                    bubbles[a].isEnabled = true;
            }
        }

        public void Update(GameTime gameTime, InputState inputState, List<Plant> plants, Game game, Camera camera, List<Entity> entities)
        {
            if (isMenuEnabled)
            {
                // The target is frozen during a catch, so the arm descends on a fixed point.
                if (!Catch)
                {
                    // Stick Y is subtracted because screen Y grows downward. Full tilt moves 3.5
                    // pixels per update, not scaled by elapsed time, and
                    // GameHelper.ControllingPlayer must have a value here.
                    TargetPosition = new Vector2(TargetPosition.X + (inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X * 3.5f),
                                                TargetPosition.Y - (inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y * 3.5f));
                    if (TargetPosition.X < 0)
                        TargetPosition = new Vector2(0, TargetPosition.Y);
                    // The clamps keep the whole 128-pixel target in 0..1280 by 0..680, so the
                    // limits are 1152 = 1280 - 128 and 552 = 680 - 128.
                    if (TargetPosition.X + 128 > 1280)
                        TargetPosition = new Vector2(1152, TargetPosition.Y);
                    if (TargetPosition.Y < 0)
                        TargetPosition = new Vector2(TargetPosition.X, 0);
                    if (TargetPosition.Y + 128 > 680)
                        TargetPosition = new Vector2(TargetPosition.X, 552);
                   
                }
            }
            // Runs whenever Catch is set, even if the menu was switched off meanwhile.
            if (Catch)
            {
                // Eases Y from -900 at time 0 to 600 above the target at time 1. For example, a
                // target Y of 296 gives -304.
                PositionY = MathHelper.SmoothStep(-(int)(750 * scale), TargetPosition.Y - (int)(500 * scale), time);
                Position = new Vector2(TargetPosition.X - 80, 
                                       PositionY);
                RayPosition = CalculateCursorRayArm(game, camera.ProjectionMatrix, camera.ViewMatrix);
                if (!pullOut)
                    time += 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                else
                {
                  
                    time -= 1.3f *(float)gameTime.ElapsedGameTime.TotalSeconds;
                    
                }
                // Crossing 1 flips the direction, shows the closed hand and releases the bubbles.
                if (time > 1f)
                {
                    pullOut = true;
                    iFrame = 1;
                    CreateBubbles();
                }
                // Crossing below 0 ends the catch, reopens the hand and then deletes the flagged
                // plants.
                if (time < 0f)
                {
                    pullOut = false;
                    Catch = false;
                    iFrame = 0;

                   // Each flagged plant leaves both lists. The i-- revisits the index the next
                   // plant slid into, so adjacent flagged plants are not skipped.
                   for (int i = 0; i < plants.Count(); i++)
                   {
                       if (plants[i].toDelete)
                       {
                           entities.Remove(plants[i]);
                           plants.Remove(plants[i]);
                           i--;
                       }
                   }                   
                }
            }
            for (int a = 0; a < bubbles.Length; a++)
            {
                // Spawn points follow the target. X runs from target X - 50 in steps of 3,
                // reaching +157 for the last bubble. Y lies a random 0 to 399 pixels above target
                // Y + 50.
                bubbles[a].StartPosition = new Vector2(TargetPosition.X - 50 + a * 3, TargetPosition.Y + 50 - GameHelper.Random.Next(0, 400));
                bubbles[a].Update(gameTime);
            }
        }
        
        public void DrawArm(SpriteBatch spriteBatch)
        {
            // The arm needs the menu on, but enabled bubbles are drawn regardless.
            if(isMenuEnabled)
                spriteBatch.Draw(arm[iFrame], Position,
                                                            new Rectangle(0, 0,
                                                            arm[iFrame].Width, 
                                                            arm[iFrame].Height),
                                                            Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);

            for (int a = 0; a < bubbles.Length; a++)
            {
                if(bubbles[a].isEnabled)
                    spriteBatch.Draw(bubble, new Vector2((int)bubbles[a].Position.X, (int)bubbles[a].Position.Y), new Rectangle(0, 0, bubble.Width, bubble.Height), bubbles[a].Colour, 1f, new Vector2(0, 0), 0.7f, SpriteEffects.None, 1f);
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            // The target is hidden while a catch runs.
            if(isMenuEnabled)
                if(!Catch)
                    spriteBatch.Draw(target, TargetPosition, Color.White);
        }

        /// <summary>
        /// Unprojects the target's centre (top-left plus 64) at depth 0 and depth 1. The normalised
        /// difference between those two world points becomes the ray direction from the near point.
        /// </summary>
        public Ray CalculateCursorRay(Game game, Microsoft.Xna.Framework.Matrix projectionMatrix, Microsoft.Xna.Framework.Matrix viewMatrix)
        {
            Vector3 nearSource = new Vector3(TargetPosition.X + 64, TargetPosition.Y + 64, 0f);
            Vector3 farSource = new Vector3(TargetPosition.X + 64, TargetPosition.Y + 64, 1f);
            Vector3 nearPoint = game.GraphicsDevice.Viewport.Unproject(nearSource, projectionMatrix, viewMatrix,
                                                                       Microsoft.Xna.Framework.Matrix.Identity);

            Vector3 farPoint = game.GraphicsDevice.Viewport.Unproject(farSource, projectionMatrix, viewMatrix,
                                                                      Microsoft.Xna.Framework.Matrix.Identity);

            // Vector from the near point to the far point of the target in world space
            Vector3 cursorDirection = farPoint - nearPoint;
   
            cursorDirection.Normalize();

            return new Ray(nearPoint, cursorDirection);
        }
        /// <summary>
        /// Built the same way as CalculateCursorRay, but from the arm's top-left Position and with
        /// no 64-pixel offset. Update stores the result in RayPosition every frame of a catch.
        /// </summary>
        public Ray CalculateCursorRayArm(Game game, Microsoft.Xna.Framework.Matrix projectionMatrix, Microsoft.Xna.Framework.Matrix viewMatrix)
        {
            Vector3 nearSource = new Vector3(Position.X, Position.Y, 0f);
            Vector3 farSource = new Vector3(Position.X, Position.Y, 1f);
            Vector3 nearPoint = game.GraphicsDevice.Viewport.Unproject(nearSource, projectionMatrix, viewMatrix,
                                                                       Microsoft.Xna.Framework.Matrix.Identity);

            Vector3 farPoint = game.GraphicsDevice.Viewport.Unproject(farSource, projectionMatrix, viewMatrix,
                                                                      Microsoft.Xna.Framework.Matrix.Identity);

            // Vector from the near point to the far point of the arm in world space
            Vector3 cursorDirection = farPoint - nearPoint;

            cursorDirection.Normalize();

            return new Ray(nearPoint, cursorDirection);
        }
    }
}
