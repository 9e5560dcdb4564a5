/*
 * Shows a 3-by-2 grid of six tank save slots and lets the controlling player move a selection
 * through them with the left stick or the D-pad. The constructor loads the textures, the effect
 * and the sound, and creates six empty TankPreview entries. Initialize must run before Draw,
 * because it fills the hasTank and hasThumbnail arrays that Draw reads. Update changes only
 * iIndex, and Draw uses iIndex to place the red selection box, then draws each slot's thumbnail
 * with a flipped reflection, or a text placeholder. Update and Draw do nothing unless isEnabled is
 * set.
 */
#region Using
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

#endregion

namespace BRIRIVO
{
    class LoadTankPreview
    {
        private bool enabled;
        public bool isEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        Texture2D background;
        Texture2D backgroundRed;
        public TankPreview[] tankPreview;
        /// <summary>
        /// Default thumbnails by slot index. Initialize uses one when its slot has no saved
        /// thumbnail in the storage container.
        /// </summary>
        Texture2D[] thumb = new Texture2D[6];
        Texture2D fade;
        Effect glass;

        /// <summary>
        /// Counts the slots drawn so far in the current Draw; when it reaches 3, drawing moves to
        /// the second row.
        /// </summary>
        private int iNum = 0;
        /// <summary>
        /// Selected slot from 0 to 5, in row order: 0–2 is the top row and 3–5 the bottom row.
        /// Update wraps it back into this range.
        /// </summary>
        public int iIndex = 0;
        Vector2 selectBoxPosition;
        SoundEffect sfx;

        /// <summary>
        /// While true, the next Initialize call rescans storage. Initialize sets it to false, so it
        /// must be set back to true to pick up newly saved tanks or thumbnails.
        /// </summary>
        public bool needsInitialize = true;

        /// <summary>
        /// Parallel to tankPreview and indexed by slot. Both arrays stay null until Initialize
        /// runs.
        /// </summary>
        bool[] hasThumbnail;
        bool[] hasTank;

        public LoadTankPreview(Game game)
        {
            isEnabled = false;
            background = game.Content.Load<Texture2D>(@"Menu\Paint\alphaBackground");
            backgroundRed = game.Content.Load<Texture2D>(@"Menu\Paint\alphaBackgroundRed");

            fade = game.Content.Load<Texture2D>(@"Effects\fade");
            glass = game.Content.Load<Effect>(@"Effects\Focus");

            thumb[0] = game.Content.Load<Texture2D>(@"Save\tankThumb1");
            thumb[1] = game.Content.Load<Texture2D>(@"Save\tankThumb2");
            thumb[2] = game.Content.Load<Texture2D>(@"Save\tankThumb3");
            thumb[3] = game.Content.Load<Texture2D>(@"Save\tankThumb4");
            thumb[4] = game.Content.Load<Texture2D>(@"Save\tankThumb5");
            thumb[5] = game.Content.Load<Texture2D>(@"Save\tankThumb6");

            sfx = game.Content.Load<SoundEffect>(@"Sounds\MenuSwoosh");

            // Binds the fade texture to sampler slot 1. Draw binds it again every frame before it
            // uses the Focus effect.
            game.GraphicsDevice.Textures[1] = fade;
            tankPreview = new TankPreview[6];
            // Init. tankPreview array
            for (int x = 0; x < tankPreview.Length; x++)
            {
                tankPreview[x] = new TankPreview();
            }
        }
        /// <summary>
        /// A stick direction counts only on the frame it crosses 0.7 (past the threshold now, short
        /// of it last frame), so holding the stick moves the selection once. Up and down jump a
        /// whole row of 3 slots; left and right move by 1.
        /// </summary>
        public void Update(InputState inputState, ScreenShot screenShot)
        {
            if (isEnabled)
            {
                // pad up
                if ((inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y > .7f && inputState.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y < .7f)
                    || inputState.IsNewButtonPress(Buttons.DPadUp, GameHelper.ControllingPlayer.Value))
                {
                    sfx.Play();
                    iIndex -= 3;
                }

                // pad down
                if ((inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y < -.7f && inputState.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y > -.7f)
                    || inputState.IsNewButtonPress(Buttons.DPadDown, GameHelper.ControllingPlayer.Value))
                {
                    sfx.Play();
                    iIndex += 3;
                }

                // pad right
                if ((inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X > .7f && inputState.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X < .7f)
                    || inputState.IsNewButtonPress(Buttons.DPadRight, GameHelper.ControllingPlayer.Value))
                {
                    sfx.Play();
                    iIndex++;
                }

                // pad left
                if ((inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X < -.7f && inputState.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X > -.7f)
                    || inputState.IsNewButtonPress(Buttons.DPadLeft, GameHelper.ControllingPlayer.Value))
                {
                    sfx.Play();
                    iIndex--;
                }

                // Any value out of range goes to the opposite end of the grid, not to the same
                // column. From 1, up gives -2, which becomes 5. From 4, down gives 7, which
                // becomes 0. From 0, left gives 5, and from 5, right gives 0.
                if (iIndex < 0)
                    iIndex = 5;
                if (iIndex > 5)
                    iIndex = 0;


            }
        }

