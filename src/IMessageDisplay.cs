/*
 * Declares a component contract that is updated, drawn and shows formatted messages.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace BRIRIVO
{
    interface IMessageDisplay : IUpdateable, IDrawable
    {
        void ShowMessage(string message, params object[] parameters);
    }
}
