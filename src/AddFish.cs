/*
 * Shows a menu preview of one fish from a list, animates it, and lets the player step through the
 * list. The constructor loads sprites and a sound, fills the public Fish list with FishInBag
 * entries, and sets SelectedFishIndex to 0; that setter wraps the index and loads the chosen model
 * through MenuLoadFish. Update reads left/right input to change the selection, then turns and
 * drifts the model with a random yaw and advances its animation. UpdateAtFixedPosition does the
 * same animation work with the model pinned in place. Draw renders the skinned meshes with the
 * camera matrices and overlays sprites into a SpriteBatch the caller has already begun.
 * UnlockLionFish and UnlockSeahorse each append extra entries at most once.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;

#endregion

namespace BRIRIVO
{
	class AddFish
	{
        Texture2D fishSelection;
        Texture2D controllerAButton;


        /// <summary>
        /// Stays null until MenuLoadFish runs, and every update and draw path skips its work while
        /// it is null.
        /// </summary>
        Model model=null;
        Matrix worldMatrix = Matrix.Identity;
        /// <summary>
        /// A new player is built on every MenuLoadFish call, so changing the selection restarts the
        /// clip from the beginning.
        /// </summary>
        AnimationPlayer animation;

        /// <summary>
        /// Reset to (-80, -100, 50) on each model load, and Update then adds the per-frame velocity
        /// to it.
        /// </summary>
        Vector3 Position = Vector3.Zero;
        Vector3 rotation = Vector3.Zero;
        /// <summary>
        /// Multiplies elapsed ticks, so a 16 ms frame advances the clip by 48 ms.
        /// </summary>
        float animSpeed = 3;

        /// <summary>
        /// Scratch reference that is reassigned for each entry before that entry is added to Fish.
        /// </summary>
        FishInBag fish;
        public List<FishInBag> Fish = new List<FishInBag>();
        /// <summary>
        /// These flags make repeated unlock calls add their entries only once.
        /// </summary>
        bool isLionfishUnlocked = false;
        bool isSeahorseUnlocked = false;

        SoundEffect sfxNextFish;

        /// <summary>
        /// Accumulated yaw in radians, fed by the random turning and by the right thumbstick, and
        /// never wrapped.
        /// </summary>
        float rotationY = 0;
        

        Vector3 velocity= Vector3.Zero;
        /// <summary>
        /// Rolled again every frame in Update, with a magnitude in 0 to 0.99 and a sign set by
        /// turningDirection.
        /// </summary>
        float turningSpeed = 0f;
        bool turningDirection;
        float absoluteTurningSpeed;

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        float scale;

        public bool isMenuEnabled
        {
            get { return isMenu; }
            set { isMenu = value; }
        }
        bool isMenu;

        private int selectedFishIndex = 0;

        /// <summary>
        /// Out-of-range values snap to an end of the list rather than wrapping by modulo: with 18
        /// entries, 18 or 25 becomes 0 and -1 or -5 becomes 17. Fish must hold at least one entry,
        /// because the model is read by index right after the check.
        /// </summary>
        public int SelectedFishIndex
        {
            get { return selectedFishIndex; }
            set
            {
                selectedFishIndex = value;

                if (selectedFishIndex > Fish.Count() - 1)
                {
                    selectedFishIndex = 0;
                }
                if (selectedFishIndex < 0)
                {
                    selectedFishIndex = Fish.Count() - 1;
                }

                // Runs on every assignment, even when the index is unchanged, so each set resets
                // the animation and the position.
                MenuLoadFish(Fish[selectedFishIndex].Model);
            }
        }

        

        public AddFish(Game game)
        {
            fishSelection = game.Content.Load<Texture2D>(@"Menu\awesomebag");
            controllerAButton = game.Content.Load<Texture2D>("Menu\\Controls\\xboxControllerButtonA");

            sfxNextFish = game.Content.Load<SoundEffect>("Sounds\\changefish");

            //init all fish
            fish = new FishInBag(game, "Clownfish", "Clown Fish", 3.45f, 45, -50, 18, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "blackclownfish", "Black Clown Fish", 3.45f, 45, -50, 18, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "humbugdamesel", "Black and White Damsel Fish", 70.0f, 45, -50, 15, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "juviniledamselX", "Juvinile Damsel Fish", 60.0f, 45, -50, 15, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "yellowdamselX", "Juvinile Damsel Fish", 14.3f, 45, -50, 15, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "yellowtalidamsel", "Juvinile Damsel Fish", 13.0f, 45, -50, 15, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "blueyellowdamsel", "Juvinile Damsel Fish", 16.25f, 45, -50, 15, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "bluedamselX", "Juvinile Damsel Fish", 16.2f, 45, -50, 15, 600);
            Fish.Add(fish);
            fish = new FishInBag(game, "blackdamselX", "Juvinile Damsel Fish", 66.0f, 45, -50, 12, 400);
            Fish.Add(fish);
            fish = new FishInBag(game, "YellowTangX", "Yellow Tang", 38.75f, 20, -10, 10, 800);
            Fish.Add(fish);
            fish = new FishInBag(game, "silverfishX", "Silver Fish", 60.0f, 20, -10, 10, 800);
            Fish.Add(fish);
            fish = new FishInBag(game, "darlingfish", "Darling Fish", 24.2f, 35, -30, 14, 800);
            Fish.Add(fish);
            fish = new FishInBag(game, "queenfish", "Queen Fish", 7f, 20, -10, 8, 800);
            Fish.Add(fish);
            fish = new FishInBag(game, "blue&yellow", "Blue & Yello Fish", 50.0f, 15, -10, 8, 800);
            Fish.Add(fish);
            fish = new FishInBag(game, "BlueFaceAngelFish", "Blue Face Angel Fish", 40f, 15, -10, 10, 800);
            Fish.Add(fish);
            fish = new FishInBag(game, "RegalTangX", "Regal Tang Fish", 33, 15, -10, 20, 1000);
            Fish.Add(fish);
            fish = new FishInBag(game, "mollyX", "Molly Fish", 45, 30, -30, 25, 650);
            Fish.Add(fish);
            fish = new FishInBag(game, "Paintfish", "Paint Fish", 3.96f, 45, -50, 14, 400);
            Fish.Add(fish);
            

            // Assigning through the property, not the field, loads the first model so a preview
            // exists before the first Update.
            SelectedFishIndex = 0;
        }


        /// <summary>
        /// Appends at the end, so indices that were already selected keep pointing at the same
        /// entries.
        /// </summary>
        public void UnlockLionFish(Game game)
        {
            if (!isLionfishUnlocked)
            {
                fish = new FishInBag(game, "lionfishX", "Lion Fish", 38, 10, -10, 7, 200);
                Fish.Add(fish);
                isLionfishUnlocked = true;
            }
        }


        public void UnlockSeahorse(Game game)
        {

            if (!isSeahorseUnlocked)
            {
                // Both seahorse entries are added under a single flag.
                fish = new FishInBag(game, "seahorseX", "Sea Horse", 20.0f, 15, -15, 6, 100);
                Fish.Add(fish);
                //Add new fish (yellow seahorse)
                fish = new FishInBag(game, "yellowseahorseX", "Yellow Sea Horse", 19.0f, 15, -15, 6, 100);
                Fish.Add(fish);
                isSeahorseUnlocked = true;
            }

        }

        /// <summary>
        /// The model's Tag must be a SkinningData that holds a clip keyed "idle". A missing tag
        /// throws InvalidOperationException here, and a missing clip makes the lookup fail.
        /// </summary>
        public void MenuLoadFish(Model fish)
        {
            model = fish;
            // Look up our custom skinning information.
            SkinningData skinningData = model.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Create an animation player, and start decoding an animation clip.
            animation = new AnimationPlayer(skinningData);

            AnimationClip clip = skinningData.AnimationClips["idle"];

            animation.StartClip(clip);

            Position = new Vector3(-80, -100, 50);

        }

        public void Update(GameTime gameTime, InputState inputState)
        {
            if (isMenuEnabled)
            {
                // The same right or left press is accepted from either the thumbstick or the
                // d-pad.
                if (inputState.IsNewButtonPress(Buttons.LeftThumbstickRight) || inputState.IsNewButtonPress(Buttons.DPadRight))
                {
                    if (isMenuEnabled)
                    {
                        // Going through the property wraps the index and reloads the model before
                        // the sound plays.
                        SelectedFishIndex += 1;
                        
                        sfxNextFish.Play();
                    }
                    else isMenuEnabled = true;
                }

                if (inputState.IsNewButtonPress(Buttons.LeftThumbstickLeft) || inputState.IsNewButtonPress(Buttons.DPadLeft))
                {
                    if (isMenuEnabled)
                    {
                        SelectedFishIndex -= 1;
                        
                        sfxNextFish.Play();
                    }
                    else isMenuEnabled = true;
                }

                if (model != null)
                {
                    // Next(10000) yields 0 to 9999 and only one value matches, so the direction
                    // flips with a chance of about 1 in 10000 per frame.
                    if (GameHelper.Random.Next(10000) == 200)
                        turningDirection = !turningDirection;

                    if (turningDirection) turningSpeed = GameHelper.Random.Next(0, 100) / 100.0f;
                    else turningSpeed = -GameHelper.Random.Next(0, 100) / 100.0f;

                    // The yaw rate is 0.7 times the rolled speed, so at most about 0.69 radians
                    // per second.
                    rotationY += 0.7f * turningSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    rotation = new Vector3(0, rotationY, 0);
                    
                    // GetVelocity reads the rotation built on the line above, so the drift follows
                    // the current heading.
                    velocity = GetVelocity(gameTime);
                    Position += velocity;
                    // Scaling is uniform, so the rotate and scale order has no effect. Translation
                    // comes last so the model is oriented before it is placed at Position.
                    worldMatrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(Fish[selectedFishIndex].Scale) * Matrix.CreateTranslation(Position);

                    TimeSpan ts = new TimeSpan((long)(animSpeed * gameTime.ElapsedGameTime.Ticks));
                   
                    // The world matrix is passed as the root transform, so the skin transforms
                    // already include placement and Draw sets no separate World parameter.
                    animation.Update(ts, true, worldMatrix);
                }

                // A right stick deflection beyond half adds a manual yaw of 2.1 radians per
                // second. Because the world matrix is already built, this shows on the next frame.
                if (inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Right.X > 0.5f) 
                {
                    rotationY += 2.1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Right.X < -0.5f) 
                {
                    rotationY -= 2.1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Moves along local +X rotated by yaw and pitch, at a speed of 10 times the absolute
        /// turning speed per second. For example, turningSpeed -0.5 over a 1/60 s frame gives a
        /// step of length 10 × 0.5 / 60 ≈ 0.083. Faster random turning therefore also means faster
        /// drift.
        /// </summary>
        private Vector3 GetVelocity(GameTime gameTime)
        {
            Matrix rotat = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, 0);
            if (turningSpeed < 0) absoluteTurningSpeed = -turningSpeed;
            else absoluteTurningSpeed = turningSpeed;
            return Vector3.Normalize(Vector3.Transform(Vector3.Right, rotat)) * (10.0f *absoluteTurningSpeed* (float)gameTime.ElapsedGameTime.TotalSeconds);
        }


        public void UpdateAtFixedPosition(GameTime gameTime)
        {
            if (isMenuEnabled)
            {
                if (model != null)
                {
                    Position = new Vector3(-80, -100, 50);
                    // Unlike Update, this fixes the position; the rotation is in radians as there.
                    worldMatrix = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateScale(Fish[selectedFishIndex].Scale) * Matrix.CreateTranslation(Position);
                    // Uses the same animSpeed scaling as Update, so the clip plays at the same
                    // rate in both modes.
                    TimeSpan ts = new TimeSpan((long)(animSpeed * gameTime.ElapsedGameTime.Ticks));
                    animation.Update(ts, true, worldMatrix);
                }
            }
        }
   

        /// <summary>
        /// Set from outside this class. Here it only changes how the "add to tank" label is tinted.
        /// </summary>
        public bool canAddMoreFish
        {
            get { return canAddMore; }
            set { canAddMore = value; }
        }
        bool canAddMore;


        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Camera camera, SpriteFont font)
        {
            if (isMenuEnabled)
            {
                if (model != null)
                {
                    // Taken from the most recent animation update, so Draw shows the pose from
                    // whichever update method ran last.
                    Matrix[] skinTransforms = animation.GetSkinTransforms();

                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {
                            // The model's effects must expose Bones, View and Projection
                            // parameters. No World is set because placement is baked into the bone
                            // transforms.
                            effect.Parameters["Bones"].SetValue(skinTransforms);
                            effect.Parameters["View"].SetValue(camera.ViewMatrix);
                            effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);
                        }
                        mesh.Draw();
                    }
                    // The bag sprite is drawn at 1.3 times its size, and the button icon below it
                    // at 0.4 times.
                    spriteBatch.Draw(fishSelection, new Vector2(230, 0), new Rectangle(0, 0, fishSelection.Width, fishSelection.Height), Color.White, 0f, new Vector2(), 1.3f, SpriteEffects.None, 0f);

                    spriteBatch.Draw(controllerAButton, new Vector2(420, 625), new Rectangle(0, 0, controllerAButton.Width, controllerAButton.Height), Color.White, 0, new Vector2(), 0.4f, SpriteEffects.None, 0f);
                   
                    // When adding is not allowed, the label stays in place but is drawn with alpha
                    // 50 of 255, so it looks disabled.
                    if (canAddMoreFish)
                        spriteBatch.DrawString(font, "add to tank", new Vector2(460, 625), Color.White);
                    else
                        spriteBatch.DrawString(font, "add to tank", new Vector2(460, 625), new Color(255, 255, 255, 50)); 
                }
            }
        }
	}
}
