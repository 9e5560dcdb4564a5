using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// The ultraviolet glow. Draw takes what is on the back buffer, keeps the parts brighter than
    /// the threshold at half size, blurs them across and then down, and lays them back over the
    /// scene by the intensities and saturations of Settings.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;

        Effect bloomExtractEffect;
        Effect gaussianBlurEffect;
        Effect bloomCombineEffect;

        ResolveTexture2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;
        int width;
        int height;

        BloomSettings settings = BloomSettings.PresetSettings[0];

        #endregion

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bloomExtractEffect = Game.Content.Load<Effect>("Effects\\BloomExtract");
            gaussianBlurEffect = Game.Content.Load<Effect>("Effects\\GaussianBlur");
            bloomCombineEffect = Game.Content.Load<Effect>("Effects\\BloomCombine");

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;
            resolveTarget = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, format);

            // The bright parts are blurred at half size: cheaper, and the blur reaches further.
            width = pp.BackBufferWidth / 2;
            height = pp.BackBufferHeight / 2;
            renderTarget1 = new RenderTarget2D(GraphicsDevice, width, height, 1, format);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width, height, 1, format);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.ResolveBackBuffer(resolveTarget, 0);

            // Keep only what is brighter than the threshold.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);
            DrawWithEffect(resolveTarget, renderTarget1, width, height, bloomExtractEffect);

            // Blur it across, then down.
            SetBlurEffectParameters(1.0f / width, 0);
            DrawWithEffect(renderTarget1.GetTexture(), renderTarget2, width, height, gaussianBlurEffect);
            SetBlurEffectParameters(0, 1.0f / height);
            DrawWithEffect(renderTarget2.GetTexture(), renderTarget1, width, height, gaussianBlurEffect);

            // Lay the blurred glow (sampler 0) over the scene (sampler 1) on the back buffer.
            EffectParameterCollection parameters = bloomCombineEffect.Parameters;
            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            GraphicsDevice.Textures[1] = resolveTarget;
            Viewport viewport = GraphicsDevice.Viewport;
            DrawWithEffect(renderTarget1.GetTexture(), null, viewport.Width, viewport.Height, bloomCombineEffect);
        }

        /// <summary>
        /// Draws the texture over the whole target (null for the back buffer) through the effect.
        /// </summary>
        void DrawWithEffect(Texture2D texture, RenderTarget2D renderTarget, int w, int h, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(0, renderTarget);

            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(texture, new Rectangle(0, 0, w, h), Color.White);
            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            GraphicsDevice.SetRenderTarget(0, null);
        }

        /// <summary>
        /// Weights and offsets for one blur direction; dx and dy are one texel across or down.
        /// The centre tap comes first, then taps in pairs on either side, farther each time.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            EffectParameter weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            EffectParameter offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            int sampleCount = weightsParameter.Elements.Count;
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            sampleWeights[0] = Gaussian(0);
            sampleOffsets[0] = Vector2.Zero;
            float total = sampleWeights[0];

            for (int j = 1; j <= sampleCount / 2; j++)
            {
                float weight = Gaussian(j);
                Vector2 offset = new Vector2(dx, dy) * (j * 2 - 0.5f);

                sampleWeights[j * 2 - 1] = weight;
                sampleWeights[j * 2] = weight;
                sampleOffsets[j * 2 - 1] = offset;
                sampleOffsets[j * 2] = -offset;
                total += weight * 2;
            }

            // The weights sum to one, so the blur keeps the brightness.
            for (int i = 0; i < sampleCount; i++)
                sampleWeights[i] /= total;

            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// The bell curve at n taps from the centre, its width set by Settings.BlurAmount.
        /// </summary>
        float Gaussian(float n)
        {
            float theta = Settings.BlurAmount;
            return (float)(Math.Exp(-(n * n) / (2 * theta * theta)) / Math.Sqrt(2 * Math.PI * theta));
        }
    }
}
