// Stand-in for XNA 3.1's VertexDeclaration, VertexElement and VertexPositionColor
// (Microsoft.Xna.Framework.Graphics): types for the (unused) bounding-box renderer; nothing is drawn.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }
    }

    public struct VertexElement
    {
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexElement[] VertexElements = new VertexElement[0];
    }
}
