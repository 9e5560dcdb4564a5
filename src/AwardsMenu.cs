/*
 * Draws an overlay that lists every award in Main.Awards.Awards, and only while isEnabled is set.
 * Each award's icon, name and half-size description go into a grid of three rows per column, and
 * awards that are not unlocked are tinted gray.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    public class AwardsMenu
    {
        Texture2D background;
        private bool _isEnabled;

        public bool isEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public AwardsMenu(Game game)
        {
            background = game.Content.Load<Texture2D>("Menu\\Paint\\alphaBackground");
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font)
        {
            if (isEnabled)
            {
                spriteBatch.Draw(background, new Rectangle(200, 200, 900, 400), Color.White);
                int row = 0;
                int columnX = 230;
                int rowSpacing = 110;

                // Rows step 110 pixels down from y 230, so the first three awards sit at y 230,
                // 340 and 450 in the column at x 230.
                foreach (Award award in Main.Awards.Awards)
                {
                    Color clr = Color.White;
                  
                    if (!award.isUnlocked)
                    {
                        clr = Color.Gray;
                    }
                    // After three rows the layout moves to the column at x 640 and restarts at row
                    // 0. The check runs again for later awards, so a seventh award is also placed
                    // at row 0 of x 640.
                    if (row > 2)
                    {
                        columnX = 640;
                        row = 0;
                    }
                    spriteBatch.Draw(award.Texture, new Rectangle(columnX, 230 + rowSpacing * row, award.Texture.Width, award.Texture.Height), clr);
                    // Name and description sit 130 pixels right of the icon's left edge. The
                    // description is 35 pixels lower and drawn at 0.5 scale.
                    spriteBatch.DrawString(font, award.Name, new Vector2(columnX + 130, 230 + rowSpacing * row), clr);
                    spriteBatch.DrawString(font, award.Description, new Vector2(columnX + 130, 265 + rowSpacing * row), clr, 0f, Vector2.Zero, 0.5f, SpriteEffects.None,1f);
                    row++;
                }
            }
        }
    }
}
