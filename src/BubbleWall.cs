/*
 * Runs a row of 620 bubble sprites, one for each pixel column from x 340 to 959, and updates and
 * draws them only while isEnabled is set. The constructor gives each bubble a random starting
 * height and a start point on the y 530 line. Each Bubble's own Update handles its motion.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    public class BubbleWall
    {
        Texture2D bubbleTex;
        Bubble[] bubbles;
        Vector2 Position;

        bool isenabled;
        bool ismusicwall;

        public bool isEnabled
        {
            get { return isenabled; }
            set { isenabled = value; }
        }

        public bool isMusicWall
        {
            get { return ismusicwall; }
            set { ismusicwall = value; }
        }

        public BubbleWall(Game game)
        {
            bubbleTex = game.Content.Load<Texture2D>("Effects\\bubble");
            bubbles = new Bubble[620];
            Position = new Vector2(340, 530);
            for (int i = 0; i < bubbles.Length; i++)
            {
                bubbles[i] = new Bubble();
                bubbles[i].Colour = Color.White;
                // Random.Next(530) gives 0 to 529, so the bubbles begin scattered up the screen
                // rather than all sitting on the bottom line.
                bubbles[i].Position = new Vector2(Position.X + i, GameHelper.Random.Next(530));
                bubbles[i].StartPosition = new Vector2(Position.X + i, Position.Y);
                bubbles[i].Velocity = new Vector2(0, 0);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (isEnabled)
            {
                for (int i = 0; i < bubbles.Length; i++)
                {
                    bubbles[i].Update(gameTime);
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isEnabled)
            {
                for (int i = 0; i < bubbles.Length; i++)
                {
                    // Positions are cut to whole pixels, and the sprite is rotated by 1 radian,
                    // scaled to 0.7 and drawn at layer depth 1.
                    spriteBatch.Draw(bubbleTex, new Vector2((int)bubbles[i].Position.X, (int)bubbles[i].Position.Y), new Rectangle(0, 0, bubbleTex.Width, bubbleTex.Height), bubbles[i].Colour, 1f, new Vector2(0, 0), 0.7f, SpriteEffects.None, 1);
                }
            }
        }
    }
}
