using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BRIRIVO
{
    /// <summary>
    /// Screen post-process that blurs and fades the whole frame while leaving a sharp patch around
    /// the cursor. While enabled, Draw must be called between spriteBatch.Begin and End, because it
    /// ends the caller's batch and reopens it on return.
    /// </summary>
    public class BlurFocus
    {
        private ResolveTexture2D resolveTarget;
        private RenderTarget2D renderTarget1;
        private RenderTarget2D renderTarget2;
        private RenderTarget2D renderTarget3;
        private Texture2D screenImage;
        private Effect effect;
        private Effect blurEffect;
        private Effect saturate;
        private Texture2D focusPoint;
        /// <summary>
        /// Fade level passed to the saturation shader: 1 is the resting value, and fading towards
        /// black drives it down to 0.
        /// </summary>
        private float fadeLevel = 1f;
        private Game game;
        private bool fadingToBlack;
        private bool enabled;

        public bool isEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        // Constructor
        public BlurFocus(Game game)
        {
            this.game = game;
            blurEffect = game.Content.Load<Effect>("Effects\\GaussianBlurSoft");
            effect = game.Content.Load<Effect>("Effects\\Focus");
            saturate = game.Content.Load<Effect>("Effects\\Saturation");
            focusPoint = game.Content.Load<Texture2D>("Effects\\FocusPoint");
            // Sampler 1 holds the focus mask that the Focus shader reads. Each Draw replaces it
            // with the mask render target, so this initial binding only covers the first frame.
            game.GraphicsDevice.Textures[1] = focusPoint;

            // A new instance starts in fade-to-black mode, so enabling it begins the fade straight
            // away.
            isFadingToBlack = true;
        }

        public void Update(GameTime gameTime)
        {
            if (isEnabled)
            {
                if (isFadingToBlack)
                {
                    // At 0.35 per second, a full fade from 1 to 0 takes about 2.9 seconds. The
                    // fadeLevel then stays at 0 until the direction is reversed.
                    fadeLevel -= 0.35f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (fadeLevel < 0f)
                    {
                        fadeLevel = 0f;
                    }
                }
                else
                {
                    // At 0.5 per second, fading back from 0 takes 2 seconds. Reaching 1 switches
                    // the effect off by itself, so callers only need to flip isFadingToBlack.
                    fadeLevel += 0.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (fadeLevel > 1f)
                    {
                        fadeLevel = 1f;
                        isEnabled = false;
                    }
                }
            }
        }

        public bool isFadingToBlack
        {
            get { return fadingToBlack; }
            set { fadingToBlack = value; }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 cursorPosition)
        {
            if (isEnabled)
            {
                PostProcessEffect(spriteBatch, cursorPosition);
            }
        }

        private void PostProcessEffect(SpriteBatch spriteBatch, Vector2 cursorPosition)
        {
            // The back buffer can only be resolved and render targets switched once the caller's
            // batch has been flushed.
            spriteBatch.End();
            // Shifts the cursor by 64 in each direction so that a 128x128 mask is centred on it. A
            // mask of any other size would be drawn off centre.
            cursorPosition = new Vector2(cursorPosition.X - 64, cursorPosition.Y - 64);


            PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // Targets are created lazily and rebuilt when the device loses their contents. They
            // are never resized, so a later change to the back buffer size keeps the old
            // dimensions.
            if (resolveTarget == null || resolveTarget.IsContentLost)
                resolveTarget = new ResolveTexture2D(game.GraphicsDevice, width, height, 1, format);

            if (renderTarget1 == null || renderTarget1.IsContentLost)
                renderTarget1 = new RenderTarget2D(game.GraphicsDevice, width, height, 1, SurfaceFormat.Bgr32, game.GraphicsDevice.PresentationParameters.MultiSampleType, game.GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.PreserveContents);

            if (renderTarget2 == null || renderTarget2.IsContentLost)
                renderTarget2 = new RenderTarget2D(game.GraphicsDevice, width, height, 1, SurfaceFormat.Bgr32, game.GraphicsDevice.PresentationParameters.MultiSampleType, game.GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.PreserveContents);

            // The mask target is fixed at 1280x720, matching the hard-coded texel sizes and the
            // full-screen draw below.
            if (renderTarget3 == null || renderTarget3.IsContentLost)
                renderTarget3 = new RenderTarget2D(game.GraphicsDevice, 1280, 720, 1, SurfaceFormat.Color, game.GraphicsDevice.PresentationParameters.MultiSampleType, game.GraphicsDevice.PresentationParameters.MultiSampleQuality);

            // Resolve the current back buffer contents.
            game.GraphicsDevice.ResolveBackBuffer(resolveTarget, 0);

            // Store resolved image in a texture.
            screenImage = resolveTarget;

            // Draw the texture to a render target, applying the
            // first blur pass as it goes.
            // Render the scene to a render target
            game.GraphicsDevice.SetRenderTarget(0, renderTarget1);
            // render blur effect into renderTarget1
            SetBlurEffectParameters(1.0f / 1280f, 0);

            // Blending is off so the blurred pixels replace the target instead of mixing with old
            // contents.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);

            blurEffect.Begin();
            blurEffect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(screenImage, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            blurEffect.CurrentTechnique.Passes[0].End();
            blurEffect.End();
            game.GraphicsDevice.SetRenderTarget(0, null);

            // Now apply the vertical blur effect to the result as it goes.
            game.GraphicsDevice.SetRenderTarget(0, renderTarget2);
            // render blur effect into renderTarget2
            SetBlurEffectParameters(0, 1.0f / 720f);

            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);

            blurEffect.Begin();
            blurEffect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(renderTarget1.GetTexture(), new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            blurEffect.CurrentTechnique.Passes[0].End();
            blurEffect.End();
            game.GraphicsDevice.SetRenderTarget(0, null);

            // render clear focus point image into renderTarget3
            game.GraphicsDevice.SetRenderTarget(0, renderTarget3);
            // Cleared to transparent black so that everything outside the mask counts as
            // unfocused.
            game.GraphicsDevice.Clear(new Color(0, 0, 0, 0));

            spriteBatch.Begin();
            spriteBatch.Draw(focusPoint, new Rectangle((int)cursorPosition.X, (int)cursorPosition.Y, focusPoint.Width, focusPoint.Height), Color.White);
            spriteBatch.End();

            game.GraphicsDevice.SetRenderTarget(0, null);

            // draw the blurred image
            game.GraphicsDevice.Textures[1] = renderTarget3.GetTexture();

            spriteBatch.Begin();
            // Draws the plain blurred frame first. The saturation pass below also uses
            // SpriteBlendMode.None and so covers it completely.
            spriteBatch.Draw(renderTarget2.GetTexture(), new Rectangle(0, 0, 1280, 720), Color.White);
            spriteBatch.End();

            // draw the blurred image again with the saturation fade applied
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            saturate.Parameters["fade"].SetValue(fadeLevel);
            saturate.Begin();
            saturate.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(renderTarget2.GetTexture(), new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            saturate.CurrentTechnique.Passes[0].End();
            saturate.End();

            // draw the sharp image on top, using the focus image as a mask


            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            // Redraws the unblurred frame through the Focus shader with alpha blending, so sharp
            // pixels show only where the mask in sampler 1 allows.
            spriteBatch.Draw(screenImage, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            // Reopens a batch so the caller can keep drawing and later call End as usual.
            spriteBatch.Begin();
        }

        /// <summary>
        /// Fills the blur shader's weights and offsets for one direction. dx and dy are one texel
        /// in UV units, so exactly one of them should be nonzero.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            EffectParameter sampleWeightsParameter, sampleOffsetsParameter;
            sampleWeightsParameter = blurEffect.Parameters["SampleWeights"];
            sampleOffsetsParameter = blurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our Gaussian blur effect supports.
            int sampleCount = sampleWeightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned along a line in both directions.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            sampleWeightsParameter.SetValue(sampleWeights);
            sampleOffsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// Gaussian weight for a tap n steps from the centre, with theta as the spread. Example:
        /// n=0 gives about 0.282, and n=1 gives about 0.249.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float theta = 2f;
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
