/*
 * Drives the share-my-tank menu. While the menu is open and a valid profile is signed in, it
 * starts a sending session and copies the current tank into GameHelper.tankToSend. Otherwise it
 * opens the sign-in guide or the marketplace. Once the LIVE component reports that it is hosting,
 * it opens the game-invite guide one time so the player can pick a friend. The haveShown and
 * selectFriend flags make each guide screen open once rather than on every frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace BRIRIVO
{
    class LiveTank
    {
        private string _Status;

        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        private bool _isMenuEnabled;

        public bool isMenuEnabled
        {
            get { return _isMenuEnabled; }
            set { _isMenuEnabled = value; }
        }

        /// <summary>
        /// These flags are public and are only ever set to true here, so the caller decides when to
        /// clear them.
        /// </summary>
        public bool haveShownGuide = false;
        public bool haveShownMarketplace = false;
        public bool isHosting = false;
        public bool selectFriend = false;

        public LiveTank(Game game)
        {
        }

        public void Update(GameTime gameTime, LIVE liveComponent, InputState inputState,
            PlayerIndex playerIndex, List<Fish> fish, List<Plant> plants, Bubbles bubbles)
        {
            // Only do this when the menu is opened
            if (isMenuEnabled)
            {
                // This block repeats every frame until the LIVE component reports that a share is
                // starting, so the snapshot is rebuilt each time.
                if (!liveComponent.isStartingShare)
                {
                    if (liveComponent.ValidProfileSignedIn(playerIndex))
                    {
                        isHosting = true;
                        liveComponent.StartSessionToSendTank(playerIndex);
                        GameHelper.tankToSend.FeatureID = TankSettings.FeatureID;
                        GameHelper.tankToSend.WallpaperID = TankSettings.WallpaperID;
                        GameHelper.tankToSend.GravelID = TankSettings.GravelID;
                        GameHelper.tankToSend.isUltraVioletLightOn = TankSettings.isUltraVioletLightOn;
                        GameHelper.tankToSend.isStarfishEnabled = TankSettings.isStarfishEnabled;
                        // The enum is stored as its number: Left becomes 1, Right 2, Wall 3 and
                        // None 0.
                        GameHelper.tankToSend.BubbleType = (int)bubbles.BubbleType;
                        // Plants and fish are copied into plain saved records that hold the file
                        // name and placement instead of the live objects.
                        List<SavedPlant> savePlants = new List<SavedPlant>();
                        foreach (Plant plant in plants)
                        {
                            SavedPlant savePlant = new SavedPlant();
                            savePlant.plant = plant.Filename;
                            savePlant.position = plant.Position;
                            savePlant.scale = plant.Scale;
                            savePlant.position2D = plant.Position2D;
                            savePlants.Add(savePlant);
                        }
                        GameHelper.tankToSend.Plants = savePlants;
                        List<SavedFish> saveFish = new List<SavedFish>();
                        foreach (Fish f in fish)
                        {
                            SavedFish savedFish = new SavedFish();
                            savedFish.fish = f.Filename;
                            savedFish.position = f.Position;
                            savedFish.scale = f.Scale;
                            savedFish.MaxAngle = f.MaxAngle;
                            savedFish.MaxDistance = f.MaxDistance;
                            savedFish.MaxSpeed = f.MaxSpeed;
                            savedFish.MinAngle = f.MinAngle;
                            saveFish.Add(savedFish);
                        }
                        GameHelper.tankToSend.Fish = saveFish;
                        System.Diagnostics.Trace.WriteLine("Update Tank to send");
                    }
                    else
                    {
                        // Show guide here
                        if (!Guide.IsVisible)
                        {
                            SignedInGamer gamer = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value];
                            if (gamer == null)
                            {
                                // No one is signed in for the controlling player, so the sign-in
                                // pane opens for one pane and is limited to online profiles.
                                Guide.ShowSignIn(1, true);
                                haveShownGuide = true;
                            }
                            else if (Guide.IsTrialMode && !haveShownMarketplace && Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                            { 
                                // Show the marketplace so the user can buy rather than a login screen
                                Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                                haveShownMarketplace = true;
                            }
                            else if (!haveShownGuide && !haveShownMarketplace)
                            {
                                Guide.ShowSignIn(1, true);
                                haveShownGuide = true;
                            }
                        }
                    }
                }

                // After the session is up, the friend picker is shown one time and the shared
                // flags record that a tank went out.
                if (liveComponent.isHostingTankShare)
                {
                    if (!selectFriend)
                    {
                        if (!Guide.IsVisible)
                        {
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {
                                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                                {
                                    Guide.ShowGameInvite(playerIndex, null);
                                    selectFriend = true;
                                    GameHelper.hasSentTankToGamer = true;
                                    GameHelper.hasSentSomething = true;
                                }
                                else
                                {
                                    // Without a LIVE sign-in an invite cannot be sent, so the menu
                                    // closes instead.
                                    isMenuEnabled = false;
                                }
                            }
                            else
                            {
                                isMenuEnabled = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
