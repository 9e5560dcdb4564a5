using Microsoft.Xna.Framework;

namespace BRIRIVO
{
    /// <summary>
    /// The share-painted-fish menu. Main uses exactly the members of LiveTank, so it is one.
    /// </summary>
    class LiveFish : LiveTank
    {
        public LiveFish(Game game)
            : base(game)
        {
        }
    }
}
