// Stand-in for XNA 3.1's SpriteFont (Microsoft.Xna.Framework.Graphics): no glyphs; fixed metrics, each
// character half as wide as a line is high.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        const int Size = 24;

        internal SpriteFont()
        {
        }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            }
            return new Vector2(longest * Size / 2f, lines.Length * Size);
        }
    }
}
