// Stand-in for XNA 3.1's GameComponent (Microsoft.Xna.Framework): a part of the game updated by Game.Update.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
            Enabled = true;
        }

        public Game Game { get; private set; }

        public bool Enabled { get; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Game.Components.Remove(this);
        }
    }
}
