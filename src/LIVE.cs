/*
 * Runs a LIVE session through which one player sends a tank layout or a painted fish to another,
 * and records the gamertags of players who join. Hosting starts from StartSessionToSendTank or
 * StartSessionToSendFish, or once a signed-in gamer's tag equals HostGamerTag. Create, find and
 * join calls are wrapped in ThreadSession objects, which Update polls each frame; their completion
 * handlers store the session in networkSession. Update then pumps the session and hands every
 * packet to ReadIncomingPackets, which switches on a leading Int32 code: the host answers an
 * accepted invite with a tank or a fish, the receiver stores it, asks the player to load it,
 * acknowledges it and closes its session, and the sender grants awards on that acknowledgment.
 * Tags received as playerTag are kept in a Gamers list serialized to gamers.xml in the
 * "myFishTank" storage container, which is loaded when a storage device is selected.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Serialization;

namespace BRIRIVO
{
    /// <summary>
    /// Holds at most one session at a time in networkSession, and the boolean properties below
    /// record which share is under way. Initialize must run before the first Update because Update
    /// reads Threads, and Setup should be called before a session completes so that a real dialog
    /// list is forwarded.
    /// </summary>
    class LIVE : Microsoft.Xna.Framework.DrawableGameComponent
    {
        #region data
        /// <summary>
        /// These values are sent as Int32 codes on the wire; the playerTag code is written as the
        /// literal 0. Reordering or inserting members breaks the protocol with peers.
        /// </summary>
        public enum NetworkState : int
        {
            /// <summary>
            /// Value 0 on the wire. It is followed by a gamertag string, which the receiver records
            /// with AddAsPurchase.
            /// </summary>
            playerTag ,
            /// <summary>
            /// No case in ReadIncomingPackets handles this code, so for such a packet only its
            /// leading Int32 is read.
            /// </summary>
            version,
            /// <summary>
            /// Followed by one string, which is copied into Result.
            /// </summary>
            message,
            /// <summary>
            /// Followed by an Int32 byte count and then that many bytes of painted-fish data.
            /// </summary>
            sendFish,
            sendTank,
            /// <summary>
            /// Has no payload. The host answers it with sendTank, sendFish or both, according to
            /// the sender's GamerDetails flags.
            /// </summary>
            acceptedInvite,
            /// <summary>
            /// Receipt acknowledgments have no payload. receivedTank adds progress on two awards,
            /// and receivedFish unlocks one.
            /// </summary>
            receivedTank,
            receivedFish
        }

        /// <summary>
        /// Update sets this once, the first time a signed-in gamer's tag equals HostGamerTag. That
        /// stops a new session creation from being queued on every frame. Nothing in this class
        /// clears it again.
        /// </summary>
        public bool hasStartedSession
        {
            get { return myHasStartedSession; }
            set { myHasStartedSession = value; }
        }
        private bool myHasStartedSession = false;


        public bool hasJoinedSession
        {
            get { return myHasJoinedSession; }
            set { myHasJoinedSession = value; }
        }
        private bool myHasJoinedSession = false;

        /// <summary>
        /// Set by StartSessionToSendTank and cleared by LeaveSession, KillSession, AcceptInvite,
        /// failed creates and joins, and a completed receive.
        /// </summary>
        public bool isHostingTankShare
        {
            get { return myIsHostingTankShare; }
            set { myIsHostingTankShare = value; }
        }
        private bool myIsHostingTankShare = false;

        public bool isHostingFishShare
        {
            get { return myIsHostingFishShare; }
            set { myIsHostingFishShare = value; }
        }
        private bool myIsHostingFishShare = false;

        /// <summary>
        /// True from the start of a share until creation fails or a received tank or fish closes
        /// the session.
        /// </summary>
        public bool isStartingShare
        {
            get { return myisStartingShare; }
            set { myisStartingShare = value; }
        }
        private bool myisStartingShare = false;

        /// <summary>
        /// Set on the receiving side once a fish has been acknowledged. This is separate from
        /// GameHelper.hasReceivedFish, which holds the player's answer to the load prompt.
        /// </summary>
        public bool hasReceivedFish
        {
            get { return myisReceivedFish; }
            set { myisReceivedFish = value; }
        }
        private bool myisReceivedFish = false;

        /// <summary>
        /// Supplied by Setup and passed unchanged to NetworkSessionComponent.Create.
        /// </summary>
        List<NetworkBusyBox> dialogManager;

        /// <summary>
        /// Null whenever no session exists. The create and join completion handlers assign it, and
        /// a finished receive, KillSession or a failed create clears it.
        /// </summary>
        public NetworkSession networkSession;
        /// <summary>
        /// Result of the last find. It is disposed either when it comes back empty or after a join
        /// completes.
        /// </summary>
        AvailableNetworkSessionCollection availableSessions;
        /// <summary>
        /// Code of the packet being handled, taken from that packet's first Int32.
        /// </summary>
        NetworkState networkState;
        Microsoft.Xna.Framework.Graphics.SpriteFont spriteFont;
        /// <summary>
        /// Upper limit on how many signed-in gamers ChooseGamers returns.
        /// </summary>
        public const int MaxLocalGamers = 4;

        /// <summary>
        /// Guards the one-time setup after a session is created or joined. It is never reset, so
        /// later sessions on the same instance skip that setup.
        /// </summary>
        private bool createNetworkSession = false;
        /// <summary>
        /// Used in two ways: Update starts hosting when a local gamer has this tag, and
        /// FindSessionsOperationCompleted joins only sessions whose host has this tag.
        /// </summary>
        public string HostGamerTag
        {
            get { return myHostGamerTag; }
            set { myHostGamerTag = value; }
        }
        private string myHostGamerTag = "";

        /// <summary>
        /// One writer and one reader are shared by every packet built or parsed here. Each packet
        /// must be written and sent with SendData before the next one is built.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Pending asynchronous operations. Every entry is polled by Update.
        /// </summary>
        List<ThreadSession> Threads;

        /// <summary>
        /// Played whenever AddAsPurchase records a new tag.
        /// </summary>
        public SoundEffect soundChaching;

        //used to hold the serialized xml of gamertags
        public Gamers gamers = new Gamers();

        //set to true if the Host has accepted an invite, if false then JoinFindSession and then joined game
        public bool inviteAccepted = false;
        /// <summary>
        /// Saved by InviteAccepted so that the join can be started later.
        /// </summary>
        public InviteAcceptedEventArgs args;
        #endregion datda

        public LIVE(Game game, string HostGamerTag)
            : base(game)
        {
            this.HostGamerTag = HostGamerTag;
            Result = "";
            // Loads the saved tag list whenever a storage device is chosen.
            // GameHelper.storageDeviceManager must exist before this component is constructed.
            GameHelper.storageDeviceManager.DeviceSelected += storageDeviceManager_DeviceSelected;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Starts with an empty Purchases list, so AddAsPurchase works before any saved file
            // has been loaded.
            gamers = new Gamers();
            gamers.Purchases = new List<string>();
            Threads = new List<ThreadSession>();

            //sound effect
            soundChaching = Game.Content.Load<SoundEffect>("chaching");

            spriteFont = Game.Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Menu\\font");
        }

        public void Setup(List<NetworkBusyBox> dialogManager)
        {
            this.dialogManager = dialogManager;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// Validates for valid netowkr profile
        /// </summary>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool ValidProfileSignedIn(PlayerIndex playerIndex)
        {
            // Returns false when no one is signed in at playerIndex. PlayerMatch counts as online,
            // so the gamer must also be signed in to LIVE and allowed online sessions.
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

            // No one is signed in on the gamerInfo Control
            if (gamer == null)
                return false;

            // If we are checking for a session type that requires being signed in to LIVE then check it
            if (IsOnlineSessionType(NetworkSessionType.PlayerMatch))
            {
                // Is I am not signet in to LIVE set to offline;
                if (!gamer.IsSignedInToLive)
                    return false;

                // Am I allowed to do online sessions?
                if (!gamer.Privileges.AllowOnlineSessions)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a session to send a tank over live
        /// </summary>
        /// <param name="playerIndex"></param>
        public void StartSessionToSendTank(PlayerIndex playerIndex)
        {
            // The flags are set before creation starts. If creation throws, isStartingShare is
            // cleared again.
            isStartingShare = true;
            isHostingTankShare = true;
            isHostingFishShare = false;
            CreateSessionMenuEntrySelected(playerIndex);
        }

        /// <summary>
        /// Use this to send fish over live
        /// </summary>
        /// <param name="playerIndex"></param>
        public void StartSessionToSendFish(PlayerIndex playerIndex)
        {
            // Same as the tank path, except that only the fish flag ends up set.
            isStartingShare = true;
            isHostingTankShare = false;
            isHostingFishShare = true;
            CreateSessionMenuEntrySelected(playerIndex);
        }

        /// <summary>
        /// Stops hosting and disposes the component
        /// </summary>
        private void LeaveSession()
        {
            // Clears both hosting flags and disposes this component. networkSession is not
            // disposed here, which is why the failure path in Update also calls KillSession.
            isHostingTankShare = false;
            isHostingFishShare = false;
            this.Dispose();
        }

        /// <summary>
        /// Update for the networking code
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The session is pumped only while someone is signed in. Polling of pending operations
            // below runs regardless.
            if (SignedInGamer.SignedInGamers.Count > 0)
            {

                //start the session if the invite has been accepted
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                {
                    // Hosting starts automatically, once, when the configured host tag is among
                    // the local signed-in gamers.
                    if (gamer.Gamertag == HostGamerTag && hasStartedSession == false)
                    {
                        hasStartedSession = true;
                        CreateSessionMenuEntrySelected(gamer.PlayerIndex);
                    }
                }

                //main routine
                if (networkSession != null)
                {
                    // Any failure while updating the session disposes the session; the component
                    // is disposed as when the session ends.
                    try
                    {
                        // The session must be updated every frame so that sends go out and
                        // incoming data and state changes are processed.
                        networkSession.Update();

                        if (networkSession.SessionState == NetworkSessionState.Ended)
                        {
                            LeaveSession();
                        }
                    }
                    catch
                    {
                        LeaveSession();
                        KillSession();
                    }
                    // Checked again because the catch path above has set networkSession to null
                    // through KillSession.
                    if (networkSession != null)
                    {
                        // ToArray takes a snapshot, because ReadIncomingPackets can dispose the
                        // session while the gamers are being visited.
                        foreach (LocalNetworkGamer gamer in networkSession.LocalGamers.ToArray())
                        {
                            ReadIncomingPackets(gamer);
                        }
                    }
                }
            }//signedInGamer

            // An index loop that re-reads Count each pass keeps working if a completion handler
            // that runs here adds a new entry, such as a join queued after a find. A foreach loop
            // would throw in that case.
            if (Threads.Count > 0)
            {
                for (int i = 0; i < Threads.Count; i++)
                {
                    Threads[i].Update(Game);
                }
            }
            base.Update(gameTime);
        }

        private void ReadIncomingPackets(LocalNetworkGamer gamer)
        {
            // networkSession is tested on every pass because the sendFish and sendTank cases
            // dispose it and set it to null partway through the loop. The loop then stops, and
            // later gamers return at once.
            while (networkSession != null && gamer.IsDataAvailable)
            {
                NetworkGamer sender;

                // Fills packetReader with the next packet and reports who sent it.
                gamer.ReceiveData(packetReader, out sender);

                // Discard packets sent by local gamer:
                if (sender.IsLocal)
                    continue;

                // The cast does not check the value, so an unknown code matches no case and the
                // rest of that packet goes unread.
                networkState = (NetworkState)packetReader.ReadInt32();

                switch (networkState)
                {
                    case NetworkState.playerTag:
                        // The tag recorded is the one in the payload, not sender.Gamertag. A tag
                        // already in the list is not added again.
                        AddAsPurchase(packetReader.ReadString());
                        System.Diagnostics.Trace.WriteLine("Player Tag Received: " + sender.Gamertag);
                        break;
                    case NetworkState.acceptedInvite:
                        #region HOST: Send a fish or tank depending on setting
                        System.Diagnostics.Trace.WriteLine("Invite Accepted: " + sender.Gamertag);
                        // Host side. Only the first GamerDetails entry whose tag matches the
                        // sender is used. If both invite flags are set, a tank packet and a fish
                        // packet are sent one after the other.
                        foreach (GamerDetails gamerDetails in GameHelper.GamerDetails)
                        {
                            if (gamerDetails.gamerTag == sender.Gamertag)
                            {

                                if (gamerDetails.hasReceivedInviteForTank)
                                {
                                    System.Diagnostics.Trace.WriteLine("Sending tank to: " + sender.Gamertag);

                                    #region tank packetWriter.Write
                                    // The fields that follow must stay in exactly the order the
                                    // sendTank case reads them back: three ints, two bools, an
                                    // int, the plant list and then the fish list.
                                    packetWriter.Write((int)NetworkState.sendTank);
                                    packetWriter.Write(GameHelper.tankToSend.FeatureID);
                                    packetWriter.Write(GameHelper.tankToSend.GravelID);
                                    packetWriter.Write(GameHelper.tankToSend.WallpaperID);
                                    packetWriter.Write(GameHelper.tankToSend.isUltraVioletLightOn);
                                    packetWriter.Write(GameHelper.tankToSend.isStarfishEnabled);
                                    packetWriter.Write(GameHelper.tankToSend.BubbleType);

                                    // Each list is preceded by its count. The receiver checks that
                                    // count against the bytes left in the packet before it reads
                                    // the list.
                                    packetWriter.Write(GameHelper.tankToSend.Plants.Count);
                                    for (int i = 0; i < GameHelper.tankToSend.Plants.Count; i++)
                                    {
                                        packetWriter.Write(GameHelper.tankToSend.Plants[i].plant);
                                        packetWriter.Write(GameHelper.tankToSend.Plants[i].position);
                                        packetWriter.Write(GameHelper.tankToSend.Plants[i].position2D);
                                        packetWriter.Write(GameHelper.tankToSend.Plants[i].scale);
                                    }

                                    packetWriter.Write(GameHelper.tankToSend.Fish.Count);
                                    for (int i = 0; i < GameHelper.tankToSend.Fish.Count; i++)
                                    {
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].fish);
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].position);
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].scale);
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].MaxAngle);
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].MaxDistance);
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].MaxSpeed);
                                        packetWriter.Write(GameHelper.tankToSend.Fish[i].MinAngle);
                                    }

                                    gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, sender);

                                    #endregion
                                }

                                if (gamerDetails.hasReceivedInviteForFish)
                                {
                                    System.Diagnostics.Trace.WriteLine("Sending fish to: " + sender.Gamertag);

                                    #region fish packetWriter.Write
                                    // The byte count goes first so the receiver can size ReadBytes.
                                    packetWriter.Write((int)NetworkState.sendFish);
                                    // The element count goes out first, followed by the raw bytes.
                                    packetWriter.Write(GameHelper.paintFish.Count());
                                    packetWriter.Write(GameHelper.paintFish);
                                    gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, sender);
                                    #endregion
                                }
                                // Leaves the GamerDetails loop after the matching entry. The break
                                // below leaves the switch.
                                break;
                            }
                        }
                        #endregion
                        break;
                    case NetworkState.sendFish:
                        #region CLIENT: Receive fish from host
                        // Receiving side. A negative count, or one larger than the bytes left,
                        // ends the case with nothing stored or acknowledged, and the session stays
                        // open.
                        int ByteLength = packetReader.ReadInt32();
                        if (!IsCountWithinPacket(ByteLength, 1))
                            break;
                        // Takes the data even if the player later answers No. The answer only sets
                        // GameHelper.hasReceivedFish.
                        GameHelper.receivedFish = packetReader.ReadBytes(ByteLength);

                        // Check for Accept / Deny Invite 
                        if (!Guide.IsVisible)
                        {
                            // GetValues returns PlayerIndex values in numeric order, so the prompt
                            // always goes to PlayerIndex.One. If the Guide is already showing, no
                            // prompt appears, but the fish is still stored and acknowledged.
                            Guide.BeginShowMessageBox(Enum.GetValues(typeof(PlayerIndex)).Cast<PlayerIndex>().ToArray()[0],
                                      "Painted Fish Received",
                                      sender.Gamertag + " has sent you a painted fish, do you want to load it now?",
                                      new string[] { "Yes", "No" },
                                      0, MessageBoxIcon.Alert,
                                      new AsyncCallback(confirmReceivedFish), null);
                        }

                        
                        System.Diagnostics.Trace.WriteLine("Tell the host you received the fish");
                        // This acknowledges the fish so the sender can unlock its award.
                        packetWriter.Write((int)NetworkState.receivedFish);
                        gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, sender);
                        networkSession.Update();
                        // The session is updated right away so that the queued acknowledgment is
                        // sent before the session is disposed below.
                        hasReceivedFish = true;

                        //close current session!!
                        isHostingTankShare = false;
                        isStartingShare = false;
                        // Ends this side of the session. The read loop stops because
                        // networkSession is now null.
                        networkSession.Dispose();
                        networkSession = null;
                        #endregion
                        break;
                    case NetworkState.sendTank:
                        #region recieve tank from host
                        System.Diagnostics.Trace.WriteLine("Received Tank from " + sender.Gamertag);

                        // These reads must match the order of the host's writes exactly. A
                        // mismatch shifts every later field.
                        TankSettings.FeatureID = packetReader.ReadInt32();
                        TankSettings.GravelID = packetReader.ReadInt32();
                        TankSettings.WallpaperID = packetReader.ReadInt32();
                        TankSettings.isUltraVioletLightOn = packetReader.ReadBoolean();
                        TankSettings.isStarfishEnabled = packetReader.ReadBoolean();
                        TankSettings.BubbleType = packetReader.ReadInt32();

                        // Plants need at least 25 bytes each: 1 + 12 + 8 + 4. With 100 bytes left,
                        // 4 plants pass and 5 are rejected. If the count is rejected, the scalar
                        // tank fields above have already been overwritten, but the lists have not.
                        int PlantListCount = packetReader.ReadInt32();
                        // each plant holds at least a string prefix, a Vector3, a Vector2 and a float
                        if (!IsCountWithinPacket(PlantListCount, 1 + 12 + 8 + 4))
                            break;
                        TankSettings.Plants = new List<SavedPlant>();
                        for (int i = 0; i < PlantListCount; i++)                        {
                            SavedPlant plant = new SavedPlant();
                            plant.plant = packetReader.ReadString();
                            plant.position = packetReader.ReadVector3();
                            plant.position2D = packetReader.ReadVector2();
                            plant.scale = packetReader.ReadSingle();
                            TankSettings.Plants.Add(plant);
                        }

                        // Fish need at least 33 bytes each. With 66 bytes left, a count of 2
                        // passes and 3 fails.
                        int FishListCount = packetReader.ReadInt32();
                        // each fish holds at least a string prefix, a Vector3, a float and four ints
                        if (!IsCountWithinPacket(FishListCount, 1 + 12 + 4 + 16))
                            break;
                        TankSettings.Fish = new List<SavedFish>();
                        for (int i = 0; i < FishListCount; i++)
                        {
                            SavedFish fish = new SavedFish();
                            fish.fish = packetReader.ReadString();
                            fish.position = packetReader.ReadVector3();
                            fish.scale = packetReader.ReadSingle();
                            fish.MaxAngle = packetReader.ReadInt32();
                            fish.MaxDistance = packetReader.ReadInt32();
                            fish.MaxSpeed = packetReader.ReadInt32();
                            fish.MinAngle = packetReader.ReadInt32();
                            TankSettings.Fish.Add(fish);
                        }

                        // Check for Accept / Deny Invite 
                        if (!Guide.IsVisible)
                        {
                            // Prompts PlayerIndex.One, just as the fish path does. The answer sets
                            // GameHelper.hasReceivedTank through confirmReceivedTank.
                            Guide.BeginShowMessageBox(Enum.GetValues(typeof(PlayerIndex)).Cast<PlayerIndex>().ToArray()[0],
                                      "Fishtank Received",
                                      sender.Gamertag + " has sent you a fishtank, do you want to load it now?",
                                      new string[] { "Yes", "No" },
                                      0, MessageBoxIcon.Alert,
                                      new AsyncCallback(confirmReceivedTank), null);
                        }
                        
                        // Acknowledges the tank even though the trace text mentions a fish. The
                        // same flush-then-dispose order as the fish path follows.
                        System.Diagnostics.Trace.WriteLine("Tell the host you received the fish");
                        // This tells the sender that the tank arrived, and the sender grants the
                        // tank awards.
                        packetWriter.Write((int)NetworkState.receivedTank);
                        gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, sender);
                        networkSession.Update();

                        //close current session!!
                        isHostingTankShare = false;
                        isStartingShare = false;
                        networkSession.Dispose();
                        networkSession = null;
                        #endregion
                        break;
                    case NetworkState.message:
                        #region receive message!
                        // Exposes the text as the status shown to callers.
                        Result = packetReader.ReadString();
                        #endregion
                        break;
                    case NetworkState.receivedTank:
                        #region confirmation of tank sent
                        System.Diagnostics.Trace.WriteLine(sender.Gamertag + " has received the tank");
                        // Sending side. The receiver has acknowledged the tank.
                        Result = sender.Gamertag + " has received your tank";

                        //safeguard against host to receive more than once on multi-client 
                        if (HasSendToGamerBefore(sender.Gamertag) == false)
                        {
                            // Progress goes to the controlling player if that player is signed in.
                            // Otherwise it goes to the first signed-in gamer only, because that
                            // loop breaks after one pass. ControllingPlayer must have a value.
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {
                                //open container
                                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

                                try
                                {
                                    //award
                                    Main.Awards.AddAwardProgress(Main.Awards.Awards[2], Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, 1);
                                    Main.Awards.AddAwardProgress(Main.Awards.Awards[3], Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag, 1);

                                    //save file
                                    Main.Awards.SaveAwardProgress(Main.Awards.filename);
                                }
                                finally
                                {
                                    //close container
                                    container.Dispose();
                                    container = null;
                                }
                            }
                            else
                            {
                                // Reached only when the controlling player's slot is empty. The
                                // break at the end means just one gamer is credited.
                                foreach (Gamer signedGamer in Gamer.SignedInGamers)
                                {
                                    //open container
                                    StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

                                    try
                                    {
                                        //award
                                        Main.Awards.AddAwardProgress(Main.Awards.Awards[2], signedGamer.Gamertag, 1);
                                        Main.Awards.AddAwardProgress(Main.Awards.Awards[3], signedGamer.Gamertag, 1);

                                        //save file
                                        Main.Awards.SaveAwardProgress(Main.Awards.filename);
                                    }
                                    finally
                                    {
                                        //close container
                                        container.Dispose();
                                        container = null;
                                    }
                                    break;
                                }
                            }
                        }
                        #endregion
                        break;
                    case NetworkState.receivedFish:
                        #region confirmation of fish sent
                        System.Diagnostics.Trace.WriteLine(sender.Gamertag + " has received the fish");
                        Result = sender.Gamertag + " has received the fish";
                        // Unlike the tank path, no check against earlier recipients happens here,
                        // so every fish acknowledgment repeats the unlock and saves again.
                        if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                        {
                            //open container
                            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

                            try
                            {
                                //award
                                Main.Awards.UnlockAward(Main.Awards.Awards[1], Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag);

                                //save file
                                Main.Awards.SaveAwardProgress(Main.Awards.filename);
                            }
                            finally
                            {
                                //close container
                                container.Dispose();
                                container = null;
                            }
                        }
                        else
                        {
                            // As in the tank path, only the first signed-in gamer is credited.
                            foreach (Gamer signedGamer in Gamer.SignedInGamers)
                            {
                                //open container
                                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

                                try
                                {
                                    //award
                                    Main.Awards.UnlockAward(Main.Awards.Awards[1], signedGamer.Gamertag);

                                    //save file
                                    Main.Awards.SaveAwardProgress(Main.Awards.filename);
                                }
                                finally
                                {
                                    //close container
                                    container.Dispose();
                                    container = null;
                                }
                                break;
                            }
                        }
                        #endregion
                        break;
                }
            }
        }


        /// <summary>
        /// Checks that a count read from the packet fits in the bytes left in it
        /// </summary>
        private bool IsCountWithinPacket(int count, int minBytesPerItem)
        {
            // Example: with Length 60 and Position 10, 50 bytes remain. A minimum of 25 bytes per
            // item then allows a count of at most 2. Dividing the remaining bytes, instead of
            // multiplying by the count, means a huge count cannot overflow Int32.
            int remaining = packetReader.Length - packetReader.Position;
            return count >= 0 && remaining >= 0 && count <= remaining / minBytesPerItem;
        }

        /// <summary>
        /// Finds out if the gamer already received a shared tank, otherwise records the gamer
        /// </summary>
        /// <param name="GamerTag"></param>
        /// <returns></returns>
        private bool HasSendToGamerBefore(string GamerTag)
        {
            // Only the first three slots are examined, so SendTankGamerTags must have at least
            // three entries. Null slots are skipped when searching.
            for (int i = 0; i < 3; i++)
            {
                if (TankSettings.SendTankGamerTags[i] != null)
                {
                    if (TankSettings.SendTankGamerTags[i] == GamerTag) 
                    {
                        return true;
                    }
                }
            }

            // A new tag goes into the first empty slot and the settings are saved. When all three
            // slots are full, the tag is not recorded and false is returned, so the caller grants
            // progress again.
            for (int i = 0; i < 3; i++)
            {
                if (TankSettings.SendTankGamerTags[i] == null)
                {
                    TankSettings.SendTankGamerTags[i] = GamerTag;
                    Main.SaveSettings();
                    return false;
                }
            }

            return false;
        }

        #region confirmations
        private void confirmReceivedFish(IAsyncResult result)
        {
            // 0 is the Yes button and 1 is No. A null result, from a dismissed box, leaves the
            // flag unchanged.
            int? choice = Guide.EndShowMessageBox(result);
            if (choice == 0) GameHelper.hasReceivedFish = true;
            if (choice == 1) GameHelper.hasReceivedFish = false;
        }

        private void confirmReceivedTank(IAsyncResult result)
        {
            int? choice = Guide.EndShowMessageBox(result);
            // Same mapping as confirmReceivedFish, applied to the tank flag.
            if (choice == 0) GameHelper.hasReceivedTank = true;
            if (choice == 1) GameHelper.hasReceivedTank = false;
        }
        #endregion

        /// <summary>
        /// Status text that this class updates during session setup and on messages and
        /// acknowledgments.
        /// </summary>
        public string Result
        {
            get { return myResult; }
            set { myResult = value; }
        }
        private string myResult = "";

        #region tank sharing
        /// <summary>
        /// Closes the session and dispsoes any hosting
        /// </summary>
        public void KillSession()
        {
            // Both hosting flags are cleared only when a session exists. A session that is already
            // disposed is simply dropped, so Dispose is never called on it twice.
            if (networkSession != null)
            {
                Trace.WriteLine("Killed previous session");
                isHostingTankShare = false;
                isHostingFishShare = false;
                if (networkSession.IsDisposed != true)
                {
                    networkSession.Dispose();
                    networkSession = null;
                }
                else
                {
                    networkSession = null;
                }
            }
        }

        /// <summary>
        /// Creates a live network session as host
        /// </summary>
        /// <param name="playerIndex"></param>
        private void CreateSessionMenuEntrySelected(PlayerIndex playerIndex)
        {
            try
            {
                // Throws GamerPrivilegeException when no one is signed in at playerIndex. The
                // catch below then clears isStartingShare.
                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType.PlayerMatch, playerIndex);

                // Arguments: a PlayerMatch session with up to 31 gamers, no private slots, no
                // session properties, and no callback or state. Completion is detected by polling
                // instead.
                IAsyncResult result = NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, gamers, 31, 0, null, null, null);

                // The handler runs when Update's polling sees that the operation has completed.
                ThreadSession s = new ThreadSession(result);
                s.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(CreateSessionOperationCompleted);
                Threads.Add(s);

                Result = "Setting up LIVE session";
                System.Diagnostics.Trace.WriteLine("Initializing to HOST a session");
            }
            catch (Exception e)
            {
                isStartingShare = false;
                Console.WriteLine("CreateSessionMenuEntrySelected: " + e);
            }

        }

        /// <summary>
        /// Callback for the create session async operation
        /// </summary>
        private void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // EndCreate throws if creation failed. The catch then resets the session and the
                // share flags.
                networkSession = NetworkSession.EndCreate(e.AsyncResult);

                // Make sure the component is created only once
                if (!createNetworkSession)
                {
                    // The component is created only for the first session of this instance.
                    NetworkSessionComponent.Create(Game, networkSession, dialogManager);
                    createNetworkSession = true;
                }

                Result = "Ready";
                System.Diagnostics.Trace.WriteLine("Hosting a Session");
            }
            catch (Exception te)
            {
                // Releases a partly set-up session so that no half-created one is left in
                // networkSession.
                if (networkSession != null)
                    networkSession.Dispose();
                networkSession = null;
                isStartingShare = false;
                isHostingTankShare = false;
                isHostingFishShare = false;
                System.Diagnostics.Trace.WriteLine("CreateSessionOperationCompleted: " + te);
            }
        }

        /// <summary>
        /// Finds a host GamerTag broadasting on LIVE
        /// </summary>
        /// <param name="playerIndex"></param>
        private void FindSessionsMenuEntrySelected(PlayerIndex playerIndex)
        {
            try
            {
                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType.PlayerMatch, playerIndex);

                // Searches PlayerMatch sessions for the chosen gamers, with no search properties.
                IAsyncResult result = NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, gamers, null, null, null);

                ThreadSession s = new ThreadSession(result);
                s.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(FindSessionsOperationCompleted);
                Threads.Add(s);
            }
            catch (Exception e)
            {
                Console.WriteLine("FindSessionsMenuEntrySelected: " + e);
            }
        }

        private void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // An empty result is disposed at once. Otherwise the collection is kept, and
                // JoinSessionOperationCompleted disposes it.
                availableSessions = NetworkSession.EndFind(e.AsyncResult);

                // Check if any sessions were found.
                if (availableSessions.Count == 0)
                {
                    // If no sessions were found, dispose the collection.
                    availableSessions.Dispose();
                }
                else
                {
                    // If sessions were found, join the one hosted by the host gamer tag.
                    foreach (AvailableNetworkSession node in availableSessions)
                    {

                        // Every session whose host tag matches queues its own join. An exception
                        // from a single BeginJoin skips only that session.
                        if (node.HostGamertag == HostGamerTag)
                        {
                            try
                            {

                                IAsyncResult result = NetworkSession.BeginJoin(node, null, null);

                                ThreadSession s = new ThreadSession(result);
                                s.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(JoinSessionOperationCompleted);
                                Threads.Add(s);
                            }
                            catch (Exception exception)
                            {
                                
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error: " + exception);
            }
        }

        private void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // From here on, any failure is only logged.
                networkSession = NetworkSession.EndJoin(e.AsyncResult);

                // Make sure the component is created only once
                if (!createNetworkSession)
                {
                    // Besides creating the component, this path registers the session as a game
                    // service. The guard keeps AddService from being called twice for the same
                    // type, which the service container does not allow.
                    createNetworkSession = true;
                    NetworkSessionComponent.Create(Game, networkSession, dialogManager);
                    Game.Services.AddService(typeof(NetworkSession), networkSession);
                }

                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (gamer != null)
                    {
                        // Code 0 means playerTag, followed by this gamer's tag, which the host
                        // records as a purchase. Reliable delivery without ordering is enough for
                        // a single packet.
                        packetWriter.Write(0);
                        packetWriter.Write(gamer.Gamertag);
                        gamer.SendData(packetWriter, SendDataOptions.Reliable);
                        System.Diagnostics.Trace.WriteLine("Sending Gamer Tag to BRIRIVO Server");
                    }
                }

                // Handles anything that has already arrived before the next frame's Update.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    ReadIncomingPackets(gamer);
                }

                // Once a session is joined, we must update the session before the window can appear.
                availableSessions.Dispose();
                // Pumps the session so that the tag packets just written are sent.
                networkSession.Update();

                // Leaves as soon as the tag has been sent. ControllingPlayer must have a value, or
                // Value throws and the catch logs the error.
                NetworkSessionComponent.LeaveSession(Game, GameHelper.ControllingPlayer.Value);
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error: " + exception);
            }
        }

        #region help methods

        /// <summary>
        /// Finds the LIVE component added to the game
        /// </summary>
        /// <param name="game"></param>
        /// <returns></returns>
        public LIVE FindLiveComponent(Game game)
        {
            // Returns the first LIVE component in the game's collection, or null if there is none.
            return game.Components.OfType<LIVE>().FirstOrDefault();
        }

        /// <summary>
        /// Sets up an invite for live sessions
        /// </summary>
        /// <param name="game"></param>
        /// <param name="e"></param>
        public void InviteAccepted(Game game, InviteAcceptedEventArgs e)
        {
            // Only records the invite. The join itself starts when AcceptInvite is called.
            args = e;
            inviteAccepted = true;
        }

        /// <summary>
        /// Joins a network session to game via invite
        /// </summary>
        /// <param name="game"></param>
        /// <param name="e"></param>
        public void AcceptInvite(Game game, InviteAcceptedEventArgs e)
        {
            // Any current session is ended first, because this class holds only one session at a
            // time.
            inviteAccepted = false;

            LIVE liveComponent = FindLiveComponent(game);

            if (liveComponent != null)
            {
                isHostingTankShare = false;
                isHostingFishShare = false;
            }

            // Disposed directly here, without KillSession, but with the same effect on the flags
            // and the field.
            if (networkSession != null)
            {
                isHostingTankShare = false;
                isHostingFishShare = false;
                networkSession.Dispose();
                networkSession = null;
            }

            try
            {
                // The invited gamer's index decides who heads the list of joining gamers.
                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType.PlayerMatch, e.Gamer.PlayerIndex);

                // Completion is handled by JoinInvitedOperationCompleted once Update's polling
                // notices it.
                IAsyncResult result = NetworkSession.BeginJoinInvited(gamers, null, null);

                ThreadSession s = new ThreadSession(result);
                s.OperationCompleted += new EventHandler<OperationCompletedEventArgs>(JoinInvitedOperationCompleted);
                Threads.Add(s);
            }
            catch (Exception ex)
            {
                isStartingShare = false;
                System.Diagnostics.Trace.WriteLine("Error: " + ex);
            }
        }


        /// <summary>
        /// Operation to join a session
        /// </summary>
        private void JoinInvitedOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // Receiving side of an invite. After this, the host is told what to send.
                networkSession = NetworkSession.EndJoinInvited(e.AsyncResult);

                // Very important to add this service to this class so that when we add it to the component the reference is the same

                // Make sure the component is created only once
                if (!createNetworkSession)
                {
                    // This path only registers the service. It does not create a
                    // NetworkSessionComponent.
                    createNetworkSession = true;
                    Game.Services.AddService(typeof(NetworkSession), networkSession);
                }

                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (gamer != null)
                    {
                        // This makes the host look up this gamer's invite flags and send a tank, a
                        // fish or both.
                        packetWriter.Write((int)NetworkState.acceptedInvite);   
                        // Sent without a recipient, so it goes to everyone in the session.
                        gamer.SendData(packetWriter, SendDataOptions.Reliable);
                        System.Diagnostics.Trace.WriteLine("Notify HOST that invite has been accepted");
                    }
                }

                // Once a session is joined, we must update the session before the window can appear.
                networkSession.Update();

                // Reads any reply that has already arrived. Later packets, such as the tank or
                // fish, are handled by Update.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    ReadIncomingPackets(gamer);
                }
            }
            catch (Exception exception)
            {
                isHostingTankShare = false;
                isHostingFishShare = false;
                System.Diagnostics.Trace.WriteLine("Error: " + exception);
            }
        }
        #endregion

        public IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            // Returns the gamer at playerIndex, followed by other signed-in gamers, up to
            // MaxLocalGamers in total. For online session types, gamers without LIVE sign-in or
            // without the online-session privilege are left out.
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            // Throws when that slot is empty, so every caller must be ready for
            // GamerPrivilegeException.
            SignedInGamer hostGamer = Gamer.SignedInGamers[playerIndex];

            if (hostGamer == null)
                throw new GamerPrivilegeException();

            gamers.Add(hostGamer);

            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // The cap counts the host, so at most three other gamers are added.
                if (gamers.Count >= MaxLocalGamers)
                    break;

                if (gamer == hostGamer)
                    continue;

                if (IsOnlineSessionType(sessionType))
                {
                    if (!gamer.IsSignedInToLive)
                        continue;

                    if (!gamer.Privileges.AllowOnlineSessions)
                        continue;
                }

                // Keep guests together
                if (hostGamer.IsGuest && !(gamer.IsGuest) && gamers[0] == hostGamer)
                {
                    // If the host is a guest, the first non-guest found is put ahead of the host,
                    // and only while the host still sits at index 0. Example: guest host G with
                    // non-guests A and B in order gives [A, G], then [A, G, B].
                    gamers.Insert(0, gamer);
                    continue;
                }

                gamers.Add(gamer);
            }

            // The list always contains at least the host gamer.
            return gamers;

        }

        /// <summary>
        /// Determines whether the specified session type is online.
        /// </summary>
        /// <param name="sessionType">Type of the session.</param>
        /// <returns>
        /// Returns 'true' if the session is online, otherwise 'false'.
        /// </returns>
        public bool IsOnlineSessionType(NetworkSessionType sessionType)
        {
            // Local and SystemLink count as offline, and PlayerMatch and Ranked count as online.
            switch (sessionType)
            {
                case NetworkSessionType.Local:
                case NetworkSessionType.SystemLink:
                    return false;

                case NetworkSessionType.PlayerMatch:
                case NetworkSessionType.Ranked:
                    return true;

                // Any other session type throws NotSupportedException. Callers such as
                // ChooseGamers pass that exception on.
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion

        #region save purchases
        /// <summary>
        /// Loads gamers.xml if it exists, replacing the whole gamers object. It then writes the
        /// list back at once, which creates the file when there was none.
        /// </summary>
        private void storageDeviceManager_DeviceSelected(object sender, EventArgs e)
        {
            //open the container
            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

            // Get the path of the save game - check if file exists and deserialzie if so
            string filename = System.IO.Path.Combine(container.Path, "gamers.xml");
            if (System.IO.File.Exists(filename))
            {
                // The file is known to exist here, so OpenOrCreate with read-only access just
                // opens it.
                using (FileStream file = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Gamers));
                    gamers = (Gamers)serializer.Deserialize(file);
                    file.Close();
                }
            }

            //close the container
            container.Dispose();
            container = null;

            //Save it - 
            DoSavePurchase();
        }

        /// <summary>
        /// Adds the gamer tag to be saved in the players device, never
        /// creates duplicate players. Call from LIVE.Update
        /// </summary>
        /// <param name="playerTag"></param>
        public void AddAsPurchase(string playerTag)
        {
            // Tags are compared exactly, so case matters. With ["A"] already stored, "A" changes
            // nothing, while "a" is added as a separate entry.
            bool add = true;


            for (int i = 0; i < gamers.Purchases.Count; i++)
            {
                // The scan continues after a match. A single match is enough to block the add.
                if (gamers.Purchases[i] == playerTag) add = false;
            }

            // Only a new tag plays the sound and rewrites the file.
            if (add)
            {
                gamers.Purchases.Add(playerTag);
                soundChaching.Play();

                //Save it
                DoSavePurchase();        
            }
        }

        /// <summary>
        /// Save the Purchases list to the deveice
        /// </summary>
        private void DoSavePurchase()
        {
            // Without a selected device nothing is written. The in-memory list stays as it is
            // until the next save.
            if (GameHelper.storageDeviceManager.Device != null)
            {
                // The same container name is used for the award saves and for gamers.xml.
                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

                // Get the path of the save game
                string filename = System.IO.Path.Combine(container.Path, "gamers.xml");

                // Open the file, creating it if necessary
                System.IO.Stream stream = System.IO.File.Create(filename);

                // Convert the object to XML data and put it in the stream
                XmlSerializer serializer = new XmlSerializer(typeof(Gamers));
                // File.Create has truncated any existing file, so the whole Purchases list is
                // rewritten on every save.
                serializer.Serialize(stream, gamers);

                // Close the file
                stream.Close();

                // Dispose the container, to commit changes
                container.Dispose();
            }
        }


        #endregion
    }
}
