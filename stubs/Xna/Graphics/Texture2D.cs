// Stand-in for XNA 3.1's Texture, Texture2D and ResolveTexture2D (Microsoft.Xna.Framework.Graphics): textures
// hold real Color pixels (in a Surface) that GetData and SetData read and write by rectangle.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture
    {
    }

    public class Texture2D : Texture
    {
        internal readonly Surface Surface;

        // A new texture is transparent black; no device is needed.
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(new Surface(width, height, 0))
        {
        }

        internal Texture2D(Surface surface)
        {
            Surface = surface;
        }

        public int Width
        {
            get { return Surface.Width; }
        }

        public int Height
        {
            get { return Surface.Height; }
        }

        // T is Color.
        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Rectangle r = Check(rect);
            uint[] pixels = new uint[r.Width * r.Height];
            Surface.Read(r, pixels);
            Color[] colors = (Color[])(object)data;
            for (int i = 0; i < elementCount; i++)
            {
                colors[startIndex + i].PackedValue = pixels[i];
            }
        }

        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            Rectangle r = Check(rect);
            Color[] colors = (Color[])(object)data;
            uint[] pixels = new uint[r.Width * r.Height];
            for (int i = 0; i < elementCount; i++)
            {
                pixels[i] = colors[startIndex + i].PackedValue;
            }
            Surface.Write(r, pixels);
        }

        Rectangle Check(Rectangle? rect)
        {
            Rectangle r = rect ?? new Rectangle(0, 0, Width, Height);
            if (r.X < 0 || r.Y < 0 || r.Width < 0 || r.Height < 0 || r.X + r.Width > Width || r.Y + r.Height > Height)
            {
                throw new ArgumentException("The rectangle lies outside the texture.");
            }
            return r;
        }
    }

    // Receives a copy of the back buffer from GraphicsDevice.ResolveBackBuffer.
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height)
        {
        }

        public bool IsContentLost
        {
            get { return false; }
        }
    }
}
