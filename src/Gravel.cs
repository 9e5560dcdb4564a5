using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// The gravel beds, loaded from "gravel0" to "gravel3". The selected one is drawn along the
    /// bottom of the tank and marks its own pixels in the stencil buffer for the caustics.
    /// </summary>
    class Gravel
    {
        Texture2D[] gravelTextures;
        int selectedIndex;
        GraphicsDevice graphicsDevice;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Wraps like Rocks: past the end goes to 0, negative goes to the last one.
                if (value < gravelTextures.Length)
                    selectedIndex = value;
                else
                    selectedIndex = 0;
                if (value < 0)
                    selectedIndex = gravelTextures.Length - 1;
            }
        }

        public Gravel(Game game)
        {
            graphicsDevice = game.GraphicsDevice;
            gravelTextures = new Texture2D[4];

            for (int i = 0; i < gravelTextures.Length; i++)
            {
                gravelTextures[i] = game.Content.Load<Texture2D>("Tank\\Gravel\\gravel" + i);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Drawn inside the caller's batch. Main has set the stencil test to pass with
            // reference 1; Replace writes that 1 wherever a pixel survives the sprite alpha test,
            // so the caustics drawn next with the Equal test land on the gravel only.
            graphicsDevice.RenderState.StencilPass = StencilOperation.Replace;
            Texture2D gravel = gravelTextures[selectedIndex];
            spriteBatch.Draw(gravel, new Rectangle(0, 720 - gravel.Height, 1280, gravel.Height), Color.White);
        }
    }
}
