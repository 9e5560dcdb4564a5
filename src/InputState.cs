using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BRIRIVO
{
    /// <summary>
    /// The state of the four pads this frame and the last, read once per frame by Update. A new
    /// press is a button down now and up in the last state; the thumbstick directions count as
    /// buttons.
    /// </summary>
    public class InputState
    {
        public GamePadState[] CurrentGamePadStates = new GamePadState[4];
        public GamePadState[] LastGamePadStates = new GamePadState[4];

        public void Update()
        {
            for (int i = 0; i < 4; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// True when the button is newly pressed on any of the four pads.
        /// </summary>
        public bool IsNewButtonPress(Buttons button)
        {
            for (int i = 0; i < 4; i++)
            {
                if (IsNewButtonPress(button, (PlayerIndex)i))
                    return true;
            }
            return false;
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return CurrentGamePadStates[i].IsButtonDown(button) && !LastGamePadStates[i].IsButtonDown(button);
        }
    }
}
