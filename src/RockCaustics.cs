/*
 * Draws a scrolling caustic light overlay through a custom effect. A gradient texture sits in
 * sampler slot 1 and a caller-supplied texture in slot 2. Update advances a timer, and Draw turns
 * it into scroll offsets and stretches the light texture across a 1280-pixel-wide strip at
 * Position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BRIRIVO
{
    class RockCaustics
    {
        private Texture2D caustics;
        private Texture2D gradient;
        private Effect effect;
        private Vector2 _Position;

        public Vector2 Position
        {
            get { return _Position; }
            set { _Position = value; }
        }


        /// <summary>
        /// Starts at 1.0 and is never reset, so the scroll offsets keep growing.
        /// </summary>
        private float timer = 1.0f;

        public RockCaustics(Game game)
        {
            effect = game.Content.Load<Effect>(@"Effects\Caustics");
            caustics = game.Content.Load<Texture2D>(@"Effects\light");
            gradient = game.Content.Load<Texture2D>(@"Effects\CausticsGradiant");
            // Bound once here, so anything else that rebinds slot 1 replaces the gradient for
            // later draws.
            game.GraphicsDevice.Textures[1] = gradient;
        }

        public void Update(GameTime gameTime)
        {
            // Grows 0.13 per second: after 10 s it goes from 1.0 to 2.3.
            timer += 0.13f * (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void Draw(Game game, SpriteBatch spriteBatch, Texture2D tex)
        {
            game.GraphicsDevice.Textures[2] = tex;
            effect.Parameters["scrollY"].SetValue(-timer); 
            // X scrolls 5.5 times slower than Y and the other way. At timer 2.3 this gives scrollY
            // -2.3 and scrollX about 0.418.
            effect.Parameters["scrollX"].SetValue(timer / 5.5f);
            effect.Begin();
            // With SaveStateMode.None the device state this sets is left in place after End
            // instead of being restored.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            // Only the first pass is run. The effect, batch and pass are opened in that order and
            // closed in reverse.
            EffectPass pass = effect.CurrentTechnique.Passes[0];
            pass.Begin();
            spriteBatch.Draw(caustics,
                             new Rectangle((int)Position.X, (int)Position.Y, 1280, caustics.Height),
                             new Rectangle(0, 0, caustics.Width, caustics.Height),
                             Color.White);
            pass.End();
            spriteBatch.End();
            effect.End();
        }
    }
}
