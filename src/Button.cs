/*
 * Implements one menu entry that highlights when the menu's selected ID equals its own ButtonID.
 * While highlighted, it calls OnClick when any of the four controllers newly presses A. It owns a
 * list of drop-down sub-buttons, which get SubButtonIndex and the caller's hide timer on every
 * update but are drawn only beneath a highlighted button. Update should run before Draw in each
 * frame so that isSelected is current when drawing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    class Button
    {
        public delegate void FiredEvent(object sender, Buttons buttons, PlayerIndex playerIndex);
        public FiredEvent OnClick;

        Texture2D button;
        Texture2D selectedButton;
        public List<DropDownButton> ButtonList;
        bool isselected;
        Vector2 position;
        int buttonid;
        int subButtonIndex;
        string name;

        int dropDownWidth;
        int dropDownHeight;
        int width;
        int height;

        public bool isSelected
        {
            get { return isselected; }
            set { isselected = value; }
        }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public int ButtonID
        {
            get { return buttonid; }
            set { buttonid = value; }
        }
        public int SubButtonIndex
        {
            get { return subButtonIndex; }
            set { subButtonIndex = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public int DropDownWidth
        {
            get { return dropDownWidth; }
            set { dropDownWidth = value; }
        }
        public int DropDownHeight
        {
            get { return dropDownHeight; }
            set { dropDownHeight = value; }
        }
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        public Button(Game game, string filename, int buttonID)
        {
            this.ButtonID = buttonID;

            this.selectedButton = game.Content.Load<Texture2D>("Menu\\Buttons\\s" + filename);
            this.ButtonList = new List<DropDownButton>();
            // Starts at -1 and is handed to every drop-down on each update until the caller
            // assigns another index.
            this.SubButtonIndex = -1;

            this.Height = 38;
        }
        public void Update(int selectedButtonID, InputState inputState, ref float hideButtonsTimer)
        {
            // Selection is worked out again every frame, so the highlight goes away as soon as the
            // menu moves to another ID.
            this.isSelected = false;

            if (!isSelected && selectedButtonID == this.ButtonID)
            {
                this.isSelected = true;

                for (int i = 0; i < 4; i++)
                {
                    PlayerIndex playerIndex = (PlayerIndex)i;

                    // Each controller is polled on its own, so two players pressing A in the same
                    // frame raise OnClick twice. OnClick must be assigned before a highlighted
                    // button sees a press.
                    if (inputState.IsNewButtonPress(Buttons.A, playerIndex))
                        OnClick(this, Buttons.A, playerIndex);
                }
            }
            foreach (DropDownButton b in this.ButtonList)
            {
                // The timer is passed by reference, so a drop-down can change the caller's value
                // directly.
                b.Update(this.SubButtonIndex, inputState, ref hideButtonsTimer);
            }
        }
        public void Draw(SpriteBatch spriteBatch, Color color, SpriteFont font, SpriteFont selectedFont)
        {
            if (this.isSelected)
            {
                // The highlight is drawn 4 px right of and 3 px above Position and is sized by
                // Width and Height. Height starts at 38, and Width is 0 until the caller sets it.
                spriteBatch.Draw(selectedButton, new Rectangle((int)Position.X + 4, (int)Position.Y - 3, this.Width, this.Height), color);

                foreach (DropDownButton b in this.ButtonList)
                {
                    if (b.isSelected)
                        b.Draw(spriteBatch, color, selectedFont);
                    else
                        b.Draw(spriteBatch, color, font);
                }
            }
            // The label is drawn after the highlight, 15 px right of Position, whether or not the
            // button is selected.
            spriteBatch.DrawString(font, Name, new Vector2(position.X + 15, position.Y), color);
        }
    }
}
