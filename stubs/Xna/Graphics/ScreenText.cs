// The stand-in's record of the text on screen (no XNA counterpart; there is no window): SpriteBatch.DrawString
// adds each string with its position, Game.Tick ends the frame, and the `screen` command prints LastFrame.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class ScreenText
    {
        static readonly object gate = new object();
        static List<KeyValuePair<Vector2, string>> current = new List<KeyValuePair<Vector2, string>>();
        static List<KeyValuePair<Vector2, string>> last = new List<KeyValuePair<Vector2, string>>();

        public static IList<KeyValuePair<Vector2, string>> LastFrame
        {
            get
            {
                lock (gate)
                {
                    return last.AsReadOnly();
                }
            }
        }

        internal static void Add(string text, Vector2 position)
        {
            lock (gate)
            {
                current.Add(new KeyValuePair<Vector2, string>(position, text));
            }
        }

        internal static void EndFrame()
        {
            lock (gate)
            {
                last = current;
                current = new List<KeyValuePair<Vector2, string>>();
            }
        }

        // One line per string, "X,Y: text", in drawing order.
        public static string Dump()
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<Vector2, string> entry in LastFrame)
            {
                builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0},{1}: {2}", entry.Key.X, entry.Key.Y, entry.Value.Replace('\n', ' ')));
            }
            return builder.ToString();
        }
    }
}
