using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// Soft shafts of light falling from the top of the tank. Each ray sways slowly about its top
    /// and fades in and out, out of step with the others.
    /// </summary>
    class LightRays
    {
        Texture2D ray;
        float timer;
        float[] rayX = { 260, 560, 900, 1120 };

        public LightRays(Game game)
        {
            ray = game.Content.Load<Texture2D>("Effects\\lightray");
        }

        public void Update(GameTime gameTime)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void Draw(Game game, SpriteBatch spriteBatch)
        {
            // The batch is begun and ended by the caller.
            for (int i = 0; i < rayX.Length; i++)
            {
                float sway = 0.08f * (float)Math.Sin(timer * 0.25f + i * 1.7f);
                int alpha = 40 + (int)(30 * Math.Sin(timer * 0.4f + i * 2.3f));
                spriteBatch.Draw(ray, new Vector2(rayX[i], 0), null, new Color(255, 255, 255, alpha),
                    sway, new Vector2(ray.Width / 2, 0), 1, SpriteEffects.None, 0);
            }
        }
    }
}
