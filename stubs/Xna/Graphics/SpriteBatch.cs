// Stand-in for XNA 3.1's SpriteBatch (Microsoft.Xna.Framework.Graphics): Begin/End pairing as in XNA; sprites
// reach the current target's pixels at End (or at once when Immediate); strings go to ScreenText. A custom
// effect begun around the batch changes nothing: sprites are drawn plain.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch
    {
        readonly GraphicsDevice device;
        readonly List<Sprite> sprites = new List<Sprite>();
        bool begun;
        bool immediate;
        bool blend;

        /// <summary>
        /// A null device is not rejected here, whereas XNA's constructor throws
        /// ArgumentNullException; the first sprite drawn at End then fails instead.
        /// </summary>
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun)
            {
                throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            }
            begun = true;
            blend = blendMode == SpriteBlendMode.AlphaBlend;
            immediate = sortMode == SpriteSortMode.Immediate;
        }

        public void End()
        {
            if (!begun)
            {
                throw new InvalidOperationException("Begin must be called before End.");
            }
            begun = false;
            try
            {
                foreach (Sprite sprite in sprites)
                {
                    device.Target.Draw(sprite);
                }
            }
            finally
            {
                sprites.Clear();
            }
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, destinationRectangle, sourceRectangle, color, 0, Vector2.Zero, SpriteEffects.None, 0);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            Add(new Sprite(texture, source, destinationRectangle.X, destinationRectangle.Y, color, rotation, origin,
                (float)destinationRectangle.Width / source.Width, (float)destinationRectangle.Height / source.Height, effects, blend));
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Draw(texture, position, null, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, position, sourceRectangle, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Add(new Sprite(texture, sourceRectangle, position.X, position.Y, color, rotation, origin, scale, scale, effects, blend));
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            CheckBegun();
            // Text drawn fully transparent is not on the screen.
            if (color.A > 0)
            {
                ScreenText.Add(text, position);
            }
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            // Rotation, origin, scale, effects and layer depth are dropped, so only the text, its
            // position and whether it is visible reach ScreenText.
            DrawString(spriteFont, text, position, color);
        }

        void Add(Sprite sprite)
        {
            CheckBegun();
            if (immediate)
            {
                device.Target.Draw(sprite);
            }
            else
            {
                sprites.Add(sprite);
            }
        }

        void CheckBegun()
        {
            if (!begun)
            {
                throw new InvalidOperationException("Begin must be called before Draw.");
            }
        }
    }
}
