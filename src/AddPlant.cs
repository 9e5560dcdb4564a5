/*
 * Runs an in-game menu for picking a plant model from a fixed set, steering a marker around the
 * lower part of the screen, resizing the chosen plant and showing whether the spot is free. Update
 * reads gamepad input and keeps the marker in bounds. It turns the marker into a world ray to
 * place the animated model, then builds a box that it tests against existing plants. Draw combines
 * that box result with one pixel read from a mask render target to pick the marker colour.
 * DrawSetup has to fill that render target before Draw, CollisionMask or Collision sample it.
 * PlantInBag loads one plant model, and SavedPlant is a plain data holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using SkinnedModel;
using Microsoft.Xna.Framework.Audio;

namespace BRIRIVO
{
    /// <summary>
    /// Holds the whole placement state: selected plant, marker position, placing and scaling modes,
    /// and the last free-or-blocked result.
    /// </summary>
    class AddPlant
    {
        Texture2D target;
        Texture2D targetRed;
        /// <summary>
        /// Fixed 1280x720 surface holding the mask drawn by DrawSetup; CollisionMask and Collision
        /// read single pixels from it.
        /// </summary>
        RenderTarget2D renderTarget;
        Effect blurBackground;
        /// <summary>
        /// Rebuilt by every MenuLoadPlant call, so switching plants restarts the idle clip.
        /// </summary>
        private AnimationPlayer animation;
        Vector2 targetPosition;
        float scale;
        List<PlantInBag> plantList;
        /// <summary>
        /// Writing this public field directly skips the wraparound and the model reload done by
        /// SelectedPlantIndex.
        /// </summary>
        public int selectedPlantIndex;

        bool menuEnabled;
        bool placingPlant;
        bool scaling;
        BoundingBox boundingBox;
        Color markerColor;
        /// <summary>
        /// Stays null until MenuLoadPlant runs; Update and Draw skip all 3D work while it is null.
        /// </summary>
        Model model = null;
        Matrix worldMatrix = Matrix.Identity;
        public Vector3 Position = Vector3.Zero;
        Vector3 rotation = Vector3.Zero;
        /// <summary>
        /// Multiplies frame time before it reaches the animation, so a 16.7 ms frame advances the
        /// clip by about 8.3 ms.
        /// </summary>
        float animSpeed = 0.5f;
        /// <summary>
        /// Green when the placement box touches no existing plant, Red when it touches one; Draw
        /// lets Red override the mask colour.
        /// </summary>
        Color colorBB = Color.Red;
        SoundEffect sfxNext;
        
        Texture2D controllerAButton;
        Texture2D controllerLeftThumbstick;

        public Vector2 TargetPosition { get { return targetPosition; } set { targetPosition = value; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public List<PlantInBag> Plants { get { return plantList; } set { plantList = value; } }
        public bool isMenuEnabled { get { return menuEnabled; } set { menuEnabled = value; } }
        public bool isPlacingPlant { get { return placingPlant; } set { placingPlant = value; } }
        public bool isScaling { get { return scaling; } set { scaling = value; } }
        public BoundingBox BoundingBox { get { return boundingBox; } set { boundingBox = value; } }
        public Color Color { get { return markerColor; } set { markerColor = value; } }

        /// <summary>
        /// Wraps by one step only and reloads the model on every set, even for the same index. With
        /// 10 plants, 10 becomes 0 and -1 becomes 9, but 25 also becomes 0 and -5 becomes 9. With
        /// an empty list both checks leave 0, and the indexer then throws.
        /// </summary>
        public int SelectedPlantIndex
        {
            get
            {
                return selectedPlantIndex;
            }
            set
            {
                selectedPlantIndex = value;
                if (selectedPlantIndex > Plants.Count() - 1)
                {
                    selectedPlantIndex = 0;
                }
                if (selectedPlantIndex < 0)
                {
                    selectedPlantIndex = Plants.Count() - 1;
                }
                MenuLoadPlant(Plants[selectedPlantIndex].Model);
            }
        }

        /// <summary>
        /// The model's Tag must be SkinningData with an "idle" clip; anything else stops here
        /// before the animation player is replaced.
        /// </summary>
        public void MenuLoadPlant(Model plant)
        {
            model = plant;

            SkinningData skinningData = model.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            animation = new AnimationPlayer(skinningData);

            AnimationClip clip = skinningData.AnimationClips["idle"];

            animation.StartClip(clip);
        }

        /// <summary>
        /// Loads the menu textures, sound and mask target, then adds ten plant entries, each at
        /// scale 200. Setting SelectedPlantIndex through the property loads the first model, so
        /// model is not null once construction finishes.
        /// </summary>
        public AddPlant(Game game)
        {
            Plants = new List<PlantInBag>();
            target = game.Content.Load<Texture2D>("Menu\\Greenmarker");
            targetRed = game.Content.Load<Texture2D>("Menu\\Redmarker");
            sfxNext = game.Content.Load<SoundEffect>("Sounds\\dropfish1");
            controllerAButton = game.Content.Load<Texture2D>("Menu\\Controls\\xboxControllerButtonA");
            controllerLeftThumbstick = game.Content.Load<Texture2D>("Menu\\Controls\\xboxControllerLeftThumbstick");
            blurBackground = game.Content.Load<Effect>("Effects\\GaussianBlur");
            renderTarget = new RenderTarget2D(game.GraphicsDevice, 1280, 720, 1, SurfaceFormat.Color, game.GraphicsDevice.PresentationParameters.MultiSampleType, game.GraphicsDevice.PresentationParameters.MultiSampleQuality);
            
            
            PlantInBag plant = new PlantInBag(game, "plant1X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant2X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant3X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant4X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant5X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant6X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant7X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Plant8X", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "Anome", 200.0f);
            this.Plants.Add(plant);
            plant = new PlantInBag(game, "AnomeRed", 200.0f);
            this.Plants.Add(plant);

            SelectedPlantIndex = 0;
        }
        
        /// <summary>
        /// Does nothing while the menu is off. The right stick always cycles plants; the left stick
        /// and DPad cycle plants only when not placing, because in placing mode the left stick
        /// moves or scales instead.
        /// </summary>
        public void Update(Game game, GameTime gameTime, InputState inputState, Camera camera, List<Plant> plants)
        {
            if (isMenuEnabled)
            {
                if (inputState.IsNewButtonPress(Buttons.RightThumbstickRight))
                {
                    if (isMenuEnabled)
                    {
                        SelectedPlantIndex += 1;
                        sfxNext.Play();
                    }
                    else
                        isMenuEnabled = true;
                }
                if (inputState.IsNewButtonPress(Buttons.RightThumbstickLeft))
                {
                    if (isMenuEnabled)
                    {
                        SelectedPlantIndex -= 1;
                        sfxNext.Play();
                    }
                    else
                        isMenuEnabled = true;
                }

                if (!isPlacingPlant)
                {
                    if (inputState.IsNewButtonPress(Buttons.LeftThumbstickRight) || inputState.IsNewButtonPress(Buttons.DPadRight))
                    {
                        if (isMenuEnabled)
                        {
                            SelectedPlantIndex += 1;
                            sfxNext.Play();
                        }
                        else
                            isMenuEnabled = true;
                    }
                    if (inputState.IsNewButtonPress(Buttons.LeftThumbstickLeft) || inputState.IsNewButtonPress(Buttons.DPadLeft))
                    {
                        if (isMenuEnabled)
                        {
                            SelectedPlantIndex -= 1;
                            sfxNext.Play();
                        }
                        else
                            isMenuEnabled = true;
                    }
                }

                // In placing mode the left stick either resizes the plant or moves the marker,
                // depending on isScaling.
                if (isPlacingPlant)
                {
                    if (isScaling)
                    {
                        // Rate is 100 scale units per second at full tilt: at 60 fps with the
                        // stick fully up, 200 becomes about 201.7 in one frame. The result is
                        // clamped to 50..350.
                        Plants[selectedPlantIndex].Scale += inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.Y * 100 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (Plants[selectedPlantIndex].Scale < 50.0f)
                            Plants[selectedPlantIndex].Scale = 50.0f;
                        if (Plants[selectedPlantIndex].Scale > 350.0f)
                            Plants[selectedPlantIndex].Scale = 350.0f;
                    }
                    else
                    {
                        // Moves at 150 pixels per second. Stick Y is subtracted because stick up
                        // is positive while screen Y grows downward.
                        TargetPosition = new Vector2(TargetPosition.X + inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.X * 150.0f * (float)gameTime.ElapsedGameTime.TotalSeconds,
                        TargetPosition.Y - inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer].ThumbSticks.Left.Y * 150.0f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        // Keeps the marker within X 0..1200 and Y 530..700. With the +40/+10
                        // sample offset, pixel reads then stay inside the 1280x720 target, at most
                        // (1240, 710).
                        if (TargetPosition.X > 1200)
                            TargetPosition = new Vector2(1200, TargetPosition.Y);
                        if (TargetPosition.X < 0)
                            TargetPosition = new Vector2(0, TargetPosition.Y);
                        if (TargetPosition.Y < 530)
                            TargetPosition = new Vector2(TargetPosition.X, 530);
                        if (TargetPosition.Y > 700)
                            TargetPosition = new Vector2(TargetPosition.X, 700);
                    }
                }
                else
                    TargetPosition = new Vector2(550, 550);

                if (model != null)
                {
                    // Only Z survives this assignment, because X and Y are replaced from the ray
                    // next. When placing, the previous Z is kept; otherwise Z becomes 100.
                    if (isPlacingPlant)
                        Position = new Vector3(TargetPosition, Position.Z);
                    else
                        Position = new Vector3(0, -250, 100);

                    Ray cursorRay = CalculateCursorRay(game, camera.ProjectionMatrix, camera.ViewMatrix);
                    // Uses the near-plane point of the ray through the marker, offset by (40,10),
                    // as the plant's X and Y.
                    Position = new Vector3(cursorRay.Position.X, cursorRay.Position.Y, Position.Z);

                    // Rotates first, then scales, then translates. X and Y rotation are converted
                    // from degrees, while Z is passed as radians.
                    worldMatrix =
                          Matrix.CreateFromYawPitchRoll
                                  (MathHelper.ToRadians(rotation.Y),
                                  MathHelper.ToRadians(rotation.X),
                                  rotation.Z) *
                          Matrix.CreateScale(Plants[selectedPlantIndex].Scale) *
                          Matrix.CreateTranslation(Position);

                    // Depth follows the marker's screen Y: Y 530..700 gives z -720..-550. For
                    // example, Y 600 gives a box from z -650 to -600, 140 wide and 300 tall above
                    // Position.
                    float z = -1250 + TargetPosition.Y;
                    BoundingBox = new BoundingBox(new Vector3(Position.X - 70, Position.Y, z), new Vector3(Position.X + 70, Position.Y + 300, z + 50));
                    colorBB = Color.Green;
                    // Stops at the first overlapping plant, since one hit is enough to mark the
                    // spot blocked.
                    foreach (Plant plant in plants)
                    {
                        if (BoundingBox.Intersects(plant.BoundingBox))
                        {
                            colorBB = Color.Red;
                            break;
                        }
                    }



                    // Scales frame ticks by animSpeed and passes worldMatrix so the skinned pose
                    // follows the placed position.
                    TimeSpan result = new TimeSpan((long)(animSpeed * gameTime.ElapsedGameTime.Ticks));
                    animation.Update(result, true, worldMatrix);
                }
            }
        }
        /// <summary>
        /// Copies the mask onto a white background and then restores the back buffer. Pixels the
        /// mask leaves uncovered stay white, and CollisionMask reports white as blocked.
        /// </summary>
        public void DrawSetup(Game game, SpriteBatch spriteBatch, Texture2D mask)
        {
            game.GraphicsDevice.SetRenderTarget(0, renderTarget);
            game.GraphicsDevice.Clear(Color.White);
            spriteBatch.Begin();
            spriteBatch.Draw(mask, new Rectangle(0, 0, mask.Width, mask.Height), Color.White);
            spriteBatch.End();
            game.GraphicsDevice.SetRenderTarget(0, null);
        }
        /// <summary>
        /// Draws the marker, then the skinned model, then the control hints, only while the menu is
        /// on.
        /// </summary>
        public void Draw(Game game, GameTime gameTime, SpriteBatch spriteBatch, Camera camera, SpriteFont font)
        {
            if (isMenuEnabled)
            {
                // Red from either source wins: the mask pixel or the box overlap found in Update.
                // Magenta from the mask passes through and tints the green marker texture.
                Color = CollisionMask();
                if(colorBB == Color.Red)
                {
                    Color = Color.Red;
                }

                spriteBatch.Begin();
                if (Color == Color.Red)
                    spriteBatch.Draw(targetRed, TargetPosition, Color);
                else 
                    spriteBatch.Draw(target, TargetPosition, Color);
                spriteBatch.End();
                
                if (model != null)
                {
                    Matrix[] skinTransforms = animation.GetSkinTransforms();
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (Effect effect in mesh.Effects)
                        {
                            // Each mesh effect must expose Bones, View and Projection parameters,
                            // or these lookups fail.
                            effect.Parameters["Bones"].SetValue(skinTransforms); //BonesEffectParam
                            effect.Parameters["View"].SetValue(camera.ViewMatrix);
                            effect.Parameters["Projection"].SetValue(camera.ProjectionMatrix);                           
                        }
                        mesh.Draw();
                    }
                }
                spriteBatch.Begin();
                // Hint labels change with the mode: choosing, positioning or scaling.
                if (isPlacingPlant)
                {
                    if (!isScaling)
                    {
                        spriteBatch.DrawString(font,"Position", new Vector2(TargetPosition.X - 15, TargetPosition.Y - 20), Color.White);
                        // Alpha 50 fades the place label while the spot is blocked.
                        if (Color == Color.Red)
                            spriteBatch.DrawString(font, "place plant", new Vector2(460, 625), new Color(255, 255, 255, 50));
                        else
                            spriteBatch.DrawString(font, "place plant", new Vector2(460, 625), Color.White);
                        spriteBatch.DrawString(font, "position plant", new Vector2(730, 625), Color.White);
                    }
                    else
                    {
                        spriteBatch.DrawString(font, "Scale", new Vector2(TargetPosition.X, TargetPosition.Y - 20), Color.White);
                        spriteBatch.DrawString(font, "add plant", new Vector2(460, 625), Color.White);
                        spriteBatch.DrawString(font, "scale plant", new Vector2(730, 625), Color.White);
                    }
                }
                else
                {
                    spriteBatch.DrawString(font, "accept plant", new Vector2(460, 625), Color.White);
                    spriteBatch.DrawString(font, "choose plant", new Vector2(730, 625), Color.White);
                }
                // Button and thumbstick icons are drawn at 0.4 scale beside the hint labels.
                spriteBatch.Draw(controllerAButton, new Vector2(420, 625), new Rectangle(0,0,controllerAButton.Width,controllerAButton.Height), Color.White, 0.0f, new Vector2(), 0.4f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(controllerLeftThumbstick, new Vector2(660, 610), new Rectangle(0,0,controllerLeftThumbstick.Width, controllerLeftThumbstick.Height), Color.White, 0.0f, new Vector2(), 0.4f, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }
        }
        
        /// <summary>
        /// Reads the single mask pixel at the marker plus (40,10), the same offset
        /// CalculateCursorRay uses, so the colour matches where the plant appears. The clamping
        /// after the read only affects later frames. ToVector3 drops alpha, so only RGB is
        /// compared. Red and white map to Red, Magenta passes through, and every other colour
        /// counts as Green.
        /// </summary>
        Color CollisionMask()
        {
            int width = 1;
            int height = 1;
            int x = (int)(TargetPosition.X + 40);
            int y = (int)(TargetPosition.Y + 10);
            Color[] retrievedColor = new Color[width * height];
            renderTarget.GetTexture().GetData<Color>(0, new Rectangle(x, y, width, height), retrievedColor, 0, width * height);
            if (TargetPosition.X < 0)
                TargetPosition = new Vector2(0, TargetPosition.Y);
            if (TargetPosition.Y < 0)
                TargetPosition = new Vector2(TargetPosition.X, 0);
            if (TargetPosition.X > 1250)
                TargetPosition = new Vector2(1250, TargetPosition.Y);
            if (TargetPosition.Y > 700 + 4)
                TargetPosition = new Vector2(TargetPosition.X, 700);
            Color color = new Color(retrievedColor[0].ToVector3());

            if (color == Color.Red) { return Color.Red; }
            if (color == Color.Magenta) { return Color.Magenta; }
            if (color == Color.White) { return Color.Red; }
            return Color.Green;
        }

        /// <summary>
        /// Samples exactly at pos, with no offset. Only pure red counts as covered here, whereas
        /// CollisionMask also treats white as blocked. The clamping changes TargetPosition, not
        /// pos, so pos must already lie inside the 1280x720 target.
        /// </summary>
        public bool Collision(Vector2 pos)
        {
            int width = 1;
            int height = 1;
            int x = (int)pos.X;
            int y = (int)pos.Y;
            Color[] retrievedColor = new Color[width * height];
            renderTarget.GetTexture().GetData<Color>(0, new Rectangle(x, y, width, height), retrievedColor, 0, width * height);
            if (TargetPosition.X < 0)
                TargetPosition = new Vector2(0, TargetPosition.Y);
            if (TargetPosition.Y < 0)
                TargetPosition = new Vector2(TargetPosition.X, 0);
            if (TargetPosition.X > 1250)
                TargetPosition = new Vector2(1250, TargetPosition.Y);
            if (TargetPosition.Y > 700 + 4)
                TargetPosition = new Vector2(TargetPosition.X, 700);
            Color color = new Color(retrievedColor[0].ToVector3());

            if (color == Color.Red) { return true; } //position IS covered
            return false; //position IS NOT covered
        }

        /// <summary>
        /// Turns on depth testing and standard source-alpha blending for 3D drawing.
        /// </summary>
        void Enable3DDrawing(Game game)
        {
            game.GraphicsDevice.RenderState.DepthBufferEnable = true;
            game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            game.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            game.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
        }

        /// <summary>
        /// Unprojects the marker pixel plus (40,10) at depth 0 and depth 1 with an identity world,
        /// giving a normalized world-space ray from the near plane through that pixel.
        /// </summary>
        private Ray CalculateCursorRay(Game game, Matrix projectionMatrix, Matrix viewMatrix)
        {
            Vector3 nearSource = new Vector3(TargetPosition.X+40, TargetPosition.Y+10, 0f);
            Vector3 farSource = new Vector3(TargetPosition.X+40, TargetPosition.Y+10, 1f);

            Vector3 nearPoint = game.GraphicsDevice.Viewport.Unproject(nearSource, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 farPoint = game.GraphicsDevice.Viewport.Unproject(farSource, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farPoint - nearPoint;
            direction.Normalize();

            return new Ray(nearPoint, direction);
        }
    }

    /// <summary>
    /// One menu entry: the asset name and model, loaded from the Tank\Plants folder, plus a
    /// per-entry scale that Update changes while scaling.
    /// </summary>
    public class PlantInBag
    {
        public string filename;
        Model model;
        float scale;
        int count;
        bool locked;

        public Model Model { get { return model; } set { model = value; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public int Count { get { return count; } set { count = value; } }
        public bool isLocked { get { return locked; } set { locked = value; } }

        public PlantInBag(Game game, string filename, float scale)
        {
            this.filename = filename;
            Model = game.Content.Load<Model>("Tank\\Plants\\" + filename);
            Scale = scale;
        }
    }

    /// <summary>
    /// Plain record of a placed plant's name, 3D and screen positions and scale, with public fields
    /// and a parameterless constructor.
    /// </summary>
    public class SavedPlant
    {
        public string plant;
        public Vector3 position;
        public Vector2 position2D;
        public float scale;

        public SavedPlant()
        {

        }
    }
}
