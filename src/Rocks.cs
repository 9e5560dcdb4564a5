/*
 * Holds sixteen rock textures, each with a matching hit-mask texture, and the index of the set in
 * use; the last two stay locked until award 2 is unlocked. The SelectedIndex setter clamps and
 * wraps choices and raises hasChanged for the caller to act on and clear. Draw refreshes the
 * unlocked count from the award and paints the chosen rocks at their natural size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Rocks
    {
        int selectedIndex;
        int unlockedCount = 0;
        Texture2D[] rocksTextures;
        Texture2D[] rocksMaskTextures;
        bool changed;

        public Texture2D[] rocks
        {
            get { return this.rocksTextures; }
            set { this.rocksTextures = value; }
        }
        public Texture2D[] rocksMask
        {
            get { return rocksMaskTextures; }
            set { rocksMaskTextures = value; }
        }
        public bool hasChanged
        {
            get { return changed; }
            set { changed = value; }
        }
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // With 14 unlocked, 14 falls back to 0. Because && binds first, the award is read
                // only at or past the unlocked count.
                if (value < unlockedCount || value < rocks.Length && Main.Awards.Awards[2].isUnlocked)
                    selectedIndex = value;
                else
                    selectedIndex = 0;
                // Negative values wrap to the last unlocked index, so -1 gives 13 while locked.
                if (value < 0)
                    selectedIndex = unlockedCount-1;
                changed = true;
            }
        }
        public Rocks(Game game)
        {
            hasChanged = false;
            rocks = new Texture2D[16];
            rocksMask = new Texture2D[rocks.Length];
            // All 16 count as unlocked until the first Draw, so the random start below is always
            // accepted. hasChanged therefore ends up true once the constructor finishes.
            unlockedCount = rocks.Length;
            for (int i = 0; i < rocks.Length; i++)
            {
                rocks[i] = game.Content.Load<Texture2D>("Tank\\Rocks\\rocks" + i);
                rocksMask[i] = game.Content.Load<Texture2D>("Tank\\Rocks\\rocks" + i + "hit");
            }

            SelectedIndex = GameHelper.Random.Next(rocks.Length);
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (Main.Awards.Awards[2].isUnlocked)
                unlockedCount = rocks.Length;
            else
                unlockedCount = rocks.Length - 2;
            spriteBatch.Draw(rocks[selectedIndex], new Rectangle(0, 0, rocks[SelectedIndex].Width, rocks[SelectedIndex].Height), Color.White);
        }
    }
}
