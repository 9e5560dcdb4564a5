// Stand-in for XNA 3.1's DrawableGameComponent (Microsoft.Xna.Framework): a component that loads content once
// the device exists and is drawn by Game.Draw.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class DrawableGameComponent : GameComponent, IDrawable
    {
        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public bool Visible { get; set; }

        /// <summary>
        /// Setting DrawOrder raises no DrawOrderChanged event, and Game.Draw here ignores it,
        /// drawing in collection order, whereas XNA sorts drawable components by DrawOrder.
        /// </summary>
        public int DrawOrder { get; set; }

        public override void Initialize()
        {
            IGraphicsDeviceService service = (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));
            if (service.GraphicsDevice != null)
            {
                LoadContent();
            }
            else
            {
                service.DeviceCreated += delegate { LoadContent(); };
            }
        }

        protected virtual void LoadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
