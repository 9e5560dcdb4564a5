/*
 * Runs a net-catching action over the 3D tank. The player steers a 128-pixel target square with
 * the left stick, and Remove casts a ray through the target's centre and flags every fish model it
 * hits. While Catch is set, Update lowers and raises the net with a time value that climbs past 1
 * and then falls below 0. Only at that point does it remove the flagged fish from both the fish
 * list and the entity list, counting consecutive clownfish toward an award. A bubble array follows
 * the target each frame and is shown once CreateBubbles enables it. DrawNet begins and ends its
 * own SpriteBatch, while Draw expects one already begun.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

#endregion

namespace BRIRIVO
{
	class RemoveFish
	{
        Texture2D net;
        Texture2D target;
        Texture2D controllerAButton;
        /// <summary>
        /// Three splash sounds, exposed publicly. Nothing in this class plays them.
        /// </summary>
        public SoundEffect[] splash;

        /// <summary>
        /// Interpolation parameter for the net drop: 0 is fully raised and 1 is the lowest point.
        /// </summary>
        float time = 0f;
        /// <summary>
        /// False while the net goes down and true while it comes back up.
        /// </summary>
        public bool pullOut = false;
        public float PositionY
        {
            get { return positionY; }
            set { positionY = value; }
        }
        float positionY;


        Bubble[] bubbles;
        Texture2D bubble;


        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        /// <summary>
        /// Top-left of the net sprite. It starts at (0, -1280), which is off-screen above the view.
        /// </summary>
        Vector2 position;
        
        public Vector2 TargetPosition
        {
            get { return targetPosition; }
            set { targetPosition = value; }
        }
        /// <summary>
        /// Top-left of the 128 by 128 target. The rays use its centre, 64 pixels in on each axis.
        /// </summary>
        Vector2 targetPosition;

        public bool isMenuEnabled
        {
            get { return isMenu; }
            set { isMenu = value; }
        }
        bool isMenu;

        public bool Catch
        {
            get { return catchFish; }
            set { catchFish = value; }
        }
        /// <summary>
        /// True for the whole drop-and-lift cycle. While it is set, target movement is frozen and
        /// the target sprite is hidden.
        /// </summary>
        bool catchFish;

        public Ray RayPosition
        {
            get { return rayPosition; }
            set { rayPosition = value; }
        }
        Ray rayPosition;

        /// <summary>
        /// Counts clownfish caught in an unbroken run. Any other fish resets it together with the
        /// time list.
        /// </summary>
        int clownsCaught = 0;
        List<DateTime> clownCatchTimes = new List<DateTime>();


        public RemoveFish(Game game)
        {
            this.isMenuEnabled = false;

            controllerAButton = game.Content.Load<Texture2D>("Menu\\Controls\\xboxControllerButtonA");
            net = game.Content.Load<Texture2D>("Menu\\net");
            target = game.Content.Load<Texture2D>("Menu\\Target");

            splash = new SoundEffect[3];

            splash[0] = game.Content.Load<SoundEffect>("Sounds\\bigsplash1");
            splash[1] = game.Content.Load<SoundEffect>("Sounds\\bigsplash2");
            splash[2] = game.Content.Load<SoundEffect>("Sounds\\bigsplash3");


            // Centres the target on a 1280 by 720 screen: (640 - 64, 360 - 64) = (576, 296).
            TargetPosition = new Vector2(1280 / 2 - 128 / 2, 720 / 2 - 128 / 2);
            Position = new Vector2(0, -1280);

            //EFFECTS
            bubble = game.Content.Load<Texture2D>("Effects\\bubble");

            // Each of the 70 bubbles starts one pixel further right than the previous one. Their
            // start positions are replaced on every Update.
            bubbles = new Bubble[70];
            for (int i = 0; i < bubbles.Length; i++)
            {
                bubbles[i] = new Bubble();
                bubbles[i].Colour = Color.White;
                bubbles[i].Position = new Vector2(TargetPosition.X + i, -10);
                bubbles[i].StartPosition = new Vector2(Position.X+i, Position.Y);
                bubbles[i].Velocity = new Vector2(0f, 0f);
                bubbles[i].isCreated = true;
            }
        }



        /// <summary>
        /// Enables all bubbles at once. Nothing in this class disables them again.
        /// </summary>
        public void CreateBubbles()
        {
            for (int i = 0; i < bubbles.Length; i++)
            {
                bubbles[i].isEnabled = true;
            }
        }

        public void Remove(Game game, Camera camera, List<Fish> models)
        {
            // Places the net 105 pixels left of the target and 684 pixels above it, using the same
            // X offset that Update applies during the drop.
            Position = new Vector2(TargetPosition.X - 150 + 45, TargetPosition.Y - 720 + 36);
            
            // Starts the drop cycle. Time begins from wherever the previous cycle left it, which
            // is 0 at first and slightly below 0 afterwards.
            Catch = true;

            Ray cursorRay = CalculateCursorRay(game, camera.ProjectionMatrix, camera.ViewMatrix);
            RayPosition=CalculateCursorRayNet(game, camera.ProjectionMatrix, camera.ViewMatrix);

         
            // Every model the ray hits is flagged, so one cast can catch several fish. They are
            // only removed once the net has been lifted.
            for (int i = 0; i < models.Count(); i++)
            {
                if (GameHelper.RayIntersectsModel(models[i].Position, cursorRay, models[i].model, models[i].worldMatrix, models[i].animation.GetBoneTransforms()))
                {
                    models[i].toDelete = true;
                }
            }

            CreateBubbles();
        }


        public void Update(GameTime gameTime, InputState inputState, List<Fish> fish, Game game, Camera camera, List<Entity> entities)
        {
            #region NotSelected
            if (isMenuEnabled)
            {
                if (Catch == false)
                {
                    // Full deflection moves the target 4 pixels per frame. Stick Y is subtracted
                    // because stick up is positive while screen Y grows downward.
                    TargetPosition = new Vector2(TargetPosition.X + 4f * inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X, targetPosition.Y - 4f * inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.Y);

                    // Keeps the target on screen. The bottom limit is 720 - 40 - 128 = 552, which
                    // leaves a 40-pixel strip clear.
                    if (TargetPosition.X < 0) TargetPosition = new Vector2(0, TargetPosition.Y);
                    if (TargetPosition.X + 128 > 1280) TargetPosition = new Vector2(1280 - 128, TargetPosition.Y);
                    if (TargetPosition.Y < 0) TargetPosition = new Vector2(TargetPosition.X, 0);
                    if (TargetPosition.Y + 128 > 720 - 40) TargetPosition = new Vector2(TargetPosition.X, 720 - 40 - 128);
                
                }
            }
            #endregion

            #region Selected
            if (Catch)
            {
                // SmoothStep clamps its amount to 0 through 1, so overshooting time holds the net
                // at an end. With the target at Y 296, the net moves between -684 and -204.
                PositionY = MathHelper.SmoothStep(-684f, targetPosition.Y - 500, time);
                Position = new Vector2(TargetPosition.X - 150 + 45, PositionY);

                RayPosition = CalculateCursorRayNet(game, camera.ProjectionMatrix, camera.ViewMatrix);

                // At 3 per second the drop takes about a third of a second. At 1.3 per second the
                // lift takes about 0.77 seconds.
                if (pullOut == false) time += 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                else
                {
                    time -= 1.3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    
                }

                if (time > 1.0f)
                {   
                    pullOut = true;
                }


                // Catch results are applied only once the lift finishes, and this clears Catch so
                // the target becomes movable again.
                if (time < 0.0f)
                {
                    pullOut = false;
                    Catch = false;

                    
                    for (int i = 0; i < fish.Count(); i++) //fishToDelete
                    {
                        if (fish[i].toDelete == true)
                        {
                            //ACHIEVEMENT
                            if (fish[i].Filename == "Clownfish")
                            {
                                clownsCaught++;
                                clownCatchTimes.Add(DateTime.Now);

                                // Only the last ten clownfish catch times are kept, so
                                // clownCatchTimes[0] is the tenth most recent catch.
                                if (clownCatchTimes.Count > 10) clownCatchTimes.RemoveAt(0);
                                // clownsCaught keeps growing past 10, so every further clownfish
                                // is checked against its own window of the last ten.
                                if (clownsCaught >= 10) //if cout 10 clownfish.
                                {
                              
                                    //if he catch all 10 fish in 20 seconds, give achievement
                                    if (DateTime.Now.Subtract(clownCatchTimes[0]).TotalSeconds <= 20)
                                    {
                                        // The award at index 5 is unlocked only if it is still
                                        // locked, so later qualifying runs do nothing.
                                        if (!Main.Awards.Awards[5].isUnlocked) //if achievemnt is not unlocked
                                        {
                                            // The award goes to the controlling player when that
                                            // player is signed in. Otherwise it goes to the first
                                            // signed-in gamer, and if there is none the loop does
                                            // not run.
                                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                                            {
                                                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");
                                                // The finally block disposes the opened container
                                                // even when unlocking or saving throws.
                                                try
                                                {
                                                    Main.Awards.UnlockAward(Main.Awards.Awards[5], Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag.ToString());
                                                    Main.Awards.SaveAwardProgress(Main.Awards.filename);
                                                }
                                                finally
                                                {
                                                    container.Dispose();
                                                    container = null;
                                                }
                                            }
                                            else
                                            {
                                                foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                                                {
                                                    StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");
                                                    try
                                                    {
                                                        Main.Awards.UnlockAward(Main.Awards.Awards[5], signedInGamer.Gamertag);
                                                        Main.Awards.SaveAwardProgress(Main.Awards.filename);
                                                    }
                                                    finally
                                                    {
                                                        container.Dispose();
                                                        container = null;
                                                    }
                                                    // Stops after the first signed-in gamer, so only one
                                                    // gamer receives the award.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            else //RESET COUNTER
                            {
                                // Any other fish breaks the run, so the ten clownfish must be
                                // caught consecutively.
                                clownsCaught = 0;
                                clownCatchTimes.Clear();
                            }
                            entities.Remove(fish[i]);
                            fish.Remove(fish[i]);
                            // Removal shifts later items down by one. For example, after removing
                            // index 2, the old index 3 sits at 2, and stepping back makes the loop
                            // check index 2 again.
                            i--;

                        }
                    }
                }

            }
            #endregion


            for (int i = 0; i < bubbles.Length; i++)
            {

                // Start points are re-rolled every frame. They spread 3 pixels per bubble across
                // 210 pixels starting 50 left of the target, at a height from 50 below the target
                // up to 349 above that.
                bubbles[i].StartPosition = new Vector2(TargetPosition.X - 50 + i*3, TargetPosition.Y + 50 - GameHelper.Random.Next(0,400));
                
                bubbles[i].Update(gameTime);
            }

        }


#region Draw



        /// <summary>
        /// The net is drawn only while the menu is enabled, but enabled bubbles are drawn either
        /// way.
        /// </summary>
        public void DrawNet(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            if (isMenuEnabled)
            {
                spriteBatch.Draw(net, Position, new Rectangle(0, 0, net.Width, net.Height), Color.White);
            }


            for (int i = 0; i < bubbles.Length; i++)
            {
                if (bubbles[i].isEnabled)
                {
                    // Positions are truncated to whole pixels. Each bubble is drawn at a fixed
                    // rotation of 1 radian, 0.7 scale and layer depth 1.
                    spriteBatch.Draw(bubble, new Vector2((int)bubbles[i].Position.X, (int)bubbles[i].Position.Y), new Rectangle(0, 0, bubble.Width, bubble.Height), bubbles[i].Colour, 1, new Vector2(0, 0), 0.7f, SpriteEffects.None, 1);
                }
            }

            spriteBatch.End();
        }


        /*
 * Draw Target
 * 
 * */

        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            if (isMenuEnabled)
            {
                // The target is hidden while the net is moving.
                if (Catch==false)
                    spriteBatch.Draw(target, TargetPosition, Color.White);
               
                spriteBatch.Draw(controllerAButton, new Vector2(420, 625), new Rectangle(0, 0, controllerAButton.Width, controllerAButton.Height), Color.White, 0, new Vector2(), 0.4f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(font, "catch fish", new Vector2(460, 625), Color.White);
            }
        }

