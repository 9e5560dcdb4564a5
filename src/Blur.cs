using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    /// <summary>
    /// Blurs the finished frame in two passes, first horizontal and then vertical, when isEnabled
    /// is true. When it is false, Draw does nothing.
    /// </summary>
    public class Blur
    {
        ResolveTexture2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;
        Texture2D screenImage;
	    Effect blurEffect;

        Game game;

        bool enabled;

        public bool isEnabled { get { return enabled; } set { enabled = value; } }

        public Blur(Game game)
        {
            this.game = game;
            blurEffect =  game.Content.Load<Effect>(@"Effects\GaussianBlurSoft");
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The caller must have a sprite batch begun. The blur ends that batch and leaves a new
            // one begun, which the caller must end.
            if (isEnabled)
                PostProcessEffect(spriteBatch);
        }

        // this function will setup the intermediate texture to be blurred after the scene is rendered
		void PostProcessEffect(SpriteBatch spriteBatch) {
			// End the spritebatch drawing from the beginning of the screen call.
			// This will draw the picture to the back buffer
			spriteBatch.End();

			PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
			int width = pp.BackBufferWidth;
			int height = pp.BackBufferHeight;
			SurfaceFormat format = pp.BackBufferFormat;

			// Targets are rebuilt on first use and whenever the device reports their content lost.
			// Otherwise they are reused every frame.
			if(resolveTarget == null || resolveTarget.IsContentLost) {
				resolveTarget = new ResolveTexture2D(
				game.GraphicsDevice, width, height, 1, format);
			}

			if(renderTarget1 == null || renderTarget1.IsContentLost) {
				renderTarget1 = new RenderTarget2D(
				game.GraphicsDevice, width, height, 1,
				SurfaceFormat.Color, game.GraphicsDevice.PresentationParameters.MultiSampleType,
				game.GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.PreserveContents);
			}

			if(renderTarget2 == null || renderTarget2.IsContentLost) {
				renderTarget2 = new RenderTarget2D(
				game.GraphicsDevice, 
                width, height, 1, 
                SurfaceFormat.Color, 
                game.GraphicsDevice.PresentationParameters.MultiSampleType,
                game.GraphicsDevice.PresentationParameters.MultiSampleQuality, 
                RenderTargetUsage.PreserveContents);
			}

			// Resolve the back buffer
			game.GraphicsDevice.ResolveBackBuffer(resolveTarget, 0);
			// Pass 1 samples the resolved copy of the back buffer, not the back buffer itself.
			screenImage = resolveTarget;

			// Pass 1
			game.GraphicsDevice.SetRenderTarget(0, renderTarget1);
			// Horizontal pass: one texel step is 1/1280 ≈ 0.00078 in texture coordinates, with no
			// vertical step.
			SetBlurEffectParameters(1.0f / 1280f, 0);
			// Immediate mode sends the sprite while the effect pass begun below is active.
			// SpriteBlendMode.None overwrites the target instead of blending into it.
			spriteBatch.Begin(SpriteBlendMode.None,
				SpriteSortMode.Immediate,
				SaveStateMode.None);
			// Apply the blur effect
			blurEffect.Begin();
			blurEffect.CurrentTechnique.Passes[0].Begin();
			// Draw the buffer image.
			spriteBatch.Draw(screenImage, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            blurEffect.CurrentTechnique.Passes[0].End();
            blurEffect.End();


			// Pass 2
			game.GraphicsDevice.SetRenderTarget(0, null);
			game.GraphicsDevice.SetRenderTarget(0, renderTarget2);
			// Vertical pass: one texel step is 1/720 ≈ 0.00139, with no horizontal step.
			SetBlurEffectParameters(0, 1.0f / 720f);
			spriteBatch.Begin(SpriteBlendMode.None,
				SpriteSortMode.Immediate,
				SaveStateMode.None);
			// Apply the blur effect
			blurEffect.Begin();
			blurEffect.CurrentTechnique.Passes[0].Begin();
			// Draw the previously blurred.
			spriteBatch.Draw(renderTarget1.GetTexture(),
				new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            blurEffect.CurrentTechnique.Passes[0].End();
            blurEffect.End();

			game.GraphicsDevice.SetRenderTarget(0, null);
			// This batch is left open; the caller ends it and so presents the blurred image.
			spriteBatch.Begin();
            spriteBatch.Draw(renderTarget2.GetTexture(), new Rectangle(0,0,1280,720), Color.White);
        }


        // SetBlurEffectParameters accepts a dx and dy multiplier. These are
        // intended to be used as 1 / width of the rendertarget and 1 / height of the
        // rendertarget respectively. They determine the influence that neighboring pixels
        // have to the final color.
        void SetBlurEffectParameters(float dx, float dy) {
            // Look up the sample weight and offset effect parameters

            EffectParameter weightsParameter, offsetsParameter;

            // These names must match the array parameters declared in the shader.
            weightsParameter = blurEffect.Parameters["SampleWeights"];
            offsetsParameter = blurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur. The shader implementations
            // use a fixed number of samples in the gaussian blur because the weight and
            // offset calls can be calulcated before the sampling takes place. Because this 
            // architecture has sample count explicit we can support 15 or 11 samples using
            // the exact same shader code.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            // Slot 0 is the centre tap. Pair j fills slots 2j+1 and 2j+2. With an odd count every
            // slot is filled; with an even count the last slot keeps zero weight and offset.
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int j = 0; j < sampleCount / 2; j++) {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(j + 1);

                sampleWeights[j * 2 + 1] = weight;
                sampleWeights[j * 2 + 2] = weight;

                totalWeights += weight * 2;

                // Tap distances are 1.5, 3.5, 5.5 … texels, then scaled by dx/dy.
                float sampleOffset = j * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[j * 2 + 1] = delta;
                sampleOffsets[j * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++) {
                // Dividing by the total makes the weights sum to one, so overall brightness is
                // unchanged.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.

            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }


        float ComputeGaussian(float n) { 
        	// theta is the amount of blur that will be applied.
        	// a greater theta means more surrounding pixels will influence the value 
            // of this pixel.

            float theta = 2.0f;

            // With theta 2, n=0 gives 1/sqrt(4π) ≈ 0.282 and n=1 gives about 0.249. The leading
            // constant cancels when the weights are normalised.
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * 
                Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
