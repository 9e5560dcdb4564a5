// Stand-in for XNA 3.1's graphics enumerations (Microsoft.Xna.Framework.Graphics): the values the game uses.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate
    }

    public enum SaveStateMode
    {
        None
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2
    }

    public enum SurfaceFormat
    {
        Color,
        Bgr32
    }

    public enum MultiSampleType
    {
        None
    }

    public enum RenderTargetUsage
    {
        PreserveContents
    }

    public enum DepthFormat
    {
        Depth24Stencil8
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        /// <summary>
        /// Stencil is 2 here, whereas XNA gives 2 to DepthBuffer and 4 to Stencil, so numeric casts
        /// of these flags differ from XNA.
        /// </summary>
        Stencil = 2
    }

    public enum Blend
    {
        SourceAlpha,
        InverseSourceAlpha
    }

    public enum CompareFunction
    {
        Equal,
        GreaterEqual
    }

    public enum StencilOperation
    {
        Keep,
        Replace
    }

    public enum SetDataOptions
    {
        None
    }

    public enum PrimitiveType
    {
        LineList
    }
}
