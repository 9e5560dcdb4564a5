/*
 * Draws a caustic light texture across a strip 1280 pixels wide at Position, with the Scroll
 * effect moving the pattern slowly. Update advances the scroll timer that Draw passes to the
 * shader. Draw opens and closes its own effect and sprite batch.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Caustics
    {
        Texture2D[] caustics;
        float speed;
        float iAniFrame = 0;
        float timer = 1;
        Effect effect;

        Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Caustics(Game game)
        {
            caustics = new Texture2D[1];
            effect = game.Content.Load<Effect>("Effects\\Scroll");
            caustics[0] = game.Content.Load<Texture2D>("Effects\\light");
        }

        public void Update(GameTime gameTime)
        {
            // With one texture the frame counter passes 1 after about 1/15 s and resets to 0, so
            // (int)iAniFrame stays at 0.
            speed = 15* (float)gameTime.ElapsedGameTime.TotalSeconds;
            iAniFrame += speed;
            if (iAniFrame >= caustics.Count())
                iAniFrame = 0;

            // The timer starts at 1 and gains 0.1 per second, so it reaches 2 after 10 seconds.
            timer += 0.1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void Draw(Game game, SpriteBatch spriteBatch)
        {
            // At a timer of 2, scrollY is -2 and scrollX is about 0.36, so the pattern drifts 5.5
            // times faster vertically than horizontally.
            effect.Parameters["scrollY"].SetValue(-timer);
            effect.Parameters["scrollX"].SetValue(timer / 5.5f);
            effect.Begin();
            // Draw begins its own batch, so the caller must already have ended any batch on this
            // SpriteBatch, because Begin throws otherwise.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            EffectPass pass = effect.CurrentTechnique.Passes[0];
            pass.Begin();
            spriteBatch.Draw(
                caustics[0],
                new Rectangle((int)Position.X, (int)Position.Y, 1280, caustics[(int)iAniFrame].Height),
                new Rectangle(0, 0, caustics[0].Width, caustics[0].Height),
                Color.White);
            pass.End();
            spriteBatch.End();
            effect.End();
        }
    }
}
