// Stand-in for XNA 3.1's IGraphicsDeviceService (Microsoft.Xna.Framework.Graphics): how components and the
// ContentManager find the device.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }

        event EventHandler DeviceCreated;
    }
}
