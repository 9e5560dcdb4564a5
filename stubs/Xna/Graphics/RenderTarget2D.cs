// Stand-in for XNA 3.1's RenderTarget and RenderTarget2D (Microsoft.Xna.Framework.Graphics): a surface that
// sprites are drawn into while it is set on the device; GetTexture shows what was drawn into it.
namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class RenderTarget
    {
        internal readonly Surface Surface;

        internal RenderTarget(int width, int height)
        {
            Surface = new Surface(width, height, 0);
        }

        public bool IsContentLost
        {
            get { return false; }
        }

        public int Width
        {
            get { return Surface.Width; }
        }

        public int Height
        {
            get { return Surface.Height; }
        }
    }

    public class RenderTarget2D : RenderTarget
    {
        readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(width, height)
        {
            texture = new Texture2D(Surface);
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
            : this(graphicsDevice, width, height, numberLevels, format)
        {
        }

        // The texture shares the target's surface, so it always shows the latest drawing.
        public Texture2D GetTexture()
        {
            return texture;
        }
    }
}
