using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BRIRIVO
{
    /// <summary>
    /// An entry of a menu column's drop-down list. It fires OnClick on A, X or Y while it is the
    /// column's selected entry and is enabled.
    /// </summary>
    class DropDownButton
    {
        public delegate void FiredEvent(object sender, Buttons buttons, PlayerIndex playerIndex);
        public FiredEvent OnClick;

        static readonly Buttons[] fireButtons = { Buttons.A, Buttons.X, Buttons.Y };

        bool isselected;
        bool isenabled;
        bool isInUse;
        Vector2 position;
        int buttonid;
        string name;

        public bool isSelected
        {
            get { return isselected; }
            set { isselected = value; }
        }
        public bool isEnabled
        {
            get { return isenabled; }
            set { isenabled = value; }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public DropDownButton(Game game, string filename, int buttonID)
        {
            // The file name keeps the constructor shape of Button; an entry is drawn as text only,
            // the selected one in the selected font.
            this.buttonid = buttonID;
            this.isEnabled = true;
        }

        public void Update(int selectedSubButtonID, InputState inputState, ref float hideButtonsTimer)
        {
            // Disabled entries are still marked selected, so that MenuUpdate can see them and
            // move the selection on.
            this.isSelected = selectedSubButtonID == this.buttonid;
            if (!isSelected || !isEnabled)
            {
                isInUse = false;
                return;
            }

            for (int i = 0; i < 4; i++)
            {
                PlayerIndex playerIndex = (PlayerIndex)i;
                foreach (Buttons button in fireButtons)
                {
                    if (inputState.IsNewButtonPress(button, playerIndex))
                    {
                        OnClick(this, button, playerIndex);
                        isInUse = true;
                    }
                }
            }

            // Once clicked, the entry keeps the menu and the dialog it opened shown until the
            // selection moves away. Set after OnClick, so a handler that zeroes the timer
            // (Plant_AddPlantClick) does not hide its own dialog on the next frame.
            if (isInUse)
                hideButtonsTimer = 5f;
        }

        public void Draw(SpriteBatch spriteBatch, Color color, SpriteFont font)
        {
            // A disabled entry is drawn at half brightness, keeping the menu's fade alpha.
            if (!isEnabled)
                color = new Color(color.R / 2, color.G / 2, color.B / 2, color.A);
            spriteBatch.DrawString(font, Name, new Vector2(position.X + 15, position.Y), color);
        }
    }
}
