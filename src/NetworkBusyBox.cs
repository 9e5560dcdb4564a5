/*
 * Shows a status panel while an asynchronous operation runs, and raises OperationCompleted once
 * the operation finishes. Update must be called each frame to poll the IAsyncResult. On
 * completion, handlers receive the result and the game, and the stored result is cleared so the
 * event fires only once. Draw only paints the panel and the Status text, which starts as
 * "Initializing..." and can be changed by callers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    /// <summary>
    /// Used to display a busybox on the screen
    /// </summary>
    class NetworkBusyBox
    {
        // data
        private IAsyncResult asyncResult;
        public List<NetworkBusyBox> DialogManager;
        private Texture2D blackBackground;
        private SpriteFont font;
        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        private string _Status;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        private bool _isExiting;
        public bool isExiting
        {
            get { return _isExiting; }
            set { _isExiting = value; }
        }

        // constructor
        public NetworkBusyBox(Game game, IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
            this.blackBackground = game.Content.Load<Texture2D>("Menu\\Paint\\alphaBackground");
            this.font = game.Content.Load<SpriteFont>("Menu\\font");
            this.Status = "Initializing...";
        }

        /// <summary>
        /// Update the busy box
        /// </summary>
        /// <param name="game"></param>
        /// <param name="gameTime"></param>
        public void Update(Game game, GameTime gameTime)
        {
            // The handlers run inside Update, on whatever thread calls it. Once asyncResult is
            // null, later calls do nothing.
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                if (OperationCompleted != null)
                {
                    OperationCompleted(this, new OperationCompletedEventArgs(asyncResult, game));
                }
                asyncResult = null;
            }
        }

        /// <summary>
        /// Draws the busy box to the screen
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Paints an 800 by 500 region of the background texture at (170, 125). The status text
            // sits 30 right and 5 down from that corner.
            spriteBatch.Draw(this.blackBackground, new Vector2(170f, 125f), new Rectangle(0, 0, 800, 500), Color.White);
            spriteBatch.DrawString(this.font, "Status: " + Status, new Vector2(200f, 130f), Color.White);
        }
    }
}