#endregion



        #region Ray
        /// <summary>
        /// Unprojects the target centre at depth 0 and depth 1 with an identity world matrix to get
        /// near and far world points, then normalises the difference into the ray direction. For
        /// example, a target at (576, 296) casts through screen point (640, 360).
        /// </summary>
        public Ray CalculateCursorRay(Game game, Matrix projectionMatrix, Matrix viewMatrix)
        {
            Vector3 nearPoint = new Vector3(TargetPosition.X + 128/2, TargetPosition.Y + 128/2, 0);
            Vector3 farPoint = new Vector3(TargetPosition.X + 128 / 2, TargetPosition.Y + 128 / 2, 1);

            Vector3 nearPoint3d =game.GraphicsDevice.Viewport.Unproject(nearPoint, projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 farPoint3d = game.GraphicsDevice.Viewport.Unproject(farPoint, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farPoint3d - nearPoint3d;
            direction.Normalize();

            return new Ray(nearPoint3d, direction);
        }


        /// <summary>
        /// Casts from the net sprite's top-left corner rather than from a centre, and during a
        /// catch Update refreshes this ray every frame.
        /// </summary>
        public Ray CalculateCursorRayNet(Game game, Matrix projectionMatrix, Matrix viewMatrix)
        {
            Vector3 nearPoint = new Vector3(Position.X, Position.Y, 0);
            Vector3 farPoint = new Vector3(Position.X, Position.Y, 1);

            Vector3 nearPoint3d = game.GraphicsDevice.Viewport.Unproject(nearPoint, projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 farPoint3d = game.GraphicsDevice.Viewport.Unproject(farPoint, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farPoint3d - nearPoint3d;
            direction.Normalize();

            return new Ray(nearPoint3d, direction);
        }
        #endregion


	}
}
