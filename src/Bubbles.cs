/*
 * Runs a pool of 50 bubbles and a looping bubble sound for one emitter that can sit on the left,
 * on the right, or be handed off to a BubbleWall. Each frame Update reads BubbleType, positions
 * the emitter and pans the sound to match, then moves every bubble's respawn point and steps it.
 * Draw renders the pool only while this emitter is enabled. Initialize must run before the first
 * Update, because Update reads sfxInstance without a null check.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BRIRIVO
{
    public class Bubbles
    {
        /// <summary>
        /// None = 0, Left = 1, Right = 2, Wall = 3; LiveTank sends these numbers as ints.
        /// </summary>
        public enum bubbleType
        {
            None,
            Left,
            Right,
            Wall,
        }

        private Bubble[] bubbles;
        private Texture2D bubble;

        private SoundEffect sfxBubbles;
        private SoundEffectInstance sfxInstance;

        /// <summary>
        /// Recomputed at the start of every Update and read by Draw.
        /// </summary>
        private bool isEnabled = false;

        private bool _isBubbleSoundEnabled;

        public bool isBubbleSoundEnabled
        {
            get { return _isBubbleSoundEnabled; }
            set { _isBubbleSoundEnabled = value; }
        }

        private bubbleType _BubbleType;

        public bubbleType BubbleType
        {
            get { return _BubbleType; }
            set { _BubbleType = value; }
        }

        private Vector2 _Position;

        public Vector2 Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        public Bubbles(Game game)
        {
            BubbleType = bubbleType.Left;
            bubble = game.Content.Load<Texture2D>(@"Effects\bubble");
            bubbles = new Bubble[50];

            sfxBubbles = game.Content.Load<SoundEffect>(@"Sounds\bubbles2");
            // The emitter's default spot at the bottom left.
            Position = new Vector2(100, 530);

            // Initialize a bunch of bubbles for use when they kick off.
            for (int i = 0; i < bubbles.Length; i++)
            {
                bubbles[i] = new Bubble();
                bubbles[i].Colour = Color.White;
                // Bubbles are spread one pixel apart in X. Each gets a random starting height in 0
                // to 529, so the column looks already full instead of all bubbles rising together
                // from the bottom.
                bubbles[i].Position = new Vector2(Position.X  + i, GameHelper.Random.Next(530));
                bubbles[i].StartPosition = new Vector2(Position.X + i, Position.Y);
                bubbles[i].Velocity = new Vector2(0, 0);
                bubbles[i].isEnabled = true;
            }

            isEnabled = true;
            isBubbleSoundEnabled = true;
        }

        public void Initialize()
        {
            // Looping bubbling sound effect.
            if (sfxInstance == null) sfxInstance = sfxBubbles.Play(0.35f, 0.0f, 0.0f, true);
        }

        public void Update(GameTime gameTime, BubbleWall wall)
        {
            // Both flags are cleared first, so only the case chosen below turns either of them
            // back on this frame.
            wall.isEnabled = false;
            isEnabled = false;
            switch (BubbleType)
            {
                case bubbleType.None:
                    // Stops the loop only if it is playing; no bubbles or wall are shown.
                    if (sfxInstance.State == SoundState.Playing) sfxInstance.Stop();
                    isEnabled = false;
                    wall.isEnabled = false;
                    wall.isMusicWall = false;
                    break;

                case bubbleType.Left:
                    // Pan follows the side every frame, also while the loop is already playing.
                    sfxInstance.Pan = -1.0f;
                    if (sfxInstance.State == SoundState.Stopped && isBubbleSoundEnabled)
                    {
                        sfxInstance.Play();
                    }
                    isEnabled = true;
                    // Moving the emitter changes only where bubbles respawn. Bubbles already in
                    // flight finish their rise from the old side.
                    Position = new Vector2(100, 530);
                    break;

                case bubbleType.Right:
                    sfxInstance.Pan = 1.0f;
                    if (sfxInstance.State == SoundState.Stopped && isBubbleSoundEnabled)
                    {
                        sfxInstance.Play();
                    }
                    isEnabled = true;
                    Position = new Vector2(1000, 530);
                    break;
                // The wall draws the bubbles in this mode, so this emitter stays disabled and only
                // the centred sound is kept.
                case bubbleType.Wall:
                    sfxInstance.Pan = 0.0f;
                    if (sfxInstance.State == SoundState.Stopped && isBubbleSoundEnabled)
                    {
                        sfxInstance.Play();
                    }
                    wall.isEnabled = true;
                    wall.isMusicWall = false;
                    break;
 
            }

            // Applies the sound toggle after the switch. Turning the sound off stops the loop at
            // once, and turning it back on restarts it on the next frame unless the type is None.
            if (isBubbleSoundEnabled)
            {
                if (sfxInstance.State == SoundState.Stopped)
                {
                    if (BubbleType != bubbleType.None) sfxInstance.Play();
                }
            }
            else
            {
                sfxInstance.Stop();
            }

            if (isEnabled)
            {
                for (int i = 0; i < bubbles.Length; i++)
                {
                    // Respawn points are refreshed every frame so that they follow a change of
                    // side.
                    bubbles[i].StartPosition = new Vector2(Position.X + i, Position.Y);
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
                    // Positions are cut to whole pixels. The sprite is drawn at 0.7 scale, rotated
                    // by 1.0 radian about its top-left corner, at layer depth 1.
                    spriteBatch.Draw(bubble, new Vector2((int)bubbles[i].Position.X, (int)bubbles[i].Position.Y), new Rectangle(0, 0, bubble.Width, bubble.Height), bubbles[i].Colour, 1.0f, new Vector2(0, 0), 0.7f, SpriteEffects.None, 1);
                }
            }
        }
    }
}
