// Stand-in for XNA 3.1's GamerServicesComponent (Microsoft.Xna.Framework.GamerServices): a plain stand-in; the
// Guide and gamer stand-ins need no pumping, so it does nothing.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
