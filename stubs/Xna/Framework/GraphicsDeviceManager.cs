// Stand-in for XNA 3.1's GraphicsDeviceManager (Microsoft.Xna.Framework): the game's IGraphicsDeviceService;
// Game.Start has it make the device (no window) at the preferred size and raise DeviceCreated.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public event EventHandler DeviceCreated;

        public GraphicsDevice GraphicsDevice { get; private set; }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public bool PreferMultiSampling { get; set; }

        public DepthFormat PreferredDepthStencilFormat { get; set; }

        internal void CreateDevice()
        {
            // PreferMultiSampling and PreferredDepthStencilFormat are kept but never passed to the
            // device, whereas XNA's manager applies them when it creates one.
            PresentationParameters pp = new PresentationParameters();
            pp.BackBufferWidth = PreferredBackBufferWidth;
            pp.BackBufferHeight = PreferredBackBufferHeight;
            GraphicsDevice = new GraphicsDevice(pp);
            if (DeviceCreated != null)
            {
                DeviceCreated(this, EventArgs.Empty);
            }
        }
    }
}