        /// <summary>
        /// For each slot, looks first for a saved tank in the "myFishTank" container and then for a
        /// default tank in the content Save folder. For the thumbnail, it reads the container's
        /// file through ScreenShot.Load, or else uses the built-in default.
        /// </summary>
        public void Initialize(Game game, ScreenShot screenShot)
        {
            if (needsInitialize)
            {
                hasThumbnail = new bool[6];
                hasTank = new bool[6];
                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");
                string filename;
                // Init. tankPreview array
                for (int x = 0; x < tankPreview.Length; x++)
                {
                    // File names are one-based: slot 0 maps to tank1.tnk and tankThumb1.tmb.
                    filename = Path.Combine(container.Path, "tank" + (x + 1) + ".tnk");
                    if (File.Exists(filename))
                        hasTank[x] = true;
                    else
                    {
                        hasTank[x] = false;
                        // No saved tank, look for the default one in the content folder..
                        filename = game.Content.RootDirectory + "\\Save\\tank" + (x + 1) + ".tnk";
                        if (File.Exists(filename))
                            hasTank[x] = true;
                    }
                    // thumbnails...
                    filename = Path.Combine(container.Path, "tankThumb"+ (x+1) +".tmb");
                    if (File.Exists(filename))
                    {
                        hasThumbnail[x] = true;
                        if (needsInitialize)
                        {
                            // ScreenShot.Load returns a new 128x72 texture even when reading the
                            // file fails, so the thumbnail is not null after this line.
                            tankPreview[x].thumbnail = screenShot.Load(game, filename, container);
                        }
                    }
                    else
                    {
                        hasThumbnail[x] = false;
                        // The constructor fills all six entries of thumb, so every slot that lacks
                        // a saved thumbnail still gets one here.
                        if (thumb[x] != null)
                        {
                            tankPreview[x].thumbnail = thumb[x];
                            hasThumbnail[x] = true;
                        }

                    }
                }
                // Disposed only after the loop, because ScreenShot.Load reads from this open
                // container.
                container.Dispose();
                needsInitialize = false;
            }
        }
        string header;
        public string Header
        {
            get { return header; }
            set { header = value; }
        }
        /// <summary>
        /// The sprite batch must already be begun when Draw is called. Draw ends and restarts it
        /// for each reflection, and it leaves the batch begun in the default mode. Columns are 276
        /// pixels apart (a 256-pixel thumbnail plus a 20-pixel gap) and rows are 210 pixels apart,
        /// starting at (240, 180).
        /// </summary>
        public void Draw(Game game, GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font)
        {
            if (isEnabled)
            {
                spriteBatch.Draw(background, new Rectangle(200, 100, 900, 500), Color.White);               

                // The box starts 5 pixels up and left of the first slot and is 10 pixels larger
                // than a 256x144 thumbnail, which leaves a 5-pixel red border. For iIndex 4 it
                // lands at X = 235 + 276·1 = 511 and Y = 175 + 210 = 385.
                selectBoxPosition = new Vector2(240 - 5, 180 - 5);

                if (iIndex > 2)
                    selectBoxPosition = new Vector2(selectBoxPosition.X + 276 * (iIndex - 3), selectBoxPosition.Y + 210);
                else
                    selectBoxPosition = new Vector2(selectBoxPosition.X + 276 * iIndex, selectBoxPosition.Y);

                spriteBatch.Draw(backgroundRed, new Rectangle((int)selectBoxPosition.X, (int)selectBoxPosition.Y, 256 + 10, 144 + 10), Color.White);

                spriteBatch.DrawString(font, Header, new Vector2(420 + 100, 100 + 20), Color.White);

                Vector2 screenPos = new Vector2(240, 180);
                game.GraphicsDevice.Textures[1] = fade;
                iNum = 0;
                for (int x = 0; x < tankPreview.Length; x++)
                {
                    // After three slots, X returns to 240 and Y moves down one row.
                    if (iNum == 3)
                        screenPos = new Vector2(240, screenPos.Y + 210);
                    if (hasTank[x])
                    {
                        if (hasThumbnail[x])
                        {
                            if (tankPreview[x].thumbnail != null)
                            {
                                // Drawn at 256x144 whatever the texture's own size; a 128x72
                                // loaded thumbnail is scaled up twice.
                                spriteBatch.Draw(tankPreview[x].thumbnail, new Rectangle((int)screenPos.X, (int)screenPos.Y, 256, 144), Color.White);
                                // The batch is restarted so that the reflection sprite is sent to
                                // the GPU at the End call at 248, while the Focus pass is active.
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);    //Apply alpha blending so as not to miss any spots.
                                glass.Begin();
                                glass.CurrentTechnique.Passes[0].Begin();
                                // Draw our mirrored image
                                spriteBatch.Draw(tankPreview[x].thumbnail,
                                                 new Rectangle((int)screenPos.X, (int)screenPos.Y + 149, 256, 36),
                                                 new Rectangle(0,
                                                                0,
                                                                tankPreview[x].thumbnail.Width,
                                                                tankPreview[x].thumbnail.Height),
                                                                 Color.White,
                                                                 0,
                                                                 new Vector2(0, 0),
                                                                 SpriteEffects.FlipVertically,
                                                                 0);

                                // This End flushes the flipped sprite while the effect pass is
                                // still begun; only after that are the pass and the effect ended.
                                spriteBatch.End();
                                glass.CurrentTechnique.Passes[0].End();
                                glass.End();

                                // Restarts the batch in the default mode so that the caller's
                                // later draws and its final End still work.
                                spriteBatch.Begin();
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "no thumbnail", new Vector2(screenPos.X + 20, screenPos.Y + 20 - 5), Color.White);
                            }
                        }
                        else
                            spriteBatch.DrawString(font, "no thumbnail", new Vector2(screenPos.X + 20, screenPos.Y + 20 - 5), Color.White);
                    }
                    else
                        spriteBatch.DrawString(font, "no tank", new Vector2(screenPos.X + 20, screenPos.Y + 20 - 5), Color.White);
                    // Moves X to the next column: 256 for the thumbnail plus 20 for the gap.
                    screenPos = new Vector2(screenPos.X + 256 + 20, screenPos.Y);
                    iNum++;
                }
            }
        }
    }
}
