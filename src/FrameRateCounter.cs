/*
 * Draws a frames-per-second readout as a game component. Draw counts every frame. Once more than
 * one second of game time has built up, Update copies that count into the shown rate and resets
 * it, so the value lags by up to a second. The text is drawn twice, black one pixel down and right
 * under white, to give a shadow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace BRIRIVO
{
    public class FrameRateCounter : Microsoft.Xna.Framework.DrawableGameComponent
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;
        public FrameRateCounter(Game game)
            : base(game)
        {
            // This private ContentManager has no root directory set, so load paths must start with
            // the Content folder.
            content = new ContentManager(game.Services);
            // A DrawOrder of 100 draws it after components with lower orders, so it appears on
            // top.
            DrawOrder = 100;
        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = content.Load<SpriteFont>("Content\\Menu\\font");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second, rather than zeroing, keeps the leftover time so the
                // one-second windows do not drift.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Counting here, not in Update, measures frames actually drawn.
            frameCounter++;

            string fps = string.Format("fps: {0}", frameRate);

            spriteBatch.Begin();

            spriteBatch.DrawString(spriteFont, fps, new Vector2(43, 33), Color.Black);
            spriteBatch.DrawString(spriteFont, fps, new Vector2(42, 32), Color.White);

            spriteBatch.End();
        }
    }
}
