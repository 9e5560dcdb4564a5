/*
 * Polls an asynchronous operation without drawing anything and passes its result to
 * OperationCompleted handlers once it finishes. Update must be called repeatedly. After the first
 * completed poll the stored result is cleared, so later calls do nothing and the event fires only
 * once. OperationCompletedEventArgs bundles the finished IAsyncResult with the game for those
 * handlers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    /// <summary>
    /// Class used to help check for network status
    /// during a busy screen
    /// </summary>
    public class ThreadSession
    {
        private IAsyncResult asyncResult;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="asyncResult"></param>
        public ThreadSession(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }

        /// <summary>
        /// Update method - checks the network session status
        /// </summary>
        /// <param name="game"></param>
        public void Update(Game game)
        {
            // A null result means no operation was given or it has already been reported.
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                if (OperationCompleted != null)
                {
                    OperationCompleted(this, new OperationCompletedEventArgs(asyncResult, game));
                }
                asyncResult = null;
            }
        }
    }

    /// <summary>
    /// All handlers of one event share this instance, and both properties are settable, so one
    /// handler can change what later handlers see.
    /// </summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        private IAsyncResult asyncResult;
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        private Game _Game;
        public Game Game
        {
            get { return _Game; }
            set { _Game = value; }
        }

        public OperationCompletedEventArgs(IAsyncResult asyncResult, Game game)
        {
            Game = game;
            this.asyncResult = asyncResult;
        }
    }
}
