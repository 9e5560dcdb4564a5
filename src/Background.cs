/*
 * Holds ten full-screen background textures and the index of the one in use; the last texture
 * stays locked until award 3 is unlocked. The SelectedIndex setter clamps and wraps choices
 * against the unlocked count, and Draw refreshes that count from the award before painting.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Background
    {
        Texture2D[] backgrounds;
        int selectedIndex;
        int unlockedCount = 0;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Since && binds before ||, the award is read only for values at or past
                // unlockedCount; while locked, 9 falls back to 0.
                if (value < unlockedCount || value < backgrounds.Length && Main.Awards.Awards[3].isUnlocked)
                    selectedIndex = value;
                else
                    selectedIndex = 0;
                // Negative values wrap to the last unlocked index, so stepping back from 0 lands
                // on 8 while locked.
                if (value < 0)
                    selectedIndex = unlockedCount - 1;
            }
        }

        public Background(Game game)
        {
            backgrounds = new Texture2D[10];
            unlockedCount = backgrounds.Length - 1;

            for (int i = 1; i < 11; i++)
            {
                backgrounds[i - 1] = game.Content.Load<Texture2D>("Tank\\Backgrounds\\" + i);
            }

            SelectedIndex = GameHelper.Random.Next(backgrounds.Length);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Main.Awards.Awards[3].isUnlocked)
                unlockedCount = backgrounds.Length;
            else
                unlockedCount = backgrounds.Length - 1;
            spriteBatch.Draw(backgrounds[selectedIndex], new Rectangle(0,0,1280,720), Color.White);
        }
    }
}
