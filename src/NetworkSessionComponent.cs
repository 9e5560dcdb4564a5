using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    /// <summary>
    /// Keeps the network session that LIVE created or joined, until LeaveSession. LIVE updates,
    /// replaces and disposes its sessions itself, so this component never touches the session
    /// before it is left, and it does not register the session as a service (LIVE does).
    /// </summary>
    class NetworkSessionComponent : GameComponent
    {
        private NetworkSession networkSession;

        /// <summary>
        /// The dialog list is not used: LIVE.Setup is never called, so it is always null.
        /// </summary>
        private NetworkSessionComponent(Game game, NetworkSession networkSession)
            : base(game)
        {
            this.networkSession = networkSession;
        }

        /// <summary>
        /// Creates the component for this session and adds it to the game
        /// </summary>
        public static void Create(Game game, NetworkSession networkSession, List<NetworkBusyBox> dialogManager)
        {
            game.Components.Add(new NetworkSessionComponent(game, networkSession));
        }

        /// <summary>
        /// Leaves the session kept by the component and removes the component
        /// </summary>
        public static void LeaveSession(Game game, PlayerIndex playerIndex)
        {
            NetworkSessionComponent component = game.Components.OfType<NetworkSessionComponent>().FirstOrDefault();

            if (component != null)
            {
                component.networkSession.Dispose();
                game.Components.Remove(component);
            }
        }
    }
}
