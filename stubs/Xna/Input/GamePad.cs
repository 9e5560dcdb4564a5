// Stand-in for XNA 3.1's GamePad, GamePadState, GamePadButtons, GamePadThumbSticks and GamePadTriggers
// (Microsoft.Xna.Framework.Input): pad One is the Controller stand-in, pads Two to Four are not connected.
// While the Guide is visible pad One is neutral.
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
            {
                return new GamePadState();
            }
            if (Guide.IsVisible)
            {
                return new GamePadState(true, 0, Vector2.Zero, Vector2.Zero, 0, 0);
            }
            Vector2 left = Controller.LeftStick;
            Vector2 right = Controller.RightStick;
            Buttons down = Controller.Pressed;
            if (left.Y > 0.5f) down |= Buttons.LeftThumbstickUp;
            if (left.Y < -0.5f) down |= Buttons.LeftThumbstickDown;
            if (left.X < -0.5f) down |= Buttons.LeftThumbstickLeft;
            if (left.X > 0.5f) down |= Buttons.LeftThumbstickRight;
            if (right.X < -0.5f) down |= Buttons.RightThumbstickLeft;
            if (right.X > 0.5f) down |= Buttons.RightThumbstickRight;
            return new GamePadState(true, down, left, right, Controller.LeftTrigger, Controller.RightTrigger);
        }
    }

    /// <summary>
    /// Unlike XNA's GamePadState, this one has no DPad, PacketNumber or IsButtonUp, and no equality
    /// operators.
    /// </summary>
    public struct GamePadState
    {
        readonly Buttons down;
        readonly Vector2 left;
        readonly Vector2 right;
        readonly float leftTrigger;
        readonly float rightTrigger;

        internal GamePadState(bool isConnected, Buttons down, Vector2 left, Vector2 right, float leftTrigger, float rightTrigger)
        {
            IsConnected = isConnected;
            this.down = down;
            this.left = left;
            this.right = right;
            this.leftTrigger = leftTrigger;
            this.rightTrigger = rightTrigger;
        }

        public bool IsConnected { get; private set; }

        public GamePadButtons Buttons
        {
            get { return new GamePadButtons(down); }
        }

        public GamePadThumbSticks ThumbSticks
        {
            get { return new GamePadThumbSticks(left, right); }
        }

        public GamePadTriggers Triggers
        {
            get { return new GamePadTriggers(leftTrigger, rightTrigger); }
        }

        public bool IsButtonDown(Buttons button)
        {
            return (down & button) == button;
        }
    }

    /// <summary>
    /// Only A and Start are exposed; XNA's GamePadButtons also has B, X, Y, Back, BigButton, both
    /// shoulders and both stick buttons.
    /// </summary>
    public struct GamePadButtons
    {
        readonly Buttons down;

        internal GamePadButtons(Buttons down)
        {
            this.down = down;
        }

        public ButtonState A
        {
            get { return Get(Buttons.A); }
        }

        public ButtonState Start
        {
            get { return Get(Buttons.Start); }
        }

        ButtonState Get(Buttons button)
        {
            return (down & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadThumbSticks
    {
        internal GamePadThumbSticks(Vector2 left, Vector2 right)
        {
            Left = left;
            Right = right;
        }

        public Vector2 Left { get; private set; }

        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        internal GamePadTriggers(float left, float right)
        {
            Left = left;
            Right = right;
        }

        public float Left { get; private set; }

        public float Right { get; private set; }
    }
}
