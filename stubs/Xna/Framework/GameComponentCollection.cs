// Stand-in for XNA 3.1's GameComponentCollection (Microsoft.Xna.Framework): the game's components; one added
// after the game initialised is initialised at once.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        readonly Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (game.IsInitialized)
            {
                item.Initialize();
            }
        }
    }
}
