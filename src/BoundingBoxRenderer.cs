/*
 * Draws an axis-aligned box as a wireframe of twelve colored lines. The effect and vertex
 * declaration are built on the first call and reused on every later call, and so is one shared
 * vertex array that each call overwrites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    public static class BoundingBoxRenderer
    {
        static BasicEffect effect;
        static VertexDeclaration vertDecl;
        static VertexPositionColor[] verts = new VertexPositionColor[8];
        /// <summary>
        /// Twelve vertex pairs, one per edge. The first row closes the loop of corners 0-3, the
        /// second joins each of those corners to the one four places on, and the third closes the
        /// loop of corners 4-7.
        /// </summary>
        static int[] indices = new int[]{
            0,1, 1,2, 2,3, 3,0,
            0,4, 1,5, 2,6, 3,7,
            4,5, 5,6, 6,7, 7,4,
        };

        public static void Render(BoundingBox box, GraphicsDevice graphicsDevice,
                                  Matrix view, Matrix projection, Color color)
        {
            if (effect == null)
            {
                effect = new BasicEffect(graphicsDevice, null);
                effect.VertexColorEnabled = true;
                effect.LightingEnabled = false;
                vertDecl = new VertexDeclaration(graphicsDevice, VertexPositionColor.VertexElements);
            }

            Vector3[] corners = box.GetCorners();

            for (int i = 0; i < verts.Length; i++)
            {
                verts[i].Position = corners[i];
                verts[i].Color = color;
            }

            graphicsDevice.VertexDeclaration = vertDecl;

            effect.View = view;
            effect.Projection = projection;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // The index count of 24, halved, gives 12 line primitives, one per edge.
                graphicsDevice.DrawUserIndexedPrimitives(
                        PrimitiveType.LineList, verts, 0, verts.Length, indices, 0, indices.Length / 2
                );
                pass.End();
            }
            effect.End();
        }
    }
}
