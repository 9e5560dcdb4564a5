// Stand-in for XNA 3.1's GraphicsDevice, PresentationParameters, Viewport, RenderState and TextureCollection
// (Microsoft.Xna.Framework.Graphics): no window; the device keeps its state, draws sprites into the back
// buffer or the current render target (see Surface), and 3D draws shade nothing.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        readonly Surface backBuffer;

        internal GraphicsDevice(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            Viewport = new Viewport(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            RenderState = new RenderState();
            Textures = new TextureCollection();
            backBuffer = new Surface(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight, 0xFF000000);
            Target = backBuffer;
        }

        // Where sprite batches draw: the back buffer or the render target set last.
        internal Surface Target { get; private set; }

        public PresentationParameters PresentationParameters { get; private set; }

        public Viewport Viewport { get; private set; }

        public RenderState RenderState { get; private set; }

        public TextureCollection Textures { get; private set; }

        public VertexDeclaration VertexDeclaration { get; set; }

        public bool IsDisposed
        {
            get { return false; }
        }

        /// <summary>
        /// renderTargetIndex is ignored, and every index replaces the one sprite target, whereas
        /// XNA binds the target to that slot for multiple render targets.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            Target = renderTarget == null ? backBuffer : renderTarget.Surface;
        }

        public void ResolveBackBuffer(ResolveTexture2D resolveTarget, int backBufferIndex)
        {
            resolveTarget.Surface.Replace(backBuffer.Take());
        }

        public void Clear(Color color)
        {
            Target.Clear(color);
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            // Only the Target flag has an effect, because no depth or stencil buffer is kept, so
            // depth and stencil are ignored.
            if ((options & ClearOptions.Target) != 0)
            {
                Target.Clear(color);
            }
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
        }

        public void Present()
        {
        }
    }

    public class PresentationParameters
    {
        public PresentationParameters()
        {
            BackBufferWidth = 1280;
            BackBufferHeight = 720;
            BackBufferFormat = SurfaceFormat.Color;
            MultiSampleType = MultiSampleType.None;
        }

        public int BackBufferWidth { get; set; }

        public int BackBufferHeight { get; set; }

        public SurfaceFormat BackBufferFormat { get; }

        public MultiSampleType MultiSampleType { get; }

        public int MultiSampleQuality { get; }
    }

    public struct Viewport
    {
        internal Viewport(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        // Screen x, y (pixels) and depth z (0 near, 1 far) back to world space.
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            // The viewport is taken to start at 0,0 with depth 0 to 1, because it has no X, Y,
            // MinDepth or MaxDepth here, which XNA's Unproject would use.
            Matrix inverse = Matrix.Invert(world * view * projection);
            Vector3 clip = new Vector3(source.X / Width * 2 - 1, 1 - source.Y / Height * 2, source.Z);
            Vector4 v = Vector4.Transform(clip, inverse);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }
    }

    public class RenderState
    {
        public bool DepthBufferEnable { get; set; }

        public bool AlphaBlendEnable { get; set; }

        public Blend SourceBlend { get; set; }

        public Blend DestinationBlend { get; set; }

        public bool StencilEnable { get; set; }

        public CompareFunction StencilFunction { get; set; }

        public StencilOperation StencilPass { get; set; }

        public int ReferenceStencil { get; set; }
    }

    public class TextureCollection
    {
        readonly Texture[] textures = new Texture[16];

        public Texture this[int index]
        {
            // The indexer can only be set here, whereas XNA's can also be read. An index outside 0
            // to 15 throws IndexOutOfRangeException.
            set { textures[index] = value; }
        }
    }
}
