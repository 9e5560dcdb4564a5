// Stand-in for XNA 3.1's Buttons and ButtonState enums (Microsoft.Xna.Framework.Input).
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// XNA also defines LeftStick, RightStick, BigButton, LeftTrigger, RightTrigger and the right
    /// stick's Up and Down; this stub omits them.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftShoulder = 64,
        RightShoulder = 128,
        A = 256,
        B = 512,
        X = 1024,
        Y = 2048,
        LeftThumbstickUp = 4096,
        LeftThumbstickDown = 8192,
        LeftThumbstickLeft = 16384,
        LeftThumbstickRight = 32768,
        RightThumbstickLeft = 65536,
        RightThumbstickRight = 131072,
    }

    public enum ButtonState
    {
        Released,
        Pressed,
    }
}
