/*
 * Loads one reef texture when constructed and draws it untinted at the screen's top-left corner at
 * its own pixel size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Corals
    {
        Texture2D corals;

        public Corals(Game game)
        {
            corals = game.Content.Load<Texture2D>(@"Tank\Corals\reef1");
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(corals, new Rectangle(0,0,corals.Width,corals.Height), Color.White);
        }
    }
}
