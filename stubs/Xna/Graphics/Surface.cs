// The stand-in renderer's pixel store (internal; XNA keeps pixels on the GPU). A Surface (texture, render target
// or back buffer) holds a Picture: a fill colour or an earlier Picture, plus the sprite draws made since. Pixels
// are computed only when read, so a frame costs little. A Picture that a draw or a resolve refers to is frozen:
// later draws go on a new Picture laid over it. Pixels are 0xAARRGGBB (Color.PackedValue).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    internal sealed class Surface
    {
        internal readonly int Width;
        internal readonly int Height;
        Picture current;

        internal Surface(int width, int height, uint fill)
        {
            Width = width;
            Height = height;
            current = new Picture(width, height, fill, null);
        }

        // The picture as it is now; later draws leave it unchanged.
        internal Picture Take()
        {
            lock (this)
            {
                current.Frozen = true;
                return current;
            }
        }

        internal void Replace(Picture picture)
        {
            lock (this)
            {
                current = picture;
            }
        }

        internal void Clear(Color color)
        {
            Replace(new Picture(Width, Height, color.PackedValue, null));
        }

        internal void Draw(Sprite sprite)
        {
            if (sprite.Empty)
            {
                return;
            }
            sprite.Source = sprite.Texture.Surface.Take();
            lock (this)
            {
                // A sprite hiding the whole surface starts a new picture, so old draws are dropped.
                if (sprite.Covers(Width, Height))
                {
                    current = new Picture(Width, Height, 0, null);
                    current.Opaque = sprite.Opaque;
                }
                else if (current.Frozen)
                {
                    current = new Picture(Width, Height, 0, current);
                }
                current.Add(sprite);
            }
        }

        internal void Read(Rectangle rect, uint[] result)
        {
            Picture picture;
            lock (this)
            {
                picture = current;
            }
            picture.Read(rect.X, rect.Y, rect.Width, rect.Height, result);
        }

        internal void Write(Rectangle rect, uint[] data)
        {
            lock (this)
            {
                if (current.Frozen)
                {
                    current = new Picture(Width, Height, 0, current);
                }
                current.Write(rect, data);
            }
        }
    }

    internal sealed class Picture
    {
        internal readonly int Width;
        internal readonly int Height;
        internal bool Frozen;
        // True only if every pixel is known to have alpha 255.
        internal bool Opaque;
        readonly uint fill;
        Picture under;
        uint[] pixels;
        readonly List<Sprite> draws = new List<Sprite>();
        int pending;

        internal Picture(int width, int height, uint fill, Picture under)
        {
            Width = width;
            Height = height;
            this.fill = fill;
            this.under = under;
            Opaque = under != null ? under.Opaque : fill >> 24 == 255;
            pending = under != null ? under.pending : 0;
        }

        internal void Add(Sprite sprite)
        {
            lock (this)
            {
                draws.Add(sprite);
                Opaque &= sprite.Blend || sprite.Opaque;
                // Bounds the memory of a surface that is never cleared.
                if (++pending > 4096)
                {
                    Render();
                }
            }
        }

        uint[] Render()
        {
            lock (this)
            {
                if (pixels == null || draws.Count > 0)
                {
                    uint[] p = pixels;
                    if (p == null)
                    {
                        p = under != null ? (uint[])under.Render().Clone() : new uint[Width * Height];
                        if (under == null)
                        {
                            Array.Fill(p, fill);
                        }
                    }
                    foreach (Sprite sprite in draws)
                    {
                        sprite.Apply(p, 0, 0, Width, Height);
                    }
                    pixels = p;
                    under = null;
                    draws.Clear();
                    pending = 0;
                }
                return pixels;
            }
        }

        internal uint[] Pixels
        {
            get { return Render(); }
        }

        internal void Read(int x, int y, int width, int height, uint[] result)
        {
            lock (this)
            {
                if (pixels == null && width * height < Width * Height)
                {
                    // A part only (e.g. one pixel of a mask): computed without keeping it.
                    if (under != null)
                    {
                        under.Read(x, y, width, height, result);
                    }
                    else
                    {
                        Array.Fill(result, fill);
                    }
                    foreach (Sprite sprite in draws)
                    {
                        sprite.Apply(result, x, y, width, height);
                    }
                    return;
                }
                uint[] p = Render();
                for (int row = 0; row < height; row++)
                {
                    Array.Copy(p, x + (y + row) * Width, result, row * width, width);
                }
            }
        }

        internal void Write(Rectangle rect, uint[] data)
        {
            lock (this)
            {
                uint[] p = Render();
                for (int row = 0; row < rect.Height; row++)
                {
                    Array.Copy(data, row * rect.Width, p, rect.X + (rect.Y + row) * Width, rect.Width);
                }
                Opaque &= Array.TrueForAll(data, c => c >> 24 == 255);
            }
        }
    }

    // One sprite: a source rectangle of a texture placed by position, origin, scale, rotation and flips,
    // tinted, then alpha-blended (or copied, for SpriteBlendMode.None) with nearest-neighbour sampling.
    internal sealed class Sprite
    {
        internal readonly Texture2D Texture;
        internal Picture Source;
        internal readonly bool Blend;
        readonly Rectangle source;
        readonly uint tint;
        readonly float x, y, originX, originY, scaleX, scaleY, cos, sin;
        readonly SpriteEffects effects;
        readonly float left, top, right, bottom;

        internal Sprite(Texture2D texture, Rectangle? sourceRectangle, float x, float y, Color color, float rotation, Vector2 origin, float scaleX, float scaleY, SpriteEffects effects, bool blend)
        {
            Texture = texture;
            source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            tint = color.PackedValue;
            this.x = x;
            this.y = y;
            originX = origin.X;
            originY = origin.Y;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.effects = effects;
            Blend = blend;
            cos = (float)Math.Cos(rotation);
            sin = (float)Math.Sin(rotation);
            left = top = float.MaxValue;
            right = bottom = float.MinValue;
            for (int corner = 0; corner < 4; corner++)
            {
                float px = ((corner & 1) * source.Width - originX) * scaleX;
                float py = ((corner >> 1) * source.Height - originY) * scaleY;
                float wx = x + px * cos - py * sin;
                float wy = y + px * sin + py * cos;
                left = Math.Min(left, wx);
                right = Math.Max(right, wx);
                top = Math.Min(top, wy);
                bottom = Math.Max(bottom, wy);
            }
        }

        internal bool Empty
        {
            get { return source.Width <= 0 || source.Height <= 0 || scaleX == 0 || scaleY == 0; }
        }

        internal bool Opaque
        {
            get { return Source.Opaque && tint >> 24 == 255; }
        }

        internal bool Covers(int width, int height)
        {
            return sin == 0 && left <= 0 && top <= 0 && right >= width && bottom >= height && (!Blend || Opaque);
        }

        // Draws into dst, which holds the target's pixels inside (rx, ry, rw, rh).
        internal void Apply(uint[] dst, int rx, int ry, int rw, int rh)
        {
            uint[] texels = Source.Pixels;
            int x0 = (int)Math.Max(rx, Math.Floor(left)), x1 = (int)Math.Min(rx + rw, Math.Ceiling(right));
            int y0 = (int)Math.Max(ry, Math.Floor(top)), y1 = (int)Math.Min(ry + rh, Math.Ceiling(bottom));
            for (int py = y0; py < y1; py++)
            {
                for (int px = x0; px < x1; px++)
                {
                    float dx = px + 0.5f - x, dy = py + 0.5f - y;
                    float lx = (dx * cos + dy * sin) / scaleX + originX;
                    float ly = (dy * cos - dx * sin) / scaleY + originY;
                    if (!(lx >= 0 && ly >= 0 && lx < source.Width && ly < source.Height))
                    {
                        continue;
                    }
                    int ix = (effects & SpriteEffects.FlipHorizontally) != 0 ? source.Width - 1 - (int)lx : (int)lx;
                    int iy = (effects & SpriteEffects.FlipVertically) != 0 ? source.Height - 1 - (int)ly : (int)ly;
                    int u = Math.Clamp(source.X + ix, 0, Source.Width - 1), v = Math.Clamp(source.Y + iy, 0, Source.Height - 1);
                    uint c = Multiply(texels[u + v * Source.Width], tint);
                    int i = px - rx + (py - ry) * rw;
                    dst[i] = Blend ? Over(c, dst[i]) : c;
                }
            }
        }

        static uint Multiply(uint c, uint t)
        {
            if (t == 0xFFFFFFFF)
            {
                return c;
            }
            uint result = 0;
            for (int shift = 0; shift < 32; shift += 8)
            {
                result |= ((c >> shift & 255) * (t >> shift & 255) + 127) / 255 << shift;
            }
            return result;
        }

        static uint Over(uint s, uint d)
        {
            uint a = s >> 24;
            if (a == 255 || a == 0)
            {
                return a == 255 ? s : d;
            }
            uint result = a + ((d >> 24) * (255 - a) + 127) / 255 << 24;
            for (int shift = 0; shift < 24; shift += 8)
            {
                result |= ((s >> shift & 255) * a + (d >> shift & 255) * (255 - a) + 127) / 255 << shift;
            }
            return result;
        }
    }
}
