/*
 * Runs an aquarium game on XNA: a loading-screen scene is built on the main thread, and the tank,
 * menus and sounds then load on a second thread while Update and Draw stay in their loading
 * branches. Once a storage device is chosen, saved awards, settings and a tank are read and
 * rebuilt into live fish, plants and scenery. After that, Update routes pad input through a top
 * menu bar whose buttons fire the handler methods here, and those methods open dialogs, edit the
 * fish, plant and entity lists, and change values kept in the static TankSettings. AfterLoad turns
 * TankSettings into the live scene, and SaveTankInfo and DoSaveGame turn the live scene back into
 * XML files. Draw renders the tank in layered passes, from far entities and background through
 * gravel, caustics and near entities up to bloom, blur and the menu. Award unlocks, LIVE invites
 * and received fish or tanks set flags that Update checks each frame and turns into menu jumps or
 * save prompts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Net;

namespace BRIRIVO
{
    /// <summary>
    /// Keeps all game state as instance fields; only Awards, SaveInfo, SaveSettings and
    /// GetProjectPoint are static, and SaveSettings needs GameHelper.storageDeviceManager.Device to
    /// be set before it is called.
    /// </summary>
    public class Main : Microsoft.Xna.Framework.Game
    {

        //Fonts
        private SpriteFont font;
        /// <summary>
        /// Font for the highlighted drop-down entry; DrawMenu passes it to a button only while that
        /// button is the selected one.
        /// </summary>
        private SpriteFont fontSelected;
        /// <summary>
        /// Used only for the button whose Name is "LIVE", in place of the normal menu font, both
        /// when selected and when not.
        /// </summary>
        private SpriteFont fontLIVE;
        
        //Menu
        private bool menuEntrySelected = false;

        /// <summary>
        /// The top bar in left-to-right order; menuButtonIndex indexes into this list and
        /// ScrollThroughMenu wraps it at both ends.
        /// </summary>
        private List<Button> buttons;
        /// <summary>
        /// Index of the current top-bar button; 0 is Tank, which is why tank starts with
        /// SubButtonIndex 0 while music starts with -1.
        /// </summary>
        private int menuButtonIndex = 0;
        /// <summary>
        /// Seconds left before the bar hides. MenuUpdate counts it down and clamps it to exactly 0,
        /// scrolling resets it to 5, and it goes by ref into Button.Update so a button can change
        /// it; DrawMenu starts its fade only when it equals 0.
        /// </summary>
        private float hideButtonsTimer = 5f;
        /// <summary>
        /// Gates the Button.Update calls and the dialog draws in DrawMenu; cleared when the hide
        /// timer runs out or on B with no dialog open, and set again by any scroll.
        /// </summary>
        private bool showButtons = true;
        /// <summary>
        /// True shows the full bar with its controller hints; false shows only the "return to menu"
        /// hint, and is used while a dialog covers the screen.
        /// </summary>
        private bool displayMenu = true;
        
        //Dialogs
        private AddFish addFishMenu;
        private RemoveFish removeFishMenu;
        private AddPlant addPlantMenu;
        private RemovePlant removePlantMenu;
        private PaintFish paintFishMenu;
        private About about;
        private Bubbles addBubblesMenu;
        private AwardsMenu awardsMenu;
        private LiveTank liveTankMenu;
        private LiveFish liveFishMenu;
        private LoadFriendList loadFriendList;
        private LoadTankPreview loadTankPreview;

        //Buttons
        private Button music;
        private DropDownButton musicSelectDevice;
        private DropDownButton musicRandom;
        private DropDownButton musicStop;

        private Button tank;
        private DropDownButton tankWallpaper;
        private DropDownButton tankRocks;
        private DropDownButton tankGravel;
        private DropDownButton tankBubbles;
        private DropDownButton tankLight;
        private DropDownButton tankReset;
        private DropDownButton tankSave;
        private DropDownButton tankLoad;

        private Button buttonFish;
        private DropDownButton fishAdd;
        private DropDownButton fishRemove;
        private DropDownButton fishStarfish;
        private DropDownButton fishPaint;

        private Button buttonPlant;
        private DropDownButton plantAdd;
        private DropDownButton plantRemove;

        private Button award;
        private DropDownButton viewAwards;

        private Button live;
        private DropDownButton liveTank;
        private DropDownButton liveFish;

        private Button options;
        private DropDownButton optionsDisplayDateTime;
        private DropDownButton optionsBubbleSounds;
        private DropDownButton optionsAbout;

        private Button exit;

        //Textures / Sounds
        private Texture2D controllerButtonB;
        private Texture2D controllerButtonX;
        private Texture2D controllerButtonA;
        private Texture2D controllerButtonY;
        private Texture2D buttonBack;
        private Texture2D splitter;
        private Texture2D dropdownBackground;
        private SoundEffect sfxAddFish;
        private SoundEffect sfxNext;
        private SoundEffect sfxCantAddFish;
        /// <summary>
        /// Three plant-drop sounds; one is picked at random with GameHelper.Random.Next(3) on each
        /// placement step.
        /// </summary>
        private SoundEffect[] sfxAddPlant = new SoundEffect[3];
        
        /// <summary>
        /// While true, most menu handlers ignore their input. Award unlocks and received fish set
        /// it before jumping the menu; ScrollThroughMenu and ScrollThroughSubMenu clear it again.
        /// </summary>
        private bool hasReceivedUpdate = false;

        /// <summary>
        /// Copy of menuButtonIndex taken in ScrollThroughMenu.
        /// </summary>
        public int menuIndex = 0;
        /// <summary>
        /// Copy of the current button's SubButtonIndex taken in ScrollThroughSubMenu; DrawMenu
        /// reads it to choose which controller hints to show.
        /// </summary>
        public int SubMenuIndex = 0;

        /// <summary>
        /// Tint shared by every bar and hint draw in DrawMenu, so its alpha fades the whole bar at
        /// once.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Color fadeColor;
        /// <summary>
        /// Fade clock: DrawMenu multiplies it by 85 for alpha, so the starting value 3 gives 255,
        /// fully opaque.
        /// </summary>
        private float fadeTime = 3f;
        private bool isFading = false;

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Static so static code such as SaveSettings callers and other classes can reach the same
        /// award list; the constructor adds the six awards in a fixed order that index-based checks
        /// depend on.
        /// </summary>
        public static AwardsComponent Awards;

        private Camera camera;
        Empathy empathy;
        Bubbles bubbles;
        BubbleWall bubbleWall;
        Background background;
        
        List<Fish> fish;
        List<Plant> plants;

        /// <summary>
        /// Fish and plants together, sorted far to near by AlphaSort so Draw paints back to front;
        /// the fish and plants lists hold the same objects for per-kind updates and saving.
        /// </summary>
        List<Entity> entities;
        
        Gravel gravel;
        LightRays lightRays;
        InputState inputState;
        Rocks rocks;
        Caustics caustics;

        /// <summary>
        /// Current UV light state; TankSettings.isUltraVioletLightOn is kept equal to it by
        /// ToggleLight, SetLight and SaveTankInfo.
        /// </summary>
        bool isUltraVioletLightEnabled = false;
        /// <summary>
        /// False while the light-switch sound still plays after turning the UV light on; Draw
        /// flickers the bloom during that time and sets this once the sound has stopped.
        /// </summary>
        bool isUltraSwitchedOn = false;
        bool isStarfishEnabled = false;

        SoundEffect menuSwoosh;
        /// <summary>
        /// Three glass-tap sounds, one picked at random when X or A is newly pressed during play.
        /// </summary>
        SoundEffect[] sfxTapGlass = new SoundEffect[3];
        
        /// <summary>
        /// Target for the background, gravel and caustics pass; it is drawn to the back buffer as
        /// one full-screen sprite afterwards.
        /// </summary>
        RenderTarget2D rTarg;
        /// <summary>
        /// Holds the entities farther back than Z -700, cleared to transparent black so only the
        /// fish and plants show when it is laid over the background.
        /// </summary>
        RenderTarget2D mirror;

        /// <summary>
        /// Drawn by hand from Draw only while the UV light is on; it is never added to Components.
        /// </summary>
        BloomComponent bloomComponent;

        ScreenShot screenShot;

        SoundEffect lightSwitch;
        SoundEffect lightSwitchOff;

        /// <summary>
        /// The playing switch-on sound; Draw polls its State to know when the flicker phase should
        /// end.
        /// </summary>
        SoundEffectInstance soundInstance;

        Blur blurComponent;
        BlurFocus blurFocus;

        LIVE liveComponent;

        Texture2D iconRotate;
        /// <summary>
        /// Rotation in radians of the network activity icon; Update lowers it by 5 per second.
        /// </summary>
        float iconRotation;

        Starfish starfish;
        Texture2D arrow;

        /// <summary>
        /// Set by the exit purchase prompt when Yes is chosen; Update reads it once, clears it and
        /// opens the marketplace or the sign-in screen.
        /// </summary>
        bool PurchaseBeforeExiting = false;
        /// <summary>
        /// Reentrancy guard shared by storageDeviceManager_DeviceSelected and LoadTank; each sets
        /// it on entry and clears it when done, and a call that finds it set does nothing.
        /// </summary>
        bool isFired = false;
        /// <summary>
        /// Stops an accepted invite in trial mode from opening the marketplace more than once.
        /// </summary>
        bool hasShownMarketplace = false;
        /// <summary>
        /// Milliseconds of play not yet counted toward the Starfish award; each full 60000 adds one
        /// minute to the current profile's total.
        /// </summary>
        float starfishAwardMilliseconds = 0f;
        /// <summary>
        /// Set once lastFrame passes 60000 ms; the trial nag in Update may only appear while this
        /// is true, and showing it clears it.
        /// </summary>
        bool show = false;
        /// <summary>
        /// Milliseconds since the last trial nag; it only grows while show is false.
        /// </summary>
        float lastFrame = 0f;
        /// <summary>
        /// Set at the end of Update when the Guide is visible during a session with something sent;
        /// the next Update reads friends' InviteSentTo flags and clears it.
        /// </summary>
        bool hasInviteSent = false;
        /// <summary>
        /// Keeps Update from opening the device prompt again every frame while no device is chosen;
        /// storageDeviceManager_DeviceSelected clears it.
        /// </summary>
        bool hasPrompted = false;

        FriendCollection friends;
        /// <summary>
        /// Position in TankSettings.TotalTimeSpent of the current gamer's record, found by gamertag
        /// each minute so the updated record can be stored back.
        /// </summary>
        int indexGamerTag;

        //LoadingScreen Vars
        private Thread backgroundThread;
        private EventWaitHandle backgroundThreadExit;
        private GraphicsDevice graphicsDevice;
        private NetworkSession networkSession;
        private IMessageDisplay messageDisplay;
        SpriteFont fontLoading;
        GameTime loadStartTime;
        /// <summary>
        /// Grows by each frame's elapsed time while the loading message shows; only its
        /// Milliseconds part is read, which makes the message alpha repeat each second.
        /// </summary>
        TimeSpan loadAnimationTimer;
        Texture2D loadingTexture;
        Texture2D fishTankText;
        /// <summary>
        /// Built by LoadingScreen and started on a new thread by LoadContent, so LoadingScreen must
        /// run first.
        /// </summary>
        ThreadStart ThreadStarter;
        FishInBag fishInLoad;
        Fish yellowTang;
        FishInBag clownFishInLoad;
        /// <summary>
        /// The four clownfish of the loading scene; they are rendered into renderTarget1 so they
        /// can be drawn twice, once upright and once as a reflection.
        /// </summary>
        Fish[] clownFish;
        /// <summary>
        /// Loading-screen target, created on first use and again whenever the device reports its
        /// contents lost.
        /// </summary>
        RenderTarget2D renderTarget1;
        /// <summary>
        /// Text shown at the bottom right while loading; storageDeviceManager_DeviceSelected
        /// changes it as it moves through settings, painted fish and tank.
        /// </summary>
        String LoadingMessage = "Loading";

        // A and A Glow for start
        Texture2D buttonA;
        Texture2D buttonAGlow;

        /// <summary>
        /// True from start-up until the first tank is loaded; while true, Update and Draw run only
        /// the loading-screen branch.
        /// </summary>
        bool loading = true;
        /// <summary>
        /// Set by LoadThreaded when all content is ready; while true, Update waits for a player and
        /// DrawLoading shows the pulsing A button instead of the message.
        /// </summary>
        bool showStart = false;

        float spin = 0f;

        /// <summary>
        /// Extra width in pixels of the start button, swung between 0 and 50 by DrawLoading;
        /// directionA records which way it is moving.
        /// </summary>
        float scaleA = 0f;
        bool directionA = true;

        private enum MenuState
        {
            MainMenu = 0,
            SendFish = 1,
            SendTank = 2,
        }

        /// <summary>
        /// Sets up the device, components, awards and event wiring; no content is loaded here,
        /// since that waits for LoadContent.
        /// </summary>
        public Main()
        {
            Trace.WriteLine("Start Time :" + DateTime.Now.TimeOfDay);

            
                //Sets graphics
                graphics = new GraphicsDeviceManager(this);
                // Relative root used by every Content.Load call and by LoadTank's fallback path to
                // the bundled tank files.
                Content.RootDirectory = "Content";
                // 1280x720 matches the size of the rTarg and mirror targets and the full-screen
                // rectangles Draw uses.
                graphics.PreferredBackBufferWidth = 1280;
                graphics.PreferredBackBufferHeight = 720;
                graphics.PreferMultiSampling = false;
                // A depth format with a stencil part is needed because Draw uses the stencil
                // buffer to limit where the caustics are drawn.
                graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

                // Created and initialized by hand rather than added to Components, and made
                // invisible, so it draws only where Draw calls it for the UV light.
                bloomComponent = new BloomComponent(this);
                bloomComponent.Settings = BloomSettings.PresetSettings[1];
                bloomComponent.Initialize();
                bloomComponent.Visible = false;
                // Required before Guide and Gamer.SignedInGamers can be used in the rest of the
                // game.
                Components.Add(new GamerServicesComponent(this));

                //Sets storagedevicemanager
                GameHelper.storageDeviceManager = new StorageDeviceManager(this);
                // Added as a component so the framework updates it each frame; the DeviceSelected
                // event it raises starts the load of saved data.
                Components.Add(GameHelper.storageDeviceManager);

                // Assigns the static Awards field and registers it in one expression.
                Components.Add(Awards = new AwardsComponent(this));


                // Order of these Add calls fixes the indexes used elsewhere: 0 Seahorses, 1
                // Lionfish, 4 Starfish and 5 Bubble Wall are read as Awards.Awards[n], so
                // inserting an award earlier in the list shifts those checks.
                Awards.Awards.Add(new Award
                {
                    Name = "Seahorses",
                    TextureAssetName = "seahorsessmall",
                    Description = "Paint a fish and save it"
                });

                Awards.Awards.Add(new Award
                {
                    Name = "Lionfish",
                    TextureAssetName = "lionfishsmall",
                    Description = "Send 1 painted fish to a friend"
                });

                // ProgressNeeded 2 means the award needs two progress steps before it unlocks, one
                // per friend the tank is sent to.
                Awards.Awards.Add(new Award
                {
                    Name = "Skulls",
                    TextureAssetName = "Skulls",
                    Description = "Send a tank to 2 friends",
                    ProgressNeeded = 2
                });

                Awards.Awards.Add(new Award
                {
                    Name = "Shark",
                    TextureAssetName= "Sharksmall",
                    Description = "Send a tank to 3 friends",
                    ProgressNeeded = 3
                });

                // 24 matches the per-minute counter in Update, which unlocks this award when a
                // profile's total reaches 1440 minutes, 24 hours of play.
                Awards.Awards.Add(new Award
                {
                    Name = "Starfish",
                    TextureAssetName = "Star",
                    Description = "24 Hours",
                    ProgressNeeded = 24

                });

                Awards.Awards.Add(new Award
                { 
                    Name = "Bubble Wall",
                    TextureAssetName = "Bubbles",
                    Description = "Catch 10 Clownfish in 20 Seconds"

                });


                // Fires once the player picks a storage device; the handler reads awards,
                // settings, the first painted fish and the first tank.
                GameHelper.storageDeviceManager.DeviceSelected += new EventHandler(storageDeviceManager_DeviceSelected);

                //Set up network stuff
                liveComponent = new LIVE(this, "ExampleSession1Z1");
                // Registered as a component, and also updated by hand from Update.
                Components.Add(liveComponent);
                // The static invite event is forwarded to the LIVE component; Update then acts on
                // liveComponent.inviteAccepted.
                NetworkSession.InviteAccepted += (sender, e) =>
                    liveComponent.InviteAccepted(this, e);

                Trace.WriteLine("Time1 :" + DateTime.Now.TimeOfDay);

                // Unlocks change the game state directly through Awards_AwardUnlocked, such as
                // unlocking fish or switching the bubble type.
                Awards.AwardUnlocked += new EventHandler<AwardUnlockedEventArgs>(Awards_AwardUnlocked);

                // Three gamertag slots by default; storageDeviceManager_DeviceSelected replaces
                // the array with the saved one when settings.xml holds one.
                TankSettings.SendTankGamerTags = new string[3];

            // Shared by the tank save/load preview and by Draw, which captures into it while the
            // preview is open.
            screenShot = new ScreenShot();
        }

        #region Menu

        /// <summary>
        /// Runs on the loader thread from LoadThreaded. It loads the menu textures and sounds,
        /// builds each top-bar button with its drop-down entries and click handlers, fills the
        /// buttons list in scroll order and constructs all dialogs. Drop-down entries sit 40 px
        /// below their button, then 35 px apart.
        /// </summary>
        public void MenuLoad()
        {
            fontSelected = Content.Load<SpriteFont>("Menu\\green");
            fontLIVE = Content.Load<SpriteFont>("Menu\\LIVE");
            menuSwoosh = Content.Load<SoundEffect>(@"Sounds\MenuSwoosh");
            controllerButtonB = Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonB");
            controllerButtonX = Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonX");
            controllerButtonA = Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonA");
            controllerButtonY = Content.Load<Texture2D>(@"Menu\Controls\xboxControllerButtonY");
            buttonBack = Content.Load<Texture2D>(@"Menu\buttonBack");
            splitter = Content.Load<Texture2D>(@"Menu\splitter");
            dropdownBackground = Content.Load<Texture2D>(@"Menu\Paint\alphaBackground");
            sfxAddFish = Content.Load<SoundEffect>(@"Sounds\dropfish2");
            sfxAddPlant[0] = Content.Load<SoundEffect>(@"Sounds\plant1");
            sfxAddPlant[1] = Content.Load<SoundEffect>(@"Sounds\plant2");
            sfxAddPlant[2] = Content.Load<SoundEffect>(@"Sounds\plant3");
            sfxNext = Content.Load<SoundEffect>(@"Sounds\dropfish1");
            sfxCantAddFish = Content.Load<SoundEffect>(@"Sounds\cantaddfish");

            about = new About(this);

            //Music
            music = new Button(this, "center", 4);
            // X positions of the buttons match the splitter positions drawn in DrawMenu, so moving
            // a button also means moving its splitter.
            music.Position = new Vector2(589, 63);
            music.Name = "Music";
            music.OnClick += new Button.FiredEvent(MusicClick);
            // DropDownWidth and DropDownHeight size the translucent panel DrawMenu draws under a
            // selected button; Music_SelectDeviceClick widens this one to fit the device name.
            music.DropDownWidth = 260;
            music.DropDownHeight = 120;
            music.Width = 110;

            // Disabled by MenuUpdate unless more than one music device is available; when
            // disabled, MenuUpdate moves the music highlight from entry 0 to 1.
            musicSelectDevice = new DropDownButton(this, "center", 0);
            musicSelectDevice.Name = "Select Device";
            musicSelectDevice.Position = new Vector2(music.Position.X, music.Position.Y + 40);
            musicSelectDevice.OnClick += new DropDownButton.FiredEvent(Music_SelectDeviceClick);
            music.ButtonList.Add(musicSelectDevice);
            // -1 means no entry is highlighted; ScrollThroughMenu sets 0 when Music becomes the
            // current button.
            music.SubButtonIndex = -1;

            // Plays the current song when music is already playing, or picks a random one
            // otherwise.
            musicRandom = new DropDownButton(this, "center", 1);
            musicRandom.Name = "Play Random";
            musicRandom.Position = new Vector2(music.Position.X, music.Position.Y + 75);
            musicRandom.OnClick += new DropDownButton.FiredEvent(Music_RandomMusicClick);
            music.ButtonList.Add(musicRandom);

            // Enabled only while music is playing, as set each frame by MenuUpdate.
            musicStop = new DropDownButton(this, "center", 2);
            musicStop.Name = "Stop Music";
            musicStop.Position = new Vector2(music.Position.X, music.Position.Y + 110);
            musicStop.OnClick += new DropDownButton.FiredEvent(Music_StopMusicClick);
            music.ButtonList.Add(musicStop);

            //Tank
            tank = new Button(this, "center", 0);
            tank.Name = "Tank";
            tank.Position = new Vector2(226, 63);
            tank.OnClick += new Button.FiredEvent(TankClick);
            tank.DropDownWidth = 200;
            tank.DropDownHeight = 295;
            // Tank is the starting button (menuButtonIndex 0), so its first entry is highlighted
            // from the start.
            tank.SubButtonIndex = 0;
            tank.Width = 92;

            // Wallpaper, Feature and Gravel step forward on A and back on X, and each writes the
            // new index into TankSettings.
            tankWallpaper = new DropDownButton(this, "center", 0);
            tankWallpaper.Name = "Wallpaper";
            tankWallpaper.Position = new Vector2(tank.Position.X, tank.Position.Y + 40);
            tankWallpaper.OnClick += new DropDownButton.FiredEvent(Tank_ChangeWallpaperClick);
            tank.ButtonList.Add(tankWallpaper);

            // Steps the rock feature; the selected feature's mask also decides where plants may
            // stand and which saved plants are hidden.
            tankRocks = new DropDownButton(this, "center", 1);
            tankRocks.Name = "Feature";
            tankRocks.Position = new Vector2(tank.Position.X, tank.Position.Y + 75);
            tankRocks.OnClick += new DropDownButton.FiredEvent(Tank_ChangeRocksClick);
            tank.ButtonList.Add(tankRocks);

            tankGravel = new DropDownButton(this, "center", 2);
            tankGravel.Name = "Gravel";
            tankGravel.Position = new Vector2(tank.Position.X, tank.Position.Y + 110);
            tankGravel.OnClick += new DropDownButton.FiredEvent(Tank_ChangeGravelClick);
            tank.ButtonList.Add(tankGravel);

            tankBubbles = new DropDownButton(this, "center", 3);
            tankBubbles.Name = "Bubbles";
            tankBubbles.Position = new Vector2(tank.Position.X, tank.Position.Y + 145);
            tankBubbles.OnClick += new DropDownButton.FiredEvent(Tank_BubblesAddOnClick);
            tank.ButtonList.Add(tankBubbles);

            // Toggles the UV light, which turns on the flickering bloom pass in Draw.
            tankLight = new DropDownButton(this, "center", 4);
            tankLight.Name = "UV Light";
            tankLight.Position = new Vector2(tank.Position.X, tank.Position.Y + 180);
            tankLight.OnClick += new DropDownButton.FiredEvent(Tank_ToggleLightClick);
            tank.ButtonList.Add(tankLight);

            // Save and Load both open the same preview dialog; its Header text tells DrawMenu
            // which hint to show.
            tankSave = new DropDownButton(this, "center", 5);
            tankSave.Name = "Save tank";
            tankSave.Position = new Vector2(tank.Position.X, tank.Position.Y + 215);
            tankSave.OnClick += new DropDownButton.FiredEvent(Tank_SaveTankClick);
            tank.ButtonList.Add(tankSave);

            tankLoad = new DropDownButton(this, "center", 6);
            tankLoad.Name = "Load tank";
            tankLoad.Position = new Vector2(tank.Position.X, tank.Position.Y + 250);
            tankLoad.OnClick += new DropDownButton.FiredEvent(Tank_LoadTankClick);
            tank.ButtonList.Add(tankLoad);

            // Last entry; MenuUpdate disables it while the tank has no feature, fish, plants or
            // bubbles, and moves the highlight off it when that happens.
            tankReset = new DropDownButton(this, "center", 7);
            tankReset.Name = "Clear tank";
            tankReset.Position = new Vector2(tank.Position.X, tank.Position.Y + 285);
            tankReset.OnClick += new DropDownButton.FiredEvent(Tank_ResetTankClick);
            tank.ButtonList.Add(tankReset);

            //Fish
            buttonFish = new Button(this, "center", 1);
            // Second in the buttons list, so menu jumps to index 1 after award unlocks or a
            // received fish land here.
            buttonFish.Name = "Fish";
            buttonFish.Position = new Vector2(315, 63);
            buttonFish.OnClick += new Button.FiredEvent(FishClick);
            buttonFish.DropDownWidth = 250;
            buttonFish.DropDownHeight = 155;
            buttonFish.Width = 81;

            fishAdd = new DropDownButton(this, "center", 0);
            fishAdd.Name = "Add Fish";
            fishAdd.Position = new Vector2(buttonFish.Position.X, buttonFish.Position.Y + 40);
            fishAdd.OnClick += new DropDownButton.FiredEvent(Fish_AddFishClick);
            buttonFish.ButtonList.Add(fishAdd);

            fishRemove = new DropDownButton(this, "center", 1);
            fishRemove.Name = "Remove Fish";
            fishRemove.Position = new Vector2(buttonFish.Position.X, buttonFish.Position.Y + 75);
            fishRemove.OnClick += new DropDownButton.FiredEvent(Fish_RemoveFishClick);
            buttonFish.ButtonList.Add(fishRemove);

            // Disabled in Update until the Starfish award (index 4) is unlocked.
            fishStarfish = new DropDownButton(this, "center", 2);
            fishStarfish.Name = "Starfish";
            fishStarfish.Position = new Vector2(buttonFish.Position.X, buttonFish.Position.Y + 110);
            fishStarfish.OnClick += new DropDownButton.FiredEvent(Fish_AddRemoveStarfishClick);
            buttonFish.ButtonList.Add(fishStarfish);

            // First A opens the paint dialog; after that A toggles its help, Y saves and X loads.
            fishPaint = new DropDownButton(this, "center", 3);
            fishPaint.Name = "Paint Fish";
            fishPaint.Position = new Vector2(buttonFish.Position.X, buttonFish.Position.Y + 145);
            fishPaint.OnClick += new DropDownButton.FiredEvent(Fish_PaintFishClick);
            buttonFish.ButtonList.Add(fishPaint);

            //Plants
            buttonPlant = new Button(this, "center", 2);
            // Add and Remove both take over the screen; Add uses a placement-then-scaling step
            // described in Plant_AddPlantClick.
            buttonPlant.Name = "Plants";
            buttonPlant.Position = new Vector2(393, 63);
            buttonPlant.OnClick += new Button.FiredEvent(PlantClick);
            buttonPlant.DropDownWidth = 260;
            buttonPlant.DropDownHeight = 85;
            buttonPlant.Width = 112;

            plantAdd = new DropDownButton(this, "center", 0);
            plantAdd.Name = "Add Plant";
            plantAdd.Position = new Vector2(buttonPlant.Position.X, buttonPlant.Position.Y + 40);
            plantAdd.OnClick += new DropDownButton.FiredEvent(Plant_AddPlantClick);
            buttonPlant.ButtonList.Add(plantAdd);

            plantRemove = new DropDownButton(this, "center", 1);
            plantRemove.Name = "Remove Plant";
            plantRemove.Position = new Vector2(buttonPlant.Position.X, buttonPlant.Position.Y + 75);
            plantRemove.OnClick += new DropDownButton.FiredEvent(Plant_RemovePlantClick);
            buttonPlant.ButtonList.Add(plantRemove);

            //Awards
            award = new Button(this, "center", 5);
            // Single entry that opens the awards dialog.
            award.Name = "Awards";
            award.Position = new Vector2(695, 63);
            award.OnClick += new Button.FiredEvent(AwardClick);
            award.DropDownWidth = 260;
            award.DropDownHeight = 50;
            award.Width = 135;

            viewAwards = new DropDownButton(this, "center", 0);
            viewAwards.Name = "View Awards";
            viewAwards.Position = new Vector2(award.Position.X, award.Position.Y + 40);
            viewAwards.OnClick += new DropDownButton.FiredEvent(Awards_ViewAward);
            award.ButtonList.Add(viewAwards);

            //LIVE
            live = new Button(this, "center", 3);
            // Both entries open the friend list dialog with a different send type.
            live.Name = "LIVE";
            live.Position = new Vector2(503, 63);
            live.OnClick += new Button.FiredEvent(LiveClick);
            live.DropDownWidth = 460;
            live.DropDownHeight = 80;
            live.Width = 88;

            liveTank = new DropDownButton(this, "center", 0);
            liveTank.Name = "Send tank to friends";
            liveTank.Position = new Vector2(live.Position.X, live.Position.Y + 40);
            liveTank.OnClick += new DropDownButton.FiredEvent(Live_SendTankClick);
            live.ButtonList.Add(liveTank);

            liveFish = new DropDownButton(this, "center", 1);
            liveFish.Name = "Send painted fish to friends";
            liveFish.Position = new Vector2(live.Position.X, live.Position.Y + 75);
            liveFish.OnClick += new DropDownButton.FiredEvent(Live_SendFishClick);
            live.ButtonList.Add(liveFish);

            //Options
            options = new Button(this, "center", 6);
            // Display Time and Bubble Sounds toggle at once on A; About opens a panel.
            options.Name = "Options";
            options.Position = new Vector2(829, 63);
            options.OnClick += new Button.FiredEvent(OptionsClick);
            options.DropDownWidth = 320;
            options.DropDownHeight = 120;
            options.Width = 138;

            optionsDisplayDateTime = new DropDownButton(this, "center", 0);
            optionsDisplayDateTime.Name = "Display Time";
            optionsDisplayDateTime.Position = new Vector2(options.Position.X, options.Position.Y + 40);
            optionsDisplayDateTime.OnClick += new DropDownButton.FiredEvent(Options_DisplayTimeClick);
            options.ButtonList.Add(optionsDisplayDateTime);

            // Starts as On to match the bubbles default; Options_BubbleSoundsClick rewrites the
            // text on each toggle.
            optionsBubbleSounds = new DropDownButton(this, "center", 1);
            optionsBubbleSounds.Name = "Bubble Sounds: On";
            optionsBubbleSounds.Position = new Vector2(options.Position.X, options.Position.Y + 75);
            optionsBubbleSounds.OnClick += new DropDownButton.FiredEvent(Options_BubbleSoundsClick);
            options.ButtonList.Add(optionsBubbleSounds);

            optionsAbout = new DropDownButton(this, "center", 2);
            optionsAbout.Name = "About";
            optionsAbout.Position = new Vector2(options.Position.X, options.Position.Y + 110);
            optionsAbout.OnClick += new DropDownButton.FiredEvent(Options_AboutClick);
            options.ButtonList.Add(optionsAbout);

            //Exit
            exit = new Button(this, "center", 7);
            // Exit has no drop-down entries, so its ButtonList stays empty and only its own click
            // handler runs.
            exit.Name = "Exit";
            exit.Position = new Vector2(966, 63);
            exit.OnClick += new Button.FiredEvent(ExitClick);
            exit.Width = 81;

            // List order is the scroll order and must match the left-to-right X positions above.
            buttons = new List<Button>();
            buttons.Add(tank);
            buttons.Add(buttonFish);
            buttons.Add(buttonPlant);
            buttons.Add(live);
            buttons.Add(music);
            buttons.Add(award);
            buttons.Add(options);
            buttons.Add(exit);

            Trace.WriteLine("AddFish Loading: " + DateTime.Now.TimeOfDay);
            // Dialogs are built last because MenuLoad runs after the scene objects in
            // LoadThreaded; all of them start closed.
            addFishMenu = new AddFish(this);
            removeFishMenu = new RemoveFish(this);
            Trace.WriteLine("AddPlant Loading: " + DateTime.Now.TimeOfDay);
            addPlantMenu = new AddPlant(this);
            removePlantMenu = new RemovePlant(this);
            addBubblesMenu = new Bubbles(this);
            paintFishMenu = new PaintFish(this);
            liveTankMenu = new LiveTank(this);
            liveFishMenu = new LiveFish(this);
            awardsMenu = new AwardsMenu(this);
            loadFriendList = new LoadFriendList(this);
            loadTankPreview = new LoadTankPreview(this);
        }

        /// <summary>
        /// Sorts entities by Z, most negative first, so Draw paints them back to front with the
        /// camera at Z 900 looking toward negative Z. Each pass of the loop finds the remaining
        /// entity with the smallest Z and moves it to a new list, an O(n²) selection sort. An empty
        /// list yields a new empty list.
        /// </summary>
        private void AlphaSort()
        {
            List<Entity> sorted = new List<Entity>();

            while (entities.Count > 0)
            {
                // Starting from the first entity; the scan below replaces it with any entity at
                // the same or a smaller Z.
                Entity furthest = entities[0];
                foreach (Entity e in entities)
                {
                    // <= means that among entities with equal Z the last one in the list is taken
                    // first, so ties come out in reverse list order.
                    if (e.Position.Z <= furthest.Position.Z)
                        furthest = e;
                }
                entities.Remove(furthest);
                sorted.Add(furthest);
            }

            // Replaces the list instance, so code holding the old entities list keeps an empty
            // list; MenuUpdate therefore passes entities in again every frame.
            entities = sorted;
        }

        private void AlphaSortPlants()
        {
            List<Plant> sorted = new List<Plant>();

            Plant furthest = plants[0];
            foreach (Plant p in plants)
            {
                if (p.Position.Z <= furthest.Position.Z)
                    furthest = p;
            }
            plants.Remove(furthest);
            sorted.Add(furthest);

            while (plants.Count > 0)
            {
                furthest = plants[0];
                foreach (Plant p in plants)
                {
                    if (p.Position.Z <= furthest.Position.Z)
                        furthest = p;
                }
                plants.Remove(furthest);
                sorted.Add(furthest);
            }

            plants = sorted;
        }

        /// <summary>
        /// Clears fish, plants, feature and bubbles by writing empty values into TankSettings and
        /// rebuilding with AfterLoad. Wallpaper, gravel, light and starfish come back from their
        /// stored TankSettings values and stay as they were.
        /// </summary>
        private void Tank_ResetTankClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    // AfterLoad sets the feature again from FeatureID, which is set to 0 below, so
                    // both agree.
                    rocks.SelectedIndex = 0;
                    fish = new List<Fish>();
                    plants = new List<Plant>();
                    bubbles.BubbleType = Bubbles.bubbleType.None;
                    TankSettings.BubbleType = 0;
                    TankSettings.FeatureID = 0;
                    TankSettings.Plants = null;
                    TankSettings.Fish = null;
                    // AfterLoad builds new fish, plant and entity lists from the null TankSettings
                    // lists, leaving the tank empty.
                    AfterLoad();
                }
            }
        }

        /// <summary>
        /// Any button opens the About panel; once it is open only A closes it, and B is handled in
        /// MenuUpdate.
        /// </summary>
        private void Options_AboutClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (about.isEnabled)
                {
                    if (button == Buttons.A)
                    {
                        menuEntrySelected = false;
                        about.isEnabled = false;
                    }
                }
                else
                {
                    about.isEnabled = !about.isEnabled;
                    menuEntrySelected = true;
                }
            }
        }

        /// <summary>
        /// Flips the bubble sound flag on A and keeps the entry's label in step with it.
        /// </summary>
        private void Options_BubbleSoundsClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    bubbles.isBubbleSoundEnabled = !bubbles.isBubbleSoundEnabled;
                    if (bubbles.isBubbleSoundEnabled)
                        optionsBubbleSounds.Name = "Bubble Sounds: On";
                    else
                        optionsBubbleSounds.Name = "Bubble Sounds: Off";
                }
            }
        }

        /// <summary>
        /// Stops music through a static Empathy call rather than the empathy instance.
        /// </summary>
        private void Music_StopMusicClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    Empathy.StopMusic();
                }
            }
        }

        /// <summary>
        /// Moves to the next music device and widens the Music drop-down to the new label: a name
        /// measuring 200 px gives a width of 230.
        /// </summary>
        private void Music_SelectDeviceClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    menuSwoosh.Play();
                    empathy.ChangeDevice();
                    musicSelectDevice.Name = "Device: " + empathy.MediaName;
                    music.DropDownWidth = (int)font.MeasureString("Device: " + empathy.MediaName).X + 30;
                }
            }
        }

        /// <summary>
        /// Repositions the starfish at random on each toggle; this handler does not check
        /// hasReceivedUpdate.
        /// </summary>
        private void Fish_AddRemoveStarfishClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (button == Buttons.A)
            {
                starfish.Random();
                isStarfishEnabled = !isStarfishEnabled;
            }
        }

        /// <summary>
        /// The first A opens the preview dialog in save mode; while it is open, A writes the
        /// current tank into the chosen slot.
        /// </summary>
        private void Tank_SaveTankClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (!loadTankPreview.isEnabled)
                {
                    if (button == Buttons.A)
                    {
                        // Later prompts and saves use GameHelper.ControllingPlayer, so the
                        // pressing player becomes the controller here.
                        GameHelper.ControllingPlayer = playerIndex;
                        loadTankPreview.Initialize(this, screenShot);
                        loadTankPreview.Header = "Save Fish Tank";
                        loadTankPreview.isEnabled = true;
                        menuEntrySelected = true;
                        displayMenu = false;
                        // Blurs the tank behind the dialog; B in MenuUpdate or DisableAllMenus
                        // turns it off.
                        blurComponent.isEnabled = true;
                    }
                }
                else
                {
                    if (button == Buttons.A)
                    {
                        // Replaces the slot's preview entry with the screenshot Draw captures each
                        // frame while this dialog is open.
                        loadTankPreview.tankPreview[loadTankPreview.iIndex] = new TankPreview();
                        loadTankPreview.tankPreview[loadTankPreview.iIndex].thumbnail = screenShot.ScreenImage;
                        // Writes settings.xml and tank file (iIndex + 1), so slot 0 becomes
                        // tank1.tnk.
                        DoSaveGame(loadTankPreview.iIndex);
                        // Thumbnail numbering follows the tank file: slot 0 gives tankThumb1.tmb
                        // next to tank1.tnk.
                        screenShot.Save("tankThumb" + (loadTankPreview.iIndex + 1) + ".tmb");
                        // needsInitialize makes the next Initialize reload the slots, so the
                        // dialog shows the new thumbnail at once.
                        loadTankPreview.needsInitialize = true;
                        loadTankPreview.Initialize(this, screenShot);
                    }
                }
            }
        }

        /// <summary>
        /// The first A opens the preview dialog in load mode; while it is open, A loads the tank
        /// from the chosen slot and refreshes the dialog.
        /// </summary>
        private void Tank_LoadTankClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (!loadTankPreview.isEnabled)
                {
                    if (button == Buttons.A)
                    {
                        GameHelper.ControllingPlayer = playerIndex;
                        loadTankPreview.Initialize(this, screenShot);
                        loadTankPreview.Header = "Load Fish Tank";
                        loadTankPreview.isEnabled = true;
                        menuEntrySelected = true;
                        displayMenu = false;
                        blurComponent.isEnabled = true;
                    }
                }
                else
                {
                    if (button == Buttons.A)
                    {
                        // LoadTank reads tank(iIndex + 1).tnk and rebuilds the scene through
                        // AfterLoad.
                        LoadTank(loadTankPreview.iIndex);
                        loadTankPreview.Initialize(this, screenShot);
                    }
                }
            }
        }

        /// <summary>
        /// Only flips the flag; it reaches disk when settings are saved.
        /// </summary>
        private void Options_DisplayTimeClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    TankSettings.DisplayTime = !TankSettings.DisplayTime;
                }
            }
        }

        private void OptionsClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        /// <summary>
        /// The first A opens the friend list to send the tank; once the list is open this handler
        /// does nothing and the dialog handles input itself.
        /// </summary>
        private void Live_SendTankClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (!loadFriendList.isEnabled)
                {
                    // Records the controlling player on any button that reaches this handler,
                    // before the A check.
                    GameHelper.ControllingPlayer = playerIndex;
                    if (button == Buttons.A)
                    {
                        // SendType tells the friend list what to send; Live_SendFishClick passes
                        // SendFish.
                        loadFriendList.Initialize(liveComponent, LoadFriendList.SendType.SendTank);
                        loadFriendList.isEnabled = true;
                        menuEntrySelected = true;
                        displayMenu = false;
                        blurComponent.isEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as Live_SendTankClick, opening the friend list to send the painted fish.
        /// </summary>
        private void Live_SendFishClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (!loadFriendList.isEnabled)
                {
                    GameHelper.ControllingPlayer = playerIndex;
                    if (button == Buttons.A)
                    {
                        loadFriendList.Initialize(liveComponent, LoadFriendList.SendType.SendFish);
                        loadFriendList.isEnabled = true;
                        menuEntrySelected = true;
                        displayMenu = false;
                        blurComponent.isEnabled = true;
                    }
                }
            }
        }

        private void UnlockFullVersion(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
                if (buttonPressed == 0)
                {
                    PurchaseBeforeExiting = true;
                }
            }
        }

        private void NeedAValidLiveAccount(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        /// <summary>
        /// The first A opens the paint dialog. While it is open, A toggles help; with help hidden,
        /// Y opens the save slot prompt and X the load prompt unless a save or load is running;
        /// with help shown, Y or X close it.
        /// </summary>
        private void Fish_PaintFishClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                GameHelper.ControllingPlayer = playerIndex;
                if (!paintFishMenu.isMenuEnabled)
                {
                    if (button == Buttons.A)
                    {
                        paintFishMenu.isMenuEnabled = true;
                        menuEntrySelected = true;
                        displayMenu = false;
                        blurComponent.isEnabled = true;
                    }
                }
                else
                {
                    if (button == Buttons.A)
                    {
                        // Runs before the help check below, so the same A press that shows help
                        // then goes to the else branch, where only Y or X act.
                        paintFishMenu.isShowingHelp = !paintFishMenu.isShowingHelp;
                    }

                    if (!paintFishMenu.isShowingHelp)
                    {
                        // Skipped while the Guide is showing, because only one Guide message box
                        // can be open at a time.
                        if (button == Buttons.Y && !paintFishMenu.isSavingLoading)
                        {
                            if (!Guide.IsVisible)
                            {
                                // Three slots with focus on the first; SaveFishMessageBoxEnd maps
                                // the chosen index to fish(index + 1).fsh.
                                Guide.BeginShowMessageBox(
                                    GameHelper.ControllingPlayer.Value,
                                    "Save your painted fish",
                                    "Select a slot to save this fish to",
                                    new string[] { "fish 1", "fish 2", "fish 3" },
                                    0,
                                    MessageBoxIcon.None,
                                    SaveFishMessageBoxEnd,
                                    null);
                            }
                        }

                        if (button == Buttons.X && !paintFishMenu.isSavingLoading)
                        {
                            if (!Guide.IsVisible)
                            {
                                Guide.BeginShowMessageBox(
                                    GameHelper.ControllingPlayer.Value,
                                    "Load your painted fish",
                                    "Select which fish to load",
                                    new string[] { "fish 1", "fish 2", "fish 3" },
                                    0,
                                    MessageBoxIcon.None,
                                    LoadFishMessageBoxEnd,
                                    null);
                            }
                        }
                    }
                    else
                    {
                        // Y or X dismisses the help overlay rather than saving or loading.
                        if (button == Buttons.Y || button == Buttons.X)
                            paintFishMenu.isShowingHelp = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the chosen slot to a file name: 0 gives fish1.fsh, 2 gives fish3.fsh. A cancelled
        /// box returns null and loads nothing.
        /// </summary>
        private void LoadFishMessageBoxEnd(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
                if (buttonPressed == 0)
                    paintFishMenu.Load("fish1.fsh");
                if (buttonPressed == 1)
                    paintFishMenu.Load("fish2.fsh");
                if (buttonPressed == 2)
                    paintFishMenu.Load("fish3.fsh");
            }
        }

        /// <summary>
        /// Any chosen slot index goes to SavePaintFish; a cancelled box saves nothing.
        /// </summary>
        private void SaveFishMessageBoxEnd(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
                SavePaintFish(buttonPressed.Value);
            }
        }

        /// <summary>
        /// Unlocks the Seahorses award for the controlling gamer, or failing that the first
        /// signed-in gamer, then saves the painted fish to fish(fileID + 1).fsh in the game
        /// container. The award step is wrapped so an error there is logged and the fish save still
        /// runs.
        /// </summary>
        private void SavePaintFish(int fileID)
        {
            // Opened to get the container path; it is disposed before paintFishMenu.Save runs,
            // which is given the full path string.
            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

            try
            {
                Trace.WriteLine("Starting to save PaintFish");
                // The loop below takes only the first signed-in gamer and breaks; with no gamer
                // signed in, no award is unlocked.
                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                {
                    // Index 0 is Seahorses, given the order in which the constructor adds the
                    // awards.
                    Awards.UnlockAward(Awards.Awards[0], Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag);
                    Awards.SaveAwardProgress(Awards.filename);
                }
                else
                {
                    foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    {
                        Awards.UnlockAward(Awards.Awards[0], gamer.Gamertag);
                        Awards.SaveAwardProgress(Awards.filename);
                        break;
                    }
                }
                Trace.WriteLine("SavePaintFish Success");
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error: " + e);
            }

            // fileID 2 gives fish3.fsh inside the container folder.
            String paintFishFilename = Path.Combine(container.Path, "fish" + (fileID + 1) + ".fsh");
            container.Dispose();
            container = null;
            Trace.WriteLine("PaintFish: " + paintFishFilename);
            paintFishMenu.Save(paintFishFilename);
        }

        private void Tank_BubblesAddOnClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    // Cycles the bubble type; values past Right wrap to None, or past Wall once
                    // award 5 has unlocked the extra type.
                    bubbles.BubbleType = bubbles.BubbleType + 1;
                    if (!Awards.Awards[5].isUnlocked)
                    {
                        if ((int)bubbles.BubbleType > (int)Bubbles.bubbleType.Right)
                            bubbles.BubbleType = Bubbles.bubbleType.None;
                    }
                    else
                    {
                        if ((int)bubbles.BubbleType > (int)Bubbles.bubbleType.Wall)
                            bubbles.BubbleType = Bubbles.bubbleType.None;
                    }
                }
            }
        }

        /// <summary>
        /// The first A opens the removal dialog with the focus blur fading to black. While it is
        /// open, A removes the plant at the dialog's target unless the dialog's Catch flag is set,
        /// and plays one of the fish dialog's splash sounds.
        /// </summary>
        private void Plant_RemovePlantClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                GameHelper.ControllingPlayer = playerIndex;
                if (!removePlantMenu.isMenuEnabled)
                {
                    if (button == Buttons.A)
                    {
                        removePlantMenu.isMenuEnabled = true;
                        menuEntrySelected = true;
                        blurFocus.isEnabled = true;
                        blurFocus.isFadingToBlack = true;
                        displayMenu = false;
                    }
                }
                else
                {
                    if (button == Buttons.A && !removePlantMenu.Catch)
                    {
                        // The remove dialog works on the plants list passed in; the entities list
                        // is passed to it every frame from MenuUpdate.
                        removePlantMenu.Remove(this, camera, plants);
                        removeFishMenu.splash[GameHelper.Random.Next(removeFishMenu.splash.Length)].Play();
                    }
                }
            }
        }

        /// <summary>
        /// First A in the open dialog starts placement. During placement, A on a green spot starts
        /// scaling, and a further A on a green spot places the plant. Trace: press 1 sets
        /// isPlacingPlant; press 2 sets isScaling; press 3 adds the plant, then the else below
        /// clears isScaling, so the next A scales again. A press on a red spot while scaling just
        /// drops back to placement.
        /// </summary>
        private void Plant_AddPlantClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                GameHelper.ControllingPlayer = playerIndex;
                if (!addPlantMenu.isMenuEnabled)
                {
                    if (button == Buttons.A)
                    {
                        addPlantMenu.isMenuEnabled = true;
                        menuEntrySelected = true;
                        // Hides the bar at once so the plant dialog has the screen.
                        hideButtonsTimer = 0;
                        displayMenu = false;
                        blurComponent.isEnabled = true;
                    }
                }
                else
                {
                    // Uses & rather than &&; all three operands are plain bools, so the result is
                    // the same.
                    if (button == Buttons.A & addPlantMenu.isPlacingPlant & addPlantMenu.isScaling)
                    {
                        // The dialog turns green when the target spot is allowed; no plant is
                        // added on any other color.
                        if (addPlantMenu.Color == Microsoft.Xna.Framework.Graphics.Color.Green)
                        {
                            Plant newPlant = new Plant(addPlantMenu.Plants[addPlantMenu.SelectedPlantIndex].Model);
                            newPlant.Scale = addPlantMenu.Plants[addPlantMenu.SelectedPlantIndex].Scale;
                            // Depth follows screen height: TargetPosition.Y 500 gives Z -750, so
                            // plants placed lower on screen sit nearer the camera and sort in
                            // front.
                            newPlant.Position = new Vector3(addPlantMenu.Position.X, addPlantMenu.Position.Y, -1250 + addPlantMenu.TargetPosition.Y);

                            // A plant at exactly the same Z and within 200 px in X of an existing
                            // one is moved 5 units toward the camera, so the two no longer tie
                            // when AlphaSort orders them.
                            foreach (Plant p in plants)
                            {
                                if (newPlant.Position.Z == p.Position.Z)
                                {
                                    if (newPlant.Position.X - p.Position.X < 200 && newPlant.Position.X - p.Position.X > -200)
                                    {
                                        newPlant.Position = new Vector3(addPlantMenu.Position.X, addPlantMenu.Position.Y, -1250 + addPlantMenu.TargetPosition.Y + 5);
                                    }
                                }
                            }

                            newPlant.AnimSpeed = 0.5f;
                            newPlant.Filename = addPlantMenu.Plants[addPlantMenu.SelectedPlantIndex].filename;
                            // The 2D anchor is offset from the target by (40, 10); Draw tests it
                            // against the feature mask to hide plants when the feature changes.
                            newPlant.Position2D = new Vector2(addPlantMenu.TargetPosition.X + 40, addPlantMenu.TargetPosition.Y + 10);
                            newPlant.isVisible = true;
                            newPlant.UpdateBB();

                            // Added to both lists, then entities is re-sorted so the plant draws
                            // in its depth order.
                            plants.Add(newPlant);
                            entities.Add(newPlant);
                            AlphaSort();
                            // Turns the blur back on behind the dialog once the plant is placed.
                            blurComponent.isEnabled = true;
                            sfxAddPlant[GameHelper.Random.Next(sfxAddPlant.Length)].Play();
                        }
                    }

                    if (button == Buttons.A & addPlantMenu.isPlacingPlant & !addPlantMenu.isScaling)
                    {
                        if (addPlantMenu.Color == Microsoft.Xna.Framework.Graphics.Color.Green)
                        {
                            addPlantMenu.isScaling = true;
                            sfxAddPlant[GameHelper.Random.Next(sfxAddPlant.Length)].Play();
                        }
                    }
                    else
                        addPlantMenu.isScaling = false;

                    // Checked last so the press that starts placement cannot also start scaling in
                    // the same call.
                    if (button == Buttons.A & !addPlantMenu.isPlacingPlant)
                    {
                        blurComponent.isEnabled = false;
                        addPlantMenu.isPlacingPlant = true;
                    }
                }
            }
        }

        /// <summary>
        /// The first A opens the fish removal dialog with the focus blur fading to black. While it
        /// is open, A removes the fish at the target unless Catch is set, plays a splash and
        /// re-allows adding once fewer than 50 fish remain.
        /// </summary>
        private void Fish_RemoveFishClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                GameHelper.ControllingPlayer = playerIndex;
                if (!removeFishMenu.isMenuEnabled)
                {
                    if (button == Buttons.A)
                    {
                        removeFishMenu.isMenuEnabled = true;
                        menuEntrySelected = true;
                        blurFocus.isEnabled = true;
                        blurFocus.isFadingToBlack = true;
                        displayMenu = false;
                    }
                }
                else
                {
                    if (button == Buttons.A && !removeFishMenu.Catch)
                    {
                        removeFishMenu.Remove(this, camera, fish);
                        removeFishMenu.splash[GameHelper.Random.Next(removeFishMenu.splash.Length)].Play();
                        if (fish.Count() < 50)
                        {
                            addFishMenu.canAddMoreFish = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first A opens the add-fish dialog. While it is open, A adds a copy of the selected
        /// fish unless the tank already holds 60, in which case the dialog is flagged full and a
        /// refusal sound plays. This handler does not check hasReceivedUpdate, so it works right
        /// after a menu jump.
        /// </summary>
        private void Fish_AddFishClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!addFishMenu.isMenuEnabled)
            {
                if (button == Buttons.A)
                {
                    addFishMenu.isMenuEnabled = true;
                    menuEntrySelected = true;
                    blurComponent.isEnabled = true;
                    displayMenu = false;
                }
            }
            else
            {
                if (button == Buttons.A)
                {
                    if (fish.Count() < 60)
                    {
                        FishInBag selected = addFishMenu.Fish[addFishMenu.SelectedFishIndex];
                        // Depth is a random whole number from -1000 to -1, set here and drawn
                        // again for Position two lines below.
                        Fish newFish = new Fish(this, selected.Model, 0, 0, GameHelper.Random.Next(-1000, 0));
                        newFish.Scale = selected.Scale;
                        newFish.Filename = selected.Name;
                        newFish.Position = new Vector3(newFish.Position.X, newFish.Position.Y, GameHelper.Random.Next(-1000, 0));
                        newFish.MaxAngle = selected.MaxAngle;
                        newFish.MinAngle = selected.MinAngle;
                        newFish.MaxSpeed = selected.MaxSpeed;
                        newFish.MaxDistance = selected.MaxDistance;
                        // Sets explicit height limits for this one fish name, the same override
                        // AfterLoad applies to loaded fish.
                        if (newFish.Filename == "mollyX")
                        {
                            newFish.MaxHeight = 100;
                            newFish.MinHeight = 300;
                        }
                        // Called after every limit above is set, so the start position is worked
                        // out from them.
                        newFish.SetupStartPos();

                        // | binds tighter than &&, so this reads as trial mode and any one of the
                        // three names. In trial mode those fish are not added; the marketplace or
                        // sign-in screen opens instead.
                        if (Guide.IsTrialMode && newFish.Filename == "Paintfish" | newFish.Filename == "queenfish" | newFish.Filename == "blue&yellow")
                        {
                            // With no gamer signed in on the controlling pad, nothing is shown and
                            // no fish is added.
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {
                                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                                {
                                    if (!Guide.IsVisible) Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                                }
                                else
                                {
                                    if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                                }
                            }
                        }
                        else
                        {
                            // Added to both lists and sorted so the new fish draws at its depth.
                            fish.Add(newFish);
                            entities.Add(newFish);
                            sfxAddFish.Play();
                            AlphaSort();
                        }
                    }
                    else
                    {
                        addFishMenu.canAddMoreFish = false;
                        sfxCantAddFish.Play();
                    }
                }
            }
        }

        /// <summary>
        /// A moves to the next feature and X to the previous; the swoosh plays for any button that
        /// reaches the handler, and the new index is stored for saving.
        /// </summary>
        private void Tank_ChangeRocksClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A) rocks.SelectedIndex += 1;
                if (button == Buttons.X) rocks.SelectedIndex -= 1;
                menuSwoosh.Play();
                TankSettings.FeatureID = rocks.SelectedIndex;
            }
        }

        private void Tank_ToggleLightClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    ToggleLight();
                }
            }
        }

        /// <summary>
        /// Flips the light, records it in TankSettings and restarts the flicker phase by clearing
        /// isUltraSwitchedOn.
        /// </summary>
        private void ToggleLight()
        {
            // Always flips and plays a sound, where SetLight below is a no-op when the state
            // already matches.
            isUltraVioletLightEnabled = !isUltraVioletLightEnabled;
            TankSettings.isUltraVioletLightOn = isUltraVioletLightEnabled;
            isUltraSwitchedOn = false;
            // Only the switch-on sound instance is kept, because Draw ends the flicker by watching
            // that sound finish.
            if (isUltraVioletLightEnabled)
                soundInstance = lightSwitch.Play();
            else
                lightSwitchOff.Play();
        }

        /// <summary>
        /// Sets the light to a given state, as AfterLoad needs when restoring a tank; the switch
        /// sound and flicker restart only when the state actually changes.
        /// </summary>
        private void SetLight(bool on)
        {
            if (on != isUltraVioletLightEnabled)
            {
                isUltraVioletLightEnabled = on;
                TankSettings.isUltraVioletLightOn = isUltraVioletLightEnabled;
                isUltraSwitchedOn = false;
                if (isUltraVioletLightEnabled)
                    soundInstance = lightSwitch.Play();
                else
                    lightSwitchOff.Play();
            }
        }

        /// <summary>
        /// A moves to the next wallpaper and X to the previous; the swoosh plays for any button
        /// that reaches the handler.
        /// </summary>
        private void Tank_ChangeWallpaperClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A) background.SelectedIndex += 1;
                if (button == Buttons.X) background.SelectedIndex -= 1;
                menuSwoosh.Play();
                TankSettings.WallpaperID = background.SelectedIndex;
            }
        }

        /// <summary>
        /// A moves to the next gravel and X to the previous; the new index is stored for saving.
        /// </summary>
        private void Tank_ChangeGravelClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A) gravel.SelectedIndex += 1;
                if (button == Buttons.X) gravel.SelectedIndex -= 1;
                menuSwoosh.Play();
                TankSettings.GravelID = gravel.SelectedIndex;
            }
        }

        /// <summary>
        /// When the MediaPlayer is already playing, empathy.Play runs; otherwise a random song
        /// starts.
        /// </summary>
        private void Music_RandomMusicClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                if (button == Buttons.A)
                {
                    if (MediaPlayer.State == MediaState.Playing)
                        empathy.Play();
                    else
                        empathy.PlayRandomSong();
                }
            }
        }

        private void MusicClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        private void TankClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        private void FishClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        private void PlantClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        private void AwardClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        /// <summary>
        /// Opens the awards dialog on A with the blur behind it; it stays open until B is pressed
        /// in MenuUpdate.
        /// </summary>
        private void Awards_ViewAward(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!awardsMenu.isEnabled)
            {
                if (button == Buttons.A)
                {
                    awardsMenu.isEnabled = true;
                    menuEntrySelected = true;
                    blurComponent.isEnabled = true;
                }
            }
        }

        private void LiveClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
        }

        /// <summary>
        /// Checks A through inputState rather than the button argument. In trial mode it asks about
        /// buying before leaving, with focus on No; otherwise it asks to confirm the exit, with
        /// focus on Yes.
        /// </summary>
        private void ExitClick(object sender, Buttons button, PlayerIndex playerIndex)
        {
            if (!hasReceivedUpdate)
            {
                GameHelper.ControllingPlayer = playerIndex;
                if (inputState.IsNewButtonPress(Buttons.A))
                {
                    if (Guide.IsTrialMode)
                    {
                        if (!Guide.IsVisible)
                        {
                            Guide.BeginShowMessageBox(
                                GameHelper.ControllingPlayer.Value,
                                "Purchase Full Version",
                                "Would you like to purchase the full version before exiting?",
                                new string[] { "Yes", "No" },
                                1,
                                MessageBoxIcon.None,
                                AreYouSurePurchase,
                                null);
                        }
                    }
                    else
                    {
                        if (!Guide.IsVisible)
                        {
                            Guide.BeginShowMessageBox(
                                GameHelper.ControllingPlayer.Value,
                                "Return to Dashboard",
                                "Are you sure you want to exit?",
                                new string[] { "Yes", "No" },
                                0,
                                MessageBoxIcon.None,
                                AreYouSure,
                                null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exits only on the first button, Yes; No or a cancelled box keeps the game running.
        /// </summary>
        private void AreYouSure(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
                if (buttonPressed == 0)
                    Exit();
            }
        }

        /// <summary>
        /// Yes marks PurchaseBeforeExiting so Update opens the marketplace and the game keeps
        /// running; No exits; a cancelled box does nothing.
        /// </summary>
        private void AreYouSurePurchase(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
                if (buttonPressed == 0)
                {
                    PurchaseBeforeExiting = true;
                }
                if (buttonPressed == 1)
                {
                    Exit();
                }
            }
        }

        /// <summary>
        /// Closes every dialog, clears its Guide and marketplace flags, removes blur and restores
        /// the full bar. The buttons are updated once at the end so their highlight matches
        /// menuButtonIndex on this frame, which the menu jumps after award unlocks and received
        /// fish rely on.
        /// </summary>
        private void DisableAllMenus()
        {
            addPlantMenu.isMenuEnabled = false;
            awardsMenu.isEnabled = false;
            removeFishMenu.isMenuEnabled = false;
            removePlantMenu.isMenuEnabled = false;
            addPlantMenu.isPlacingPlant = false;
            addPlantMenu.isScaling = false;
            paintFishMenu.isMenuEnabled = false;
            liveTankMenu.isMenuEnabled = false;
            about.isEnabled = false;
            menuEntrySelected = false;
            // Resetting these lets the LIVE dialogs show the Guide and marketplace again the next
            // time they open.
            liveFishMenu.haveShownGuide = false;
            liveFishMenu.haveShownMarketplace = false;
            liveTankMenu.haveShownGuide = false;
            liveTankMenu.haveShownMarketplace = false;
            loadFriendList.isEnabled = false;
            blurComponent.isEnabled = false;
            blurFocus.isFadingToBlack = false;
            loadFriendList.isEnabled = false;
            displayMenu = true;
            showButtons = true;

            if (showButtons)
            {
                foreach (Button button in buttons)
                {
                    button.Update(menuButtonIndex, inputState, ref hideButtonsTimer);
                }
            }
        }

        /// <summary>
        /// Runs once per active frame before input is sampled. It keeps the enabled state of Clear
        /// tank, Select Device and Stop Music current, runs the hide timer, handles Y for the
        /// marketplace, B for closing dialogs, bar navigation when no dialog is open, and then
        /// updates the buttons and every dialog.
        /// </summary>
        public void MenuUpdate(GameTime gameTime)
        {
            // Clear tank is enabled only when there is something to clear: a feature above 0, any
            // fish or plant, or bubbles.
            if (rocks.SelectedIndex > 0 | fish.Count > 0 | plants.Count > 0 | bubbles.BubbleType != Bubbles.bubbleType.None)
                tankReset.isEnabled = true;
            else
                tankReset.isEnabled = false;

            // A highlighted entry that has just been disabled is deselected and the highlight
            // moves down by one.
            if (!tankReset.isEnabled)
            {
                if (tankReset.isSelected)
                {
                    tankReset.isSelected = false;
                    ScrollThroughSubMenu(1);
                }
            }

            if (empathy.NumAvailableDevices > 1)
                musicSelectDevice.isEnabled = true;
            else
                musicSelectDevice.isEnabled = false;

            musicStop.isEnabled = empathy.isMusicPlaying;
            if (!musicStop.isEnabled)
            {
                if (musicStop.isSelected)
                {
                    musicStop.isSelected = false;
                    ScrollThroughSubMenu(1);
                }
            }

            // Entry 0 is Select Device; with fewer than two devices it is disabled, so the
            // highlight moves to Play Random.
            if (music.SubButtonIndex == 0)
            {
                if (empathy.NumAvailableDevices < 2)
                {
                    music.SubButtonIndex = 1;
                }
            }

            // At 60 frames per second about 0.0167 is taken off each frame, so the default 5
            // seconds runs out after about 300 frames.
            hideButtonsTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (hideButtonsTimer < 0)
            {
                hideButtonsTimer = 0;
                showButtons = false;
            }

            // Pads 0 to 3 are checked separately, and the pad that presses Y becomes the
            // controlling player. Skipped while painting, where Y means save.
            for (int i = 0; i < 4; i++)
            {
                if (!paintFishMenu.isMenuEnabled)
                {
                    if (inputState.IsNewButtonPress(Buttons.Y, (PlayerIndex)i))
                    {
                        GameHelper.ControllingPlayer = (PlayerIndex)i;
                        if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                        {
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                            {
                                if (!Guide.IsVisible) Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                            }
                            else
                            {
                                if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                            }
                        }
                        else
                        {
                            if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                        }
                    }
                }
            }

            // B backs out one level. With a dialog open, it steps back from plant placement to the
            // plant list, or otherwise closes the plant dialog; with nothing open it hides the
            // bar. Every other open dialog is then closed by the checks below.
            if (inputState.IsNewButtonPress(Buttons.B))
            {
                // menuEntrySelected is true whenever a dialog was opened from the bar.
                if (menuEntrySelected)
                {
                    if (addPlantMenu.isPlacingPlant)
                    {
                        addPlantMenu.isPlacingPlant = false;
                        blurComponent.isEnabled = true;
                    }
                    else
                    {
                        addPlantMenu.isMenuEnabled = false;
                        blurComponent.isEnabled = false;
                        menuEntrySelected = false;
                        displayMenu = true;
                    }
                }
                else
                {
                    hideButtonsTimer = 0;
                    showButtons = false;
                }

                // Each open dialog is closed independently, so one B press closes all of them if
                // several are open.
                if (loadTankPreview.isEnabled)
                {
                    loadTankPreview.isEnabled = false;
                    displayMenu = true;
                    blurComponent.isEnabled = false;
                }
                if (loadFriendList.isEnabled)
                {
                    loadFriendList.isEnabled = false;
                    displayMenu = true;
                    blurComponent.isEnabled = false;
                }
                if (awardsMenu.isEnabled)
                {
                    awardsMenu.isEnabled = false;
                    blurComponent.isEnabled = false;
                }
                if (addFishMenu.isMenuEnabled)
                {
                    addFishMenu.isMenuEnabled = false;
                    blurComponent.isEnabled = false;
                    displayMenu = true;
                }
                if (removeFishMenu.isMenuEnabled)
                {
                    removeFishMenu.isMenuEnabled = false;
                    blurFocus.isFadingToBlack = false;
                    displayMenu = true;
                }
                if (removePlantMenu.isMenuEnabled)
                {
                    removePlantMenu.isMenuEnabled = false;
                    blurFocus.isFadingToBlack = false;
                    displayMenu = true;
                }
                if (paintFishMenu.isMenuEnabled)
                {
                    paintFishMenu.isMenuEnabled = false;
                    displayMenu = true;
                    blurComponent.isEnabled = false;
                    paintFishMenu.isShowingHelp = false;
                }
                if (liveTankMenu.isMenuEnabled)
                {
                    liveTankMenu.isMenuEnabled = false;
                }
                if (liveFishMenu.isMenuEnabled)
                {
                    liveFishMenu.isMenuEnabled = false;
                }
                if (about.isEnabled)
                {
                    about.isEnabled = false;
                }
            }

            // Once the Guide has closed, the LIVE tank dialog closes itself when the player did
            // not sign in to LIVE, when the marketplace was shown but the game is still a trial,
            // or when a friend was picked.
            if (liveTankMenu.isMenuEnabled)
            {
                if (!Guide.IsVisible)
                {
                    if (liveTankMenu.haveShownGuide && !liveTankMenu.isHosting)
                    {
                        // No gamer on the controlling pad counts the same as not being signed in
                        // to LIVE.
                        if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                        {
                            if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                            {
                                liveTankMenu.isMenuEnabled = false;
                                menuEntrySelected = false;
                                liveTankMenu.haveShownGuide = false;
                            }
                        }
                        else
                        {
                            liveTankMenu.isMenuEnabled = false;
                            menuEntrySelected = false;
                            liveTankMenu.haveShownGuide = false;
                        }
                    }

                    if (liveTankMenu.haveShownMarketplace && !liveTankMenu.isHosting)
                    {
                        if (Guide.IsTrialMode)
                        {
                            liveTankMenu.isMenuEnabled = false;
                            menuEntrySelected = false;
                            liveTankMenu.haveShownMarketplace = false;
                        }
                    }

                    if (liveTankMenu.selectFriend)
                    {
                        liveTankMenu.selectFriend = false;
                        liveTankMenu.isMenuEnabled = false;
                        menuEntrySelected = false;
                    }
                }
            }

            // The same checks for the LIVE fish dialog.
            if (liveFishMenu.isMenuEnabled)
            {
                if (!Guide.IsVisible)
                {
                    if (liveFishMenu.haveShownGuide && !liveFishMenu.isHosting)
                    {
                        if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                        {
                            if (!Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                            {
                                liveFishMenu.isMenuEnabled = false;
                                menuEntrySelected = false;
                                liveFishMenu.haveShownGuide = false;
                            }
                        }
                        else
                        {
                            liveFishMenu.isMenuEnabled = false;
                            menuEntrySelected = false;
                            liveFishMenu.haveShownGuide = false;
                        }
                    }

                    if (liveFishMenu.haveShownMarketplace && !liveFishMenu.isHosting)
                    {
                        if (Guide.IsTrialMode)
                        {
                            liveFishMenu.isMenuEnabled = false;
                            menuEntrySelected = false;
                            liveFishMenu.haveShownMarketplace = false;
                        }
                    }

                    if (liveFishMenu.selectFriend)
                    {
                        liveFishMenu.selectFriend = false;
                        liveFishMenu.isMenuEnabled = false;
                        menuEntrySelected = false;
                    }
                }
            }

            // Left and right move between top-bar buttons; up and down move within the drop-down;
            // none of this happens while a dialog is open.
            if (!menuEntrySelected)
            {
                for (int i = 0; i < 4; i++)
                {
                    // Counts only the frame the stick crosses 0.7 to either side, so holding the
                    // stick moves one step, not one step per frame.
                    if (inputState.CurrentGamePadStates[i].ThumbSticks.Left.X < -0.7f && inputState.LastGamePadStates[i].ThumbSticks.Left.X > -0.7f)
                    {
                        ScrollThroughMenu(-1);
                    }
                    if (inputState.CurrentGamePadStates[i].ThumbSticks.Left.X > 0.7f && inputState.LastGamePadStates[i].ThumbSticks.Left.X < 0.7f)
                    {
                        ScrollThroughMenu(1);
                    }
                }

                if (inputState.IsNewButtonPress(Buttons.DPadLeft)) ScrollThroughMenu(-1);
                if (inputState.IsNewButtonPress(Buttons.DPadRight)) ScrollThroughMenu(1);
                if (inputState.IsNewButtonPress(Buttons.LeftThumbstickUp)) ScrollThroughSubMenu(-1);
                if (inputState.IsNewButtonPress(Buttons.LeftThumbstickDown)) ScrollThroughSubMenu(1);
                if (inputState.IsNewButtonPress(Buttons.DPadUp)) ScrollThroughSubMenu(-1);
                if (inputState.IsNewButtonPress(Buttons.DPadDown)) ScrollThroughSubMenu(1);
            }

            // Buttons are updated only while the bar is visible; hideButtonsTimer goes in by ref
            // so a button can change it.
            if (showButtons)
            {
                foreach (Button button in buttons)
                {
                    button.Update(menuButtonIndex, inputState, ref hideButtonsTimer);
                }
            }

            // Every dialog is updated every frame, open or not. The fish, plant and entity lists
            // go in on each call because AlphaSort and AfterLoad replace them with new instances.
            addFishMenu.Update(gameTime, inputState);
            removeFishMenu.Update(gameTime, inputState, fish, this, camera, entities);
            addPlantMenu.Update(this, gameTime, inputState, camera, plants);
            removePlantMenu.Update(gameTime, inputState, plants, this, camera, entities);
            loadFriendList.Update(gameTime, inputState, fish, plants, bubbles, paintFishMenu.paintTexture);
            loadTankPreview.Update(inputState, screenShot);
            paintFishMenu.Update(gameTime, inputState);
        }

        /// <summary>
        /// Moves to the next or previous top-bar button with wraparound, closes the add dialogs,
        /// clears hasReceivedUpdate and shows the bar for another 5 seconds. Example: at index 0
        /// with i = -1 the index becomes -1 and wraps to 7, the Exit button.
        /// </summary>
        public void ScrollThroughMenu(int i)
        {
            addFishMenu.isMenuEnabled = false;
            addPlantMenu.isMenuEnabled = false;
            hasReceivedUpdate = false;
            menuSwoosh.Play();

            // The button being left has no highlighted entry any more.
            buttons[menuButtonIndex].SubButtonIndex = -1;
            menuButtonIndex += i;
            menuIndex = menuButtonIndex;

            if (menuButtonIndex < 0)
                menuButtonIndex = buttons.Count - 1;
            if (menuButtonIndex > buttons.Count - 1)
                menuButtonIndex = 0;

            // The new button starts at its first drop-down entry.
            buttons[menuButtonIndex].SubButtonIndex = 0;
            showButtons = true;
            hideButtonsTimer = 5f;
        }

        /// <summary>
        /// Moves the highlight within the current button's drop-down with wraparound, and skips one
        /// disabled entry. Example on Music with Select Device disabled: moving up from entry 1
        /// reaches 0, which is disabled, goes on to -1 and wraps to 2, Stop Music.
        /// </summary>
        public void ScrollThroughSubMenu(int i)
        {
            addFishMenu.isMenuEnabled = false;
            addPlantMenu.isMenuEnabled = false;
            hasReceivedUpdate = false;
            menuSwoosh.Play();

            Button current = buttons[menuButtonIndex];
            current.SubButtonIndex += i;

            if (current.SubButtonIndex < 0)
                current.SubButtonIndex = current.ButtonList.Count - 1;
            if (current.SubButtonIndex > current.ButtonList.Count - 1)
                current.SubButtonIndex = 0;

            //Skip disabled entries
            if (current.ButtonList.Count > 0)
            {
                // The Count check keeps a button without entries, such as Exit, from being indexed
                // here.
                if (!current.ButtonList[current.SubButtonIndex].isEnabled)
                    current.SubButtonIndex += i;
            }

            if (current.SubButtonIndex < 0)
                current.SubButtonIndex = current.ButtonList.Count - 1;
            if (current.SubButtonIndex > current.ButtonList.Count - 1)
                current.SubButtonIndex = 0;

            // DrawMenu reads this copy to choose its hints.
            SubMenuIndex = current.SubButtonIndex;
            showButtons = true;
            hideButtonsTimer = 5f;
        }

        /// <summary>
        /// Called inside Draw's last sprite batch. It works out the bar's fade, draws the open
        /// dialogs, then draws either the full bar with its hints or only the return hint.
        /// </summary>
        public void DrawMenu(GameTime gameTime)
        {
            if (hideButtonsTimer == 0)
            {
                if (isFading)
                {
                    // Falls by 4 per second: after 0.25 s fadeTime is 2 and the alpha 170, and it
                    // reaches 0 after 0.75 s.
                    fadeTime -= 4f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (fadeTime <= 0)
                    {
                        fadeTime = 0;
                        isFading = false;
                    }
                    fadeColor = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, (byte)(85f * fadeTime));
                    // Rewinds the fade for the next time the bar hides; isFading was cleared
                    // above, so alpha stays 0 until the bar shows again.
                    if (fadeTime == 0)
                        fadeTime = 3f;
                }
                else
                    fadeColor = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 0);
            }
            else
            {
                // While the timer is running, the bar is fully opaque and the next timeout starts
                // a new fade.
                isFading = true;
                fadeColor = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255);
            }

            // Dialogs draw only while showButtons is true, so hiding the bar also hides them.
            if (showButtons)
            {
                // The add-fish dialog gets the camera, and Enable3DDrawing first restores depth
                // testing and alpha blending, which the open sprite batch has changed.
                if (addFishMenu.isMenuEnabled)
                {
                    Enable3DDrawing();
                    addFishMenu.Draw(gameTime, spriteBatch, camera, font);
                }
                removeFishMenu.Draw(spriteBatch, font);
                removePlantMenu.Draw(spriteBatch);
                paintFishMenu.Draw(this, gameTime, spriteBatch, camera, font);
                awardsMenu.Draw(gameTime, spriteBatch, font);
                loadFriendList.Draw(gameTime, spriteBatch, font);
                loadTankPreview.Draw(this, gameTime, spriteBatch, font);
            }

            if (displayMenu)
            {
                // The bar background starts at X 229 and is stretched 150 px wider than its
                // texture to span all buttons.
                spriteBatch.Draw(buttonBack, new Rectangle(229, 60, buttonBack.Width + 150, buttonBack.Height), fadeColor);
                // Splitters sit at the same X as the buttons from Fish onward, so each marks the
                // left edge of a button.
                spriteBatch.Draw(splitter, new Rectangle(315, 60, splitter.Width, splitter.Height), fadeColor);
                spriteBatch.Draw(splitter, new Rectangle(393, 60, splitter.Width, splitter.Height), fadeColor);
                spriteBatch.Draw(splitter, new Rectangle(503, 60, splitter.Width, splitter.Height), fadeColor);
                spriteBatch.Draw(splitter, new Rectangle(589, 60, splitter.Width, splitter.Height), fadeColor);
                spriteBatch.Draw(splitter, new Rectangle(695, 60, splitter.Width, splitter.Height), fadeColor);
                spriteBatch.Draw(splitter, new Rectangle(829, 60, splitter.Width, splitter.Height), fadeColor);
                spriteBatch.Draw(splitter, new Rectangle(966, 60, splitter.Width, splitter.Height), fadeColor);

                foreach (Button button in buttons)
                {
                    if (button.isSelected)
                    {
                        // The drop-down panel starts 3 px right of and 35 px below the selected
                        // button and is sized from that button's DropDownWidth and DropDownHeight.
                        spriteBatch.Draw(dropdownBackground, new Rectangle((int)button.Position.X + 3, (int)button.Position.Y + 35, button.DropDownWidth, button.DropDownHeight), fadeColor);
                        if (button.Name == "LIVE")
                            button.Draw(spriteBatch, fadeColor, fontLIVE, fontSelected);
                        else
                            button.Draw(spriteBatch, fadeColor, font, fontSelected);
                    }
                    else
                    {
                        if (button.Name == "LIVE")
                            button.Draw(spriteBatch, fadeColor, fontLIVE, font);
                        else
                            button.Draw(spriteBatch, fadeColor, font, font);
                    }
                }

                spriteBatch.Draw(controllerButtonB, new Vector2(90, 625), new Rectangle(0, 0, controllerButtonB.Width, controllerButtonB.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(font, "hide menu", new Vector2(130, 625), fadeColor);

                // On the Tank button's first four entries, the hints show X for previous and A for
                // next.
                if (menuButtonIndex == 0)
                {
                    if (SubMenuIndex >= 0 & SubMenuIndex < 4)
                    {
                        spriteBatch.Draw(controllerButtonX, new Vector2(315, 625), new Rectangle(0, 0, controllerButtonX.Width, controllerButtonX.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(font, "previous", new Vector2(355, 625), fadeColor);
                        spriteBatch.Draw(controllerButtonA, new Vector2(510, 625), new Rectangle(0, 0, controllerButtonA.Width, controllerButtonA.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(font, "next", new Vector2(550, 625), fadeColor);
                        // The Y hint appears only in trial mode, matching the Y press in
                        // MenuUpdate that opens the marketplace.
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.Draw(controllerButtonY, new Vector2(650, 625), new Rectangle(0, 0, controllerButtonY.Width, controllerButtonY.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(font, "unlock full version", new Vector2(690, 625), fadeColor);
                        }
                    }
                    else
                    {
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.Draw(controllerButtonY, new Vector2(315, 625), new Rectangle(0, 0, controllerButtonY.Width, controllerButtonY.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(font, "unlock full version", new Vector2(355, 625), fadeColor);
                        }
                    }
                }
                else
                {
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.Draw(controllerButtonY, new Vector2(315, 625), new Rectangle(0, 0, controllerButtonY.Width, controllerButtonY.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(font, "unlock full version", new Vector2(355, 625), fadeColor);
                    }
                }
            }
            else
            {
                // While the paint help overlay is up, no hint is drawn over it.
                if (!(paintFishMenu.isMenuEnabled & paintFishMenu.isShowingHelp))
                {
                    spriteBatch.Draw(controllerButtonB, new Vector2(90, 625), new Rectangle(0, 0, controllerButtonB.Width, controllerButtonB.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, "return to menu", new Vector2(130, 625), fadeColor);

                    if (loadTankPreview.isEnabled)
                    {
                        // The Header text set by Tank_LoadTankClick or Tank_SaveTankClick decides
                        // between the load and save hints.
                        if (loadTankPreview.Header == "Load Fish Tank")
                        {
                            spriteBatch.Draw(controllerButtonA, new Vector2(395, 625), new Rectangle(0, 0, controllerButtonA.Width, controllerButtonA.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(font, "load tank", new Vector2(440, 625), fadeColor);
                        }
                        else
                        {
                            spriteBatch.Draw(controllerButtonA, new Vector2(395, 625), new Rectangle(0, 0, controllerButtonA.Width, controllerButtonA.Height), fadeColor, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
                            spriteBatch.DrawString(font, "save tank", new Vector2(440, 625), fadeColor);
                        }
                    }
                }
            }

            // Drawn outside both branches; the About panel itself decides, through its isEnabled
            // flag, whether anything shows.
            about.Draw(spriteBatch, font);
        }

        #endregion


        /// <summary>
        /// Applies the in-game effect of an award when the award component reports it unlocked. The
        /// two fish awards unlock a fish in the add-fish dialog and jump the menu to Fish &gt; Add
        /// Fish with the new fish selected; the others switch on the scenery they unlock.
        /// </summary>
        void Awards_AwardUnlocked(object sender, AwardUnlockedEventArgs e)
        {
            if (e.Award.isUnlocked)
            {
                int i = 0;

                switch (e.Award.Name)
                {
                    case "Seahorses":
                        // Blocks most handlers until the scrolls below clear it again.
                        hasReceivedUpdate = true;
                        addFishMenu.UnlockSeahorse(this);
                        // Index 1 is the Fish button, with entry 0, Add Fish, highlighted.
                        menuButtonIndex = 1;
                        buttons[menuButtonIndex].SubButtonIndex = 0;
                        DisableAllMenus();

                        i = 0;
                        // If no entry matches the name, the dialog stays closed and
                        // hasReceivedUpdate stays set until the next scroll.
                        foreach (FishInBag f in addFishMenu.Fish)
                        {
                            if (f.Name == "seahorseX")
                            {
                                addFishMenu.SelectedFishIndex = i;
                                // Scrolling from 1 to 0 and back to 1 re-selects Fish through the
                                // normal path, which clears hasReceivedUpdate and shows the bar;
                                // the swoosh plays twice.
                                ScrollThroughMenu(-1);
                                ScrollThroughMenu(1);
                                if (showButtons)
                                {
                                    foreach (Button button in buttons)
                                    {
                                        button.Update(menuButtonIndex, inputState, ref hideButtonsTimer);
                                    }
                                }
                                // Opens the add-fish dialog on the selected fish, as the first A
                                // in Fish_AddFishClick would.
                                addFishMenu.isMenuEnabled = true;
                                menuEntrySelected = true;
                                blurComponent.isEnabled = true;
                                displayMenu = false;
                                break;
                            }
                            i++;
                        }
                        break;

                    // Same sequence as Seahorses, selecting the lionfish entry.
                    case "Lionfish":
                        hasReceivedUpdate = true;
                        addFishMenu.UnlockLionFish(this);
                        menuButtonIndex = 1;
                        buttons[menuButtonIndex].SubButtonIndex = 0;
                        DisableAllMenus();

                        i = 0;
                        foreach (FishInBag f in addFishMenu.Fish)
                        {
                            if (f.Name == "lionfishX")
                            {
                                addFishMenu.SelectedFishIndex = i;
                                ScrollThroughMenu(-1);
                                ScrollThroughMenu(1);
                                if (showButtons)
                                {
                                    foreach (Button button in buttons)
                                    {
                                        button.Update(menuButtonIndex, inputState, ref hideButtonsTimer);
                                    }
                                }
                                addFishMenu.isMenuEnabled = true;
                                menuEntrySelected = true;
                                blurComponent.isEnabled = true;
                                displayMenu = false;
                                break;
                            }
                            i++;
                        }
                        break;

                    case "Skulls":
                        // Index 14 and index 9 below are the first feature and the wallpaper unlocked
                        // by these awards; the setters count them as soon as the award is unlocked.
                        rocks.SelectedIndex = 14;
                        break;

                    case "Bubble Wall":
                        // Switches the bubbles straight to the Wall type, which
                        // Tank_BubblesAddOnClick only reaches once this award is unlocked.
                        bubbles.BubbleType = Bubbles.bubbleType.Wall;
                        break;
                    
                    case "Starfish":
                        isStarfishEnabled = true;
                        break;

                    case "Shark":
                        background.SelectedIndex = 9;
                        break;

                    default:
                        break;


                }
            }
        }

        /// <summary>
        /// Runs once a storage device is chosen. It reads awards from fishTankAwards.xml, settings
        /// from settings.xml, then the first painted fish slot and tank slot 0, and ends the
        /// loading screen. isFired keeps a second call from running while one is in progress.
        /// </summary>
        void storageDeviceManager_DeviceSelected(object sender, EventArgs e)
        {
            //Loads settings/
            if (!isFired)
            {
                isFired = true;
                Trace.WriteLine("Prompt for device: " + DateTime.Now.TimeOfDay);
                // Starts with an empty play-time list so the per-minute counter in Update has a
                // list even when settings.xml is missing or cannot be read.
                TankSettings.TotalTimeSpent = new List<TimePerProfile>();
                // ControllingPlayer must already be set; Update sets it on the start screen before
                // calling PromptForDevice.
                GameHelper.storageDeviceManager.PlayerToPrompt = GameHelper.ControllingPlayer.Value;

                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");
                // The award file path is kept in Awards.filename, so later SaveAwardProgress calls
                // write back to the same file.
                string endpointFilename = Path.Combine(container.Path, "fishTankAwards.xml");

                Awards.filename = endpointFilename;
                if (File.Exists(endpointFilename))
                {
                    Trace.WriteLine("Awards Loaded");
                    Awards.LoadAwardProgress(Awards.filename);
                }
                else
                {
                    Trace.WriteLine("Unable to find awards");
                }

                // Unlocked fish must be added back to the add-fish dialog on each start; the award
                // event does not fire again for awards read from disk.
                if (Awards.Awards[0].isUnlocked)
                    addFishMenu.UnlockSeahorse(this);
                if (Awards.Awards[1].isUnlocked)
                    addFishMenu.UnlockLionFish(this);

                String settingsEndpointFilename = Path.Combine(container.Path, "settings.xml");

                if (File.Exists(settingsEndpointFilename))
                {
                    FileStream settingsStream = null;
                    try
                    {
                        LoadingMessage = "Loading your settings";

                        settingsStream = File.Open(settingsEndpointFilename, FileMode.OpenOrCreate, FileAccess.Read);
                        XmlSerializer settingsSerializer = new XmlSerializer(typeof(Settings));
                        Settings settings = (Settings)settingsSerializer.Deserialize(settingsStream);
                        settingsStream.Close();

                        TankSettings.playMusic = settings.playMusic;
                        TankSettings.DisplayTime = settings.displayTime;
                        // Saved gamertags replace the default array; a null from the file is
                        // turned back into three empty slots just below.
                        TankSettings.SendTankGamerTags = settings.SendTankGamerTags;

                        if (TankSettings.SendTankGamerTags == null)
                        {
                            TankSettings.SendTankGamerTags = new string[3];
                        }

                        if (settings.totalTimeSpent == null)
                        {
                            settings.totalTimeSpent = new List<TimePerProfile>();
                        }

                        TankSettings.TotalTimeSpent = settings.totalTimeSpent;
                        Trace.WriteLine("Start fish: " + DateTime.Now.TimeOfDay);

                    }
                    catch (Exception ex)
                    {
                        // On a read or parse error the stream is closed and the defaults set
                        // earlier stay in place.
                        if (settingsStream != null)
                            settingsStream.Close();
                        Trace.WriteLine("Error loading settings xml " + ex);
                    }
                }

                // Released before LoadTank, which opens the container again itself.
                container.Dispose();
                container = null;
                // Cleared before LoadTank because LoadTank uses the same guard and would otherwise
                // do nothing.
                isFired = false;
                
                LoadingMessage = "Loading painted fish";
                paintFishMenu.Load("fish1.fsh");

                LoadingMessage = "Loading tank";
                // Slot 0 reads tank1.tnk from the container, or the bundled copy under Content
                // when the player has none.
                LoadTank(0);
                AfterLoad();
                Trace.WriteLine("End Prompt for device: " + DateTime.Now.TimeOfDay);
                // Ends the loading screen, so the next Update and Draw take their main branches.
                loading = false;
                blurComponent.isEnabled = false;
            }
            // Lets Update prompt for a device again later if the device is lost.
            hasPrompted = false;

        }


        /// <summary>
        /// Reads tank(TankID + 1).tnk into TankSettings and rebuilds the scene with AfterLoad. The
        /// player's container is tried first, then the bundled file under Content\Save; if neither
        /// exists, AfterLoad rebuilds from the current TankSettings.
        /// </summary>
        private void LoadTank(int TankID)
        {
            if (!isFired)
            {
                isFired = true;
                
                Trace.WriteLine("LoadTank - Prompt for device: " + DateTime.Now.TimeOfDay);

                StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");


                // TankID 0 gives tank1.tnk, so slot numbers on disk start at 1.
                String endpointFilename = Path.Combine(container.Path, "tank" + (TankID + 1) + ".tnk");
                Trace.WriteLine("Loading: " + endpointFilename);
                
                if (!File.Exists(endpointFilename))
                {
                    // Fallback path to the copy of this slot shipped with the game content.
                    endpointFilename = Content.RootDirectory + @"\Save\tank" + (TankID + 1) + ".tnk";
                }


                if (File.Exists(endpointFilename))
                {
                    Trace.WriteLine("File Exists");
                    FileStream stream = File.Open(endpointFilename, FileMode.Open, FileAccess.Read);
                    // If deserializing fails, the stream is closed and TankSettings keeps its
                    // previous values.
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(TankDetails));
                        TankDetails tankDetails = (TankDetails)serializer.Deserialize(stream);

                        //Set Settings
                        TankSettings.isUltraVioletLightOn = tankDetails.isUltraVioletLightOn;
                        TankSettings.FeatureID = tankDetails.FeatureID;
                        TankSettings.WallpaperID = tankDetails.WallpaperID;
                        TankSettings.GravelID = tankDetails.GravelID;
                        TankSettings.Fish = tankDetails.Fish;
                        TankSettings.Plants = tankDetails.Plants;
                        TankSettings.isStarfishEnabled = tankDetails.isStarfishEnabled;
                        TankSettings.BubbleType = tankDetails.BubbleType;
                        stream.Close();
                    }
                    catch
                    {
                        stream.Close();
                    }
                    Trace.WriteLine("File Loaded");
                }

                container.Dispose();

                // Runs whether or not a file was read, so the scene always matches TankSettings
                // afterwards.
                AfterLoad();
                Trace.WriteLine("End Prompt for device: " + DateTime.Now.TimeOfDay);
                // Also ends the loading screen and turns off the blur, which Tank_LoadTankClick's
                // call does as well.
                loading = false;
                blurComponent.isEnabled = false;
                isFired = false;
            }
        }

        private void LoadBundledTank(int TankID)
        {
            Trace.WriteLine("LoadTank on Xbox: " + DateTime.Now.TimeOfDay);

            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");
            String endpointFilename = Content.RootDirectory + @"\Save\tank" + TankID + ".tnk"; 
            container.Dispose();
            Trace.WriteLine("Loading: " + endpointFilename);
            
            if (File.Exists(endpointFilename))
            {
                Trace.WriteLine("File Exists");
                FileStream stream = File.Open(endpointFilename, FileMode.Open, FileAccess.Read);
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TankDetails));
                    TankDetails tankDetails = (TankDetails)serializer.Deserialize(stream);
                    stream.Close();
                    Trace.WriteLine("File Loaded");

                    //Set Settings
                    TankSettings.isUltraVioletLightOn = tankDetails.isUltraVioletLightOn;
                    TankSettings.FeatureID = tankDetails.FeatureID;
                    TankSettings.WallpaperID = tankDetails.WallpaperID;
                    TankSettings.GravelID = tankDetails.GravelID;
                    TankSettings.Fish = tankDetails.Fish;
                    TankSettings.Plants = tankDetails.Plants;
                    TankSettings.isStarfishEnabled = tankDetails.isStarfishEnabled;
                    TankSettings.BubbleType = tankDetails.BubbleType;
                    AfterLoad();
                }
                catch
                {
                    stream.Close();
                }
            }
        }
        /// <summary>
        /// Turns TankSettings into the live scene: it restarts music when enabled, sets feature,
        /// wallpaper, gravel, starfish, bubbles and light, then builds new plant, fish and entity
        /// lists from the saved entries and sorts them by depth. Existing fish and plants are
        /// dropped because new lists replace the old ones.
        /// </summary>
        private void AfterLoad()
        {
            if (TankSettings.playMusic)
                empathy.Play();
            rocks.SelectedIndex = TankSettings.FeatureID;
            background.SelectedIndex = TankSettings.WallpaperID;
            gravel.SelectedIndex = TankSettings.GravelID;
            isStarfishEnabled = TankSettings.isStarfishEnabled;
            // BubbleType is saved as an int, so it is cast back to the enum here.
            bubbles.BubbleType = (Bubbles.bubbleType)TankSettings.BubbleType;
            // SetLight plays the switch sound only when the loaded state differs from the current
            // one.
            SetLight(TankSettings.isUltraVioletLightOn);

            plants = new List<Plant>();
            fish = new List<Fish>();
            entities = new List<Entity>();
            if(TankSettings.Plants != null)
            {
                foreach(SavedPlant plant in TankSettings.Plants)
                {
                    // The bag entry is built only to load the plant model under its saved name and
                    // scale.
                    PlantInBag pib = new PlantInBag(this, plant.plant, plant.scale);
                    Plant p = new Plant(pib.Model);
                    p.Scale = plant.scale;
                    p.Position = plant.position;
                    p.AnimSpeed = 0.5f;
                    p.Filename = plant.plant;
                    p.isVisible = true;
                    p.Position2D = plant.position2D;
                    p.UpdateBB();

                    plants.Add(p);
                    entities.Add(p);
                }
            }

            if (TankSettings.Fish != null)
            {
                foreach (SavedFish savedFish in TankSettings.Fish)
                {
                    // Fish models are loaded from the Fish content folder by their saved name.
                    Fish f = new Fish(this, "Fish\\" + savedFish.fish);
                    f.Position = savedFish.position;
                    f.Scale = savedFish.scale;
                    f.Filename = savedFish.fish;
                    f.MinAngle = savedFish.MinAngle;
                    f.MaxAngle = savedFish.MaxAngle;
                    f.MaxSpeed = savedFish.MaxSpeed;
                    // A saved speed of 0 becomes 15 and a saved distance of 0 becomes 200, so fish
                    // saved without these values still move.
                    if (f.MaxSpeed == 0) f.MaxSpeed = 15;
                    f.MaxDistance = savedFish.MaxDistance;
                    if (f.MaxDistance == 0) f.MaxDistance = 200;
                    // Same height override Fish_AddFishClick applies to newly added fish of this
                    // name.
                    if (f.Filename == "mollyX")
                    {
                        f.MaxHeight = 100;
                        f.MinHeight = 300;
                    }
                    f.SetupStartPos();
                    this.fish.Add(f);
                    entities.Add(f);
                }
            }
            // Sorted once after both kinds are added, so plants and fish are ordered by depth
            // together.
            AlphaSort();
            arrow = Content.Load<Texture2D>("arrow");


            // Below 50 fish the add-fish dialog allows more; Fish_AddFishClick itself refuses at
            // 60.
            if (fish.Count() < 50)
                addFishMenu.canAddMoreFish = true;
            else
                addFishMenu.canAddMoreFish = false;
            // Bubbles are reset after their type has been set above.
            bubbles.Initialize();
        }


        #region Initialization

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region LoadContent

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The camera sits at Z 900 looking toward negative Z, which is why lower Z values are
            // farther away throughout the game.
            camera = new Camera(graphics.GraphicsDevice.Viewport);
            camera.LookAt = new Vector3(0, 0, -10);
            camera.Position = new Vector3(0, 0, 900);
           
            // Created before LoadingScreen because DrawLoading uses the blur on every loading
            // frame.
            blurComponent = new Blur(this);

            Trace.WriteLine("Loading Screen Begin: " + DateTime.Now.TimeOfDay);
            // Loads the loading-screen assets on this thread and builds ThreadStarter; the loader
            // thread started below depends on it.
            LoadingScreen(this);
            Trace.WriteLine("Loading Screen End: " + DateTime.Now.TimeOfDay);
            
            // Loaded on this thread before the loader starts, so it is ready before the menu needs
            // it.
            font = Content.Load<SpriteFont>("Menu\\normalFontDropShadow");

            Thread loadThread = new Thread(ThreadStarter);
            loadThread.Name = "Loading Thread";
            // From here the loader thread runs LoadThreaded while Update and Draw show the loading
            // screen.
            loadThread.Start();

            base.LoadContent();
        }

        /// <summary>
        /// Runs on the loader thread: it loads sounds and textures, creates the scene objects,
        /// builds the menu through MenuLoad and creates the render targets. Setting showStart at
        /// the end tells Update that a player can now be chosen.
        /// </summary>
        protected void LoadThreaded()
        {
            Trace.WriteLine("Start Loading: " + DateTime.Now.TimeOfDay);
            

            menuSwoosh = Content.Load<SoundEffect>(@"Sounds\MenuSwoosh");
            lightSwitch = Content.Load<SoundEffect>(@"Sounds\SwitchOn");
            lightSwitchOff = Content.Load<SoundEffect>(@"Sounds\SwitchOff");

            iconRotate = Content.Load<Texture2D>(@"iconrotate");

            sfxTapGlass[0] = Content.Load<SoundEffect>(@"Sounds\TapGlass1");
            sfxTapGlass[1] = Content.Load<SoundEffect>(@"Sounds\TapGlass2");
            sfxTapGlass[2] = Content.Load<SoundEffect>(@"Sounds\TapGlass3");

            gravel = new Gravel(this);

            empathy = new Empathy(this);

            fish = new List<Fish>();
            plants = new List<Plant>();

            bubbles = new Bubbles(this);
            bubbleWall = new BubbleWall(this);
            background = new Background(this);
            starfish = new Starfish(this);

            Trace.WriteLine("Menu Loading: " + DateTime.Now.TimeOfDay);
            MenuLoad();

            Trace.WriteLine("Start Rocks: " + DateTime.Now.TimeOfDay);
            rocks = new Rocks(this);
            Trace.WriteLine("End Rocks: " + DateTime.Now.TimeOfDay);

            inputState = new InputState();

            lightRays = new LightRays(this);
            caustics = new Caustics(this);

            // Background target: Bgr32 has no alpha channel because the target is opaque, and
            // PreserveContents keeps what is drawn in it across the target switches in Draw.
            rTarg = new RenderTarget2D(GraphicsDevice, 1280, 720, 1, SurfaceFormat.Bgr32, GraphicsDevice.PresentationParameters.MultiSampleType, GraphicsDevice.PresentationParameters.MultiSampleQuality, RenderTargetUsage.PreserveContents);
            // Mirror target with an alpha channel, because Draw clears it to transparent and lays
            // it over the background.
            mirror = new RenderTarget2D(GraphicsDevice, 1280, 720, 1, SurfaceFormat.Color, GraphicsDevice.PresentationParameters.MultiSampleType, GraphicsDevice.PresentationParameters.MultiSampleQuality);
            blurFocus = new BlurFocus(this);


            Trace.WriteLine("End Loading: " + DateTime.Now.TimeOfDay);


            // Set last, so the start screen appears only after every object Update and Draw use
            // has been created.
            showStart = true;
            
        }
        #endregion

        #region UnloadContent

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }


        #endregion

        #region Main Update/Draw

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // While loading, only the loading scene moves; once content is ready, the game waits
            // here for a player before prompting for a storage device.
            if (loading)
            {
                camera.Update();
                UpdateLoading(gameTime);

                if (showStart)
                {
                    int i = 0;

                    // Counts the connected pads from player one to four.
                    for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                    {
                        if (GamePad.GetState(player).IsConnected)
                        {
                            i++;
                        }
                    }

                    // With exactly one pad connected, the signed-in gamer on that pad becomes the
                    // controller without a button press; if no signed-in gamer is on it, this
                    // check repeats every frame.
                    if (i == 1)
                    {
                        foreach (var signedInGamer in Gamer.SignedInGamers)
                        {
                            if (GamePad.GetState(signedInGamer.PlayerIndex).IsConnected)
                            {
                                GameHelper.ControllingPlayer = signedInGamer.PlayerIndex;
                                GameHelper.storageDeviceManager.PlayerToPrompt = GameHelper.ControllingPlayer.Value;
                                GameHelper.storageDeviceManager.PromptForDevice();
                                showStart = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With several pads, or none, the first pad pressing Start or A becomes
                        // the controller.
                        for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                        {
                            if (GamePad.GetState(player).Buttons.Start == ButtonState.Pressed || GamePad.GetState(player).Buttons.A == ButtonState.Pressed)
                            {
                                GameHelper.ControllingPlayer = player;
                                GameHelper.storageDeviceManager.PlayerToPrompt = GameHelper.ControllingPlayer.Value;
                                GameHelper.storageDeviceManager.PromptForDevice();
                                showStart = false;
                                break;
                            }
                        }
                    }
                    
                    // Gamers signed in to LIVE who may join online sessions show as being on the
                    // main menu while loading.
                    foreach (var signedInGamer in Gamer.SignedInGamers)
                    {
                        if (signedInGamer.IsSignedInToLive && signedInGamer.Privileges.AllowOnlineSessions)
                            signedInGamer.Presence.PresenceMode = GamerPresenceMode.MainMenu;
                    }
                }
            }
            else
            {
                // Nothing below runs while the window is inactive, such as when the Guide has
                // focus; only base.Update does.
                if (this.IsActive)
                {
                    // Trial nag: after the first 60 s, show is set; once total game time passes 4
                    // minutes, the marketplace or sign-in opens, show is cleared and the 60 s
                    // count starts over, so the nag comes back about once a minute.
                    if (Guide.IsTrialMode)
                    {
                        if (!show)
                        {
                            lastFrame += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            if (lastFrame > 60000)
                            {
                                show = true;
                                lastFrame = 0;
                            }
                        }

                        if (gameTime.TotalGameTime.TotalMinutes > 4 && show)
                        {
                            if (!Guide.IsVisible)
                            {
                                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                                {

                                    if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                                    {
                                        if (!Guide.IsVisible) Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                                    }

                                    else
                                    {
                                        if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                                    }
                                }
                                else
                                {
                                    if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                                }
                                show = false;
                            }
                        }

                        // Handles Yes from the exit purchase prompt on the next active frame.
                        if (PurchaseBeforeExiting)
                        {
                            PurchaseBeforeExiting = false;
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {

                                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                                {
                                    if (!Guide.IsVisible) Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                                }

                                else
                                {
                                    if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                                }
                            }
                            else
                            {
                                if (!Guide.IsVisible) Guide.ShowSignIn(1, true);
                            }
                        }
                    }

                    // Same presence rule as during loading, now marked as in game.
                    foreach (var signedInGamer in Gamer.SignedInGamers)
                    {
                        if (signedInGamer.IsSignedInToLive && signedInGamer.Privileges.AllowOnlineSessions)
                            signedInGamer.Presence.PresenceMode = GamerPresenceMode.InGame;
                    }

                    // Asks for a device again when none is set, once until
                    // storageDeviceManager_DeviceSelected clears hasPrompted.
                    if (GameHelper.storageDeviceManager.Device == null)
                    {
                        if (hasPrompted == false)
                        {
                            hasPrompted = true;
                            GameHelper.storageDeviceManager.PromptForDevice();
                        }
                    }

                    // A fish received from a friend is loaded into the paint dialog, then the menu
                    // jumps to Fish > Add Fish with the painted fish selected, as the award jumps
                    // do.
                    if (GameHelper.hasReceivedFish)
                    {
                        hasReceivedUpdate = true;
                        paintFishMenu.Load(GameHelper.receivedFish);
                        GameHelper.hasReceivedFish = false;
                        menuButtonIndex = 1;
                        buttons[menuButtonIndex].SubButtonIndex = 0;
                        DisableAllMenus();
                        int i = 0;
                        foreach (FishInBag f in addFishMenu.Fish)
                        {
                            if (f.Name == "Paintfish")
                            {
                                addFishMenu.SelectedFishIndex = i;
                                ScrollThroughMenu(-1);
                                ScrollThroughMenu(1);
                                if (showButtons)
                                {
                                    foreach (Button button in buttons)
                                    {
                                        button.Update(menuButtonIndex, inputState, ref hideButtonsTimer);
                                    }
                                }
                                addFishMenu.isMenuEnabled = true;
                                menuEntrySelected = true;
                                blurComponent.isEnabled = true;
                                displayMenu = false;
                                break;
                            }
                            i++;
                        }
                    }

                    //Update all menus
                    MenuUpdate(gameTime);

                    // Music is updated each active frame.
                    empathy.Update(gameTime);
                    // Counts play time toward the Starfish award, per gamertag, only until the
                    // award is unlocked.
                    if (!Awards.Awards[4].isUnlocked)
                    {
                        // 60000 milliseconds accumulated means one whole minute of play.
                        starfishAwardMilliseconds += gameTime.ElapsedGameTime.Milliseconds;
                        if (starfishAwardMilliseconds >= 60000)
                        {
                            // Subtracting 60000 rather than zeroing keeps the leftover
                            // milliseconds for the next minute.
                            starfishAwardMilliseconds -= 60000;
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {
                                TimePerProfile t = new TimePerProfile();
                                // Looks up the current gamer's record by gamertag.
                                for (int i = 0; i < TankSettings.TotalTimeSpent.Count; i++)
                                {
                                    if (TankSettings.TotalTimeSpent[i].GamerTag == Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag)
                                    {
                                        indexGamerTag = i;
                                        t = TankSettings.TotalTimeSpent[i];
                                        break;
                                    }
                                }

                                // A record with no gamertag means none was found, so a new one
                                // starts at 1 minute.
                                if (t.GamerTag == null)
                                {
                                    t.GamerTag = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag;
                                    t.TimeInMinutes += 1;
                                    TankSettings.TotalTimeSpent.Add(t);
                                }
                                else
                                {
                                    // Below 1439 minutes the total goes up by one and is stored
                                    // back at the index found.
                                    if (t.TimeInMinutes < 1439)
                                    {
                                        t.TimeInMinutes += 1;
                                        TankSettings.TotalTimeSpent[indexGamerTag] = t;
                                        Trace.WriteLine("24Hr: " + t.GamerTag + " Time: " + t.TimeInMinutes);
                                    }
                                    else
                                    {
                                        // 1439 plus this minute makes 1440, 24 hours, which
                                        // unlocks the award; if the Guide is showing, the unlock
                                        // waits for a later minute.
                                        t.TimeInMinutes += 1;
                                        Trace.WriteLine("24Hr: " + t.GamerTag + " : " + t.TimeInMinutes);
                                        if (!Guide.IsVisible)
                                        {
                                            // The container is disposed in finally so it is
                                            // released even if saving the awards fails.
                                            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");
                                            try
                                            {
                                                Awards.UnlockAward(Awards.Awards[4], Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag);
                                                Awards.SaveAwardProgress(Awards.filename);
                                            }
                                            finally
                                            {
                                                container.Dispose();
                                                container = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The Starfish toggle of the Fish menu stays greyed out until award 4 is unlocked.
                    if (Awards.Awards[4].isUnlocked)
                        fishStarfish.isEnabled = true;
                    else
                        fishStarfish.isEnabled = false;



                    // Negative, so the network icon turns counter-clockwise at 5 radians per
                    // second.
                    iconRotation -= 5f * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Keeps the screen saver off while the tank is showing.
                    if (Guide.IsScreenSaverEnabled)
                        Guide.IsScreenSaverEnabled = false;

                    // An accepted invite in trial mode opens the marketplace once for a gamer on
                    // LIVE, or the sign-in screen when no gamer is on the controlling pad;
                    // otherwise the invite is accepted.
                    if (liveComponent.inviteAccepted)
                    {
                        if (Guide.IsTrialMode && !Guide.IsVisible && !hasShownMarketplace)
                        {
                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {

                                if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].IsSignedInToLive)
                                {
                                    Guide.ShowMarketplace(GameHelper.ControllingPlayer.Value);
                                    hasShownMarketplace = true;
                                }
                                
                            }
                            else
                            {
                                Guide.ShowSignIn(1, true);
                            }
                        }
                        else
                        {
                            liveComponent.AcceptInvite(this, liveComponent.args);
                        }
                    }

                    // After something is sent and the Guide has been shown, every friend marked
                    // InviteSentTo is recorded in GameHelper.GamerDetails as waiting for a tank or
                    // a fish.
                    if (liveComponent.networkSession != null)
                    {
                        if (GameHelper.hasSentSomething)
                        {
                            GameHelper.GamerDetails = new List<GamerDetails>();

                            if (Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value] != null)
                            {
                                // hasInviteSent comes from the end of the previous Update, which
                                // sets it when the Guide was visible.
                                if (hasInviteSent == true)
                                {
                                    hasInviteSent = false;
                                    friends = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].GetFriends();
                                    for (int i = 0; i < friends.Count; i++)
                                    {
                                        if (friends[i].InviteSentTo)
                                        {
                                            Trace.WriteLine("Friend Invite");
                                            GamerDetails g = new GamerDetails();
                                            // hasSentTankToGamer decides whether the pending
                                            // invite is for a tank or a fish.
                                            if (GameHelper.hasSentTankToGamer)
                                            {
                                                g.hasReceivedInviteForTank = true;
                                                Trace.WriteLine(friends[i].Gamertag + " is waiting to get tank");
                                            }
                                            else
                                            {
                                                g.hasReceivedInviteForFish = true;
                                                Trace.WriteLine(friends[i].Gamertag + " is waiting to get fish");
                                            }
                                            g.gamerTag = friends[i].Gamertag;
                                            GameHelper.GamerDetails.Add(g);
                                            GameHelper.hasSentSomething = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A received tank has already been written into TankSettings, so AfterLoad
                    // only rebuilds the scene from it.
                    if (GameHelper.hasReceivedTank)
                    {
                        AfterLoad();
                        GameHelper.hasReceivedTank = false;
                    }

                    // Asks which slot to keep a friend's tank in; the flag is cleared as soon as
                    // the prompt opens, so it is asked once.
                    if (GameHelper.saveNetworkTank && !Guide.IsVisible)
                    {
                        Guide.BeginShowMessageBox(
                            GameHelper.ControllingPlayer.Value,
                            "Save fishtank",
                            "Select a slot to save friends tank to",
                            new string[] { "fishtank 1 (default)", "fishtank 2", "fishtank 3" },
                            0,
                            MessageBoxIcon.None,
                            SaveTankFromFriendMessageBoxEnd,
                            null);
                        GameHelper.saveNetworkTank = false;
                    }

                    // Asks which slot to keep a friend's fish in; SaveFishFromFriendMessageBoxEnd
                    // writes it.
                    if (GameHelper.saveNetworkFish && !Guide.IsVisible)
                    {
                        Guide.BeginShowMessageBox(
                            GameHelper.ControllingPlayer.Value,
                            "Save paint fish",
                            "Select a slot to save friends fish to",
                            new string[] { "fish 1 (default)", "fish 2", "fish 3" },
                            0,
                            MessageBoxIcon.None,
                            SaveFishFromFriendMessageBoxEnd,
                            null);
                        GameHelper.saveNetworkFish = false;
                    }



                    //Update all objects
                    camera.Update();
                    // Input is sampled here, after MenuUpdate has run, so the menu works from the
                    // states captured on the previous frame and the tap-glass check below sees the
                    // new ones.
                    inputState.Update();
                    lightRays.Update(gameTime);
                    caustics.Update(gameTime);

                    // The wall is passed to the bubbles before it updates itself.
                    bubbles.Update(gameTime, bubbleWall);
                    bubbleWall.Update(gameTime);

                    if (isStarfishEnabled)
                        starfish.Update(gameTime);

                    try
                    {
                        foreach (Fish f in fish)
                        {
                            // Fish react to the removal dialog's pull and target position every
                            // frame, open or not.
                            f.Update(gameTime, removeFishMenu.pullOut, removeFishMenu.RayPosition.Position);
                        }
                        foreach (Plant p in plants)
                        {
                            p.Update(gameTime, removePlantMenu.pullOut, removePlantMenu.RayPosition.Position);
                        }
                    }
                    catch { }
                    liveComponent.Update(gameTime);

                    blurFocus.Update(gameTime);

                    // Any new X or A press taps the glass, in addition to whatever the menu does
                    // with it.
                    if (inputState.IsNewButtonPress(Buttons.X) || inputState.IsNewButtonPress(Buttons.A))
                        sfxTapGlass[GameHelper.Random.Next(sfxTapGlass.Length)].Play();
                }
            }

            // Updates registered components such as the award, storage and gamer services
            // components.
            base.Update(gameTime);

            // Runs after base.Update so that a Guide opened during this frame, such as an invite
            // dialog, is seen and recorded for the next frame.
            if (liveComponent.networkSession != null)
            {
                if (GameHelper.hasSentSomething)
                {
                    if (Guide.IsVisible)
                    {
                        hasInviteSent = true;
                    }
                }
            }
        }

        private void SaveTankFromFriendMessageBoxEnd(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
            }
        }

        /// <summary>
        /// Writes the received fish into fish(index + 1).fsh; slot 0 gives fish1.fsh. Nothing is
        /// saved when the box is cancelled or no fish data is held.
        /// </summary>
        private void SaveFishFromFriendMessageBoxEnd(IAsyncResult result)
        {
            int? buttonPressed = Guide.EndShowMessageBox(result);
            if (buttonPressed.HasValue)
            {
                if (GameHelper.receivedFish != null)
                {
                    if (GameHelper.receivedFish.Count() > 0)
                    {
                        paintFishMenu.Save("fish" + (buttonPressed.Value + 1) + ".fsh", GameHelper.receivedFish);
                    }
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The loading scene replaces the whole frame until loading ends.
            if (loading)
            {
                DrawLoading(gameTime, spriteBatch);
            }
            else
            {
                try
                {
                    // The paint dialog prepares its drawing before any render target is set for
                    // this frame.
                    paintFishMenu.DrawSetup(this, spriteBatch);

                    // The plant dialog rebuilds its placement data from the selected feature's
                    // mask while it is open or right after the feature changed.
                    if (addPlantMenu.isMenuEnabled | rocks.hasChanged)
                        addPlantMenu.DrawSetup(this, spriteBatch, rocks.rocksMask[rocks.SelectedIndex]);

                    // When the feature changes, every plant whose 2D anchor falls on the new
                    // feature's mask is hidden and the others shown; the flag is cleared so this
                    // runs once per change.
                    if (rocks.hasChanged)
                    {
                        rocks.hasChanged = false;
                        foreach (Plant p in plants)
                        {
                            p.isVisible = !(addPlantMenu.Collision(p.Position2D));
                        }
                    }

                    #region Mirror for Starfish
                    // First pass: entities farther than Z -700 go into the mirror target over a
                    // transparent clear.
                    GraphicsDevice.SetRenderTarget(0, mirror);
                    GraphicsDevice.Clear(new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 0));
                    Enable3DDrawing();
                    foreach (Entity e in entities)
                    {
                        // Entities are sorted far to near, so these are drawn back to front; the
                        // rest follow in the near pass below.
                        if (e.Position.Z < -700)
                        {
                            e.Draw(camera);
                        }
                    }
                    GraphicsDevice.SetRenderTarget(0, null);
                    #endregion

                    #region Background 
                    // Second pass builds the background into rTarg: wallpaper, a starfish not on
                    // the front glass, then gravel and caustics under stencil tests.
                    GraphicsDevice.SetRenderTarget(0, rTarg);

                    // Clears color to black and the stencil buffer to 0; the depth buffer is left
                    // as it is.
                    GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, Microsoft.Xna.Framework.Graphics.Color.Black, 0, 0);

                    spriteBatch.Begin();
                    {
                        background.Draw(spriteBatch);
                    } spriteBatch.End();

                    Enable3DDrawing();
                    {
                        
                        // Only a starfish away from the front glass is drawn behind the gravel;
                        // the one on the glass is drawn after everything else.
                        if (isStarfishEnabled)
                            if (!starfish.isOnFrontGlass)
                                starfish.Draw(gameTime, camera);
                    }

                    // Stencil test for the gravel draw, with reference 1 compared GreaterEqual and
                    // Keep on pass.
                    GraphicsDevice.RenderState.StencilEnable = true;
                    GraphicsDevice.RenderState.StencilFunction = CompareFunction.GreaterEqual;
                    GraphicsDevice.RenderState.StencilPass = StencilOperation.Keep;
                    GraphicsDevice.RenderState.ReferenceStencil = 1;


                    spriteBatch.Begin();
                    gravel.Draw(spriteBatch);
                    spriteBatch.End();
                 

                    GraphicsDevice.RenderState.StencilEnable = true;
                    // Equal with reference 1 limits the caustics to pixels whose stencil value is
                    // 1; the clear above set the whole buffer to 0.
                    GraphicsDevice.RenderState.StencilFunction = CompareFunction.Equal;
                    GraphicsDevice.RenderState.ReferenceStencil = 1;
                    

                    caustics.Draw(this, spriteBatch);

                    // Turned off so no later draw in this frame is clipped by the stencil buffer.
                    GraphicsDevice.RenderState.StencilEnable = false;


                    GraphicsDevice.SetRenderTarget(0, null);

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    {
                        // Copies the composed background to the back buffer at full size.
                        spriteBatch.Draw(rTarg.GetTexture(), new Rectangle(0, 0, 1280, 720), new Rectangle(0, 0, 1280, 720), Microsoft.Xna.Framework.Graphics.Color.White);

                        bubbleWall.Draw(gameTime, spriteBatch);
                        bubbles.Draw(gameTime, spriteBatch);
                       
                        // The mirror is drawn twice, once shifted 25 px up and left at alpha 15
                        // and once in place, giving a faint second image behind the far entities.
                        spriteBatch.Draw(mirror.GetTexture(), new Rectangle(-25, -25, 1280, 720), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 15));
                        spriteBatch.Draw(mirror.GetTexture(), new Rectangle(0, 0, 1280, 720), Microsoft.Xna.Framework.Graphics.Color.White);

                        // Rocks are drawn over the far entities, so far fish and plants can pass
                        // behind the feature.
                        rocks.Draw(spriteBatch);
                    } spriteBatch.End();

                    #endregion

                    // Sprite batches change render states, so 3D drawing is re-enabled before the
                    // near entities.
                    Enable3DDrawing();
                    {
                        foreach (Entity e in entities)
                        {
                            // >= -700 is the complement of the mirror pass test, so every entity
                            // is drawn once per frame.
                            if (e.Position.Z >= -700)
                            {
                                e.Draw(camera);
                            }
                        }

                        removeFishMenu.DrawNet(spriteBatch);

                        // While the switch sound plays, bloom draws on about 40% of frames, since
                        // Next(100) < 40 holds for 40 of its 100 values, which gives a flicker;
                        // once the sound ends, bloom draws every frame.
                        if (isUltraVioletLightEnabled)
                        {


                            if (isUltraSwitchedOn)
                                bloomComponent.Draw(gameTime);
                            else
                            {
                                if (GameHelper.Random.Next(100) < 40)
                                    bloomComponent.Draw(gameTime);
                                // soundInstance is only assigned when the light is turned on, so
                                // this branch relies on ToggleLight or SetLight having run first.
                                if (soundInstance.State != SoundState.Playing)
                                    isUltraSwitchedOn = true;
                            }
                        }
                    }

                    
                    Enable3DDrawing();
                    {
                        if (isStarfishEnabled)
                            if (starfish.isOnFrontGlass)
                                starfish.Draw(gameTime, camera);
                    }

                    spriteBatch.Begin();
                    {
                        // Captures the tank at 320x180 each frame while the save/load preview is
                        // open, before the blur and menus are drawn in this frame.
                        if (loadTankPreview.isEnabled)
                            screenShot.TakeScreenshot(this, 320, 180, spriteBatch);
                        removePlantMenu.DrawArm(spriteBatch);

                        
                        // The blur component draws every frame and uses its own isEnabled flag to
                        // decide what to show.
                        blurComponent.Draw(gameTime, spriteBatch);

                        if (removePlantMenu.isMenuEnabled)
                            blurFocus.Draw(gameTime, spriteBatch, removePlantMenu.TargetPosition);


                        if (removeFishMenu.isMenuEnabled)
                            blurFocus.Draw(gameTime, spriteBatch, removeFishMenu.TargetPosition);

                        // With neither removal dialog open, the focus blur is aimed at a point off
                        // screen.
                        if (!removeFishMenu.isMenuEnabled && !removePlantMenu.isMenuEnabled)
                            blurFocus.Draw(gameTime, spriteBatch, new Vector2(-200, -200));
                        
                    } spriteBatch.End();

                    // The plant dialog draws outside the sprite batches, after the tank and blur
                    // but before the light rays and menu.
                    if (showButtons)
                    {
                        addPlantMenu.Draw(this, gameTime, spriteBatch, camera, font);
                    }

                    spriteBatch.Begin();
                    {
                        // Light rays, the music display, the menu and the network icon share one
                        // final sprite batch, so they sit above everything else.
                        lightRays.Draw(this, spriteBatch);

                        // The music display gets true while the bar is hidden.
                        empathy.Draw(spriteBatch, gameTime, !showButtons);

                        DrawMenu(gameTime);

                        // The spinning icon appears only when the network session holds more than
                        // one gamer.
                        if (liveComponent.networkSession != null)
                        {
                            if (liveComponent.networkSession.AllGamers.Count > 1)
                            {
                                spriteBatch.Draw(iconRotate, new Vector2(120, 80), 
                                    new Rectangle(0, 0, iconRotate.Width, iconRotate.Height), Microsoft.Xna.Framework.Graphics.Color.White, iconRotation, 
                                    new Vector2(iconRotate.Width / 2, iconRotate.Height / 2), 1, SpriteEffects.None, 0); 
                            }
                        }
                    }
                    
                    spriteBatch.End();
                }
                catch (Exception e)
                {
                    // A failed frame may have left a batch open; ending it here lets the next
                    // frame's Begin succeed, and if no batch was open the second exception is
                    // ignored.
                    try
                    {
                        spriteBatch.End();
                    }
                    catch { }
                    Trace.WriteLine("Draw: " + e.ToString());
                }
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Projects a world point to screen pixels: the point goes through view and projection, is
        /// divided by W, and maps from -1..1 to pixel space with Y flipped. For a 1280x720 screen,
        /// X/W = 0 and Y/W = 0 give (640, 360), and X/W = -1 with Y/W = 1 gives (0, 0).
        /// </summary>
        public static Point GetProjectPoint(Vector3 vec, Matrix viewMatrix, Matrix projMatrix, int Width, int Height)
        {
            Matrix world = Matrix.Identity;

            Matrix worldViewProjection = world * viewMatrix * projMatrix;
            Vector4 vecFinal = Vector4.Transform(vec, worldViewProjection);

            // Width / 2 is integer division, so an odd width loses half a pixel.
            return new Point((int)(((vecFinal.X / vecFinal.W + 1) * (Width / 2))),
            (int)(((1 - (vecFinal.Y / vecFinal.W)) * (Height / 2))));
        }

        /// <summary>
        /// Restores the depth test and standard alpha blending, which sprite batches change; call
        /// it after a sprite batch and before drawing 3D entities.
        /// </summary>
        public void Enable3DDrawing()
        {
            GraphicsDevice.RenderState.DepthBufferEnable = true;
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
        }

        #endregion

        #region Save/Load

        /// <summary>
        /// Copies the profile-wide values from TankSettings into the given Settings object and
        /// returns the same object; the scene itself is not included.
        /// </summary>
        public static Settings SaveInfo(Settings data)
        {
            data.playMusic = TankSettings.playMusic;
            data.displayTime = TankSettings.DisplayTime;
            data.totalTimeSpent = TankSettings.TotalTimeSpent;
            data.SendTankGamerTags = TankSettings.SendTankGamerTags;
            return data;
        }

        /// <summary>
        /// First copies the live feature, wallpaper, gravel, light and starfish state into
        /// TankSettings so they agree, then fills the given TankDetails from them and records every
        /// plant and fish with its saved fields.
        /// </summary>
        private TankDetails SaveTankInfo(TankDetails tankdetails)
        {
            TankSettings.isUltraVioletLightOn = isUltraVioletLightEnabled;
            TankSettings.FeatureID = rocks.SelectedIndex;
            TankSettings.WallpaperID = background.SelectedIndex;
            TankSettings.GravelID = gravel.SelectedIndex;
            TankSettings.isStarfishEnabled = isStarfishEnabled;

            tankdetails.isUltraVioletLightOn = TankSettings.isUltraVioletLightOn;
            tankdetails.FeatureID = TankSettings.FeatureID;
            tankdetails.GravelID = TankSettings.GravelID;
            tankdetails.WallpaperID = TankSettings.WallpaperID;
            tankdetails.isStarfishEnabled = TankSettings.isStarfishEnabled;
            // Saved as an int; AfterLoad casts it back to the enum.
            tankdetails.BubbleType = (int)bubbles.BubbleType;

            List<SavedPlant> savedPlants = new List<SavedPlant>();

            // Each plant keeps its model name, 3D position, scale and 2D anchor, everything
            // AfterLoad needs to rebuild it.
            foreach (Plant p in plants)
            {
                SavedPlant savedplant = new SavedPlant();
                savedplant.plant = p.Filename;
                savedplant.position = p.Position;
                savedplant.scale = p.Scale;
                savedplant.position2D = p.Position2D;

                savedPlants.Add(savedplant);
            }

            tankdetails.Plants = savedPlants;

            List<SavedFish> savedFish = new List<SavedFish>();

            // Each fish keeps its model name, position, scale and movement limits; MaxHeight and
            // MinHeight are not saved, since AfterLoad sets them again from the name.
            foreach (Fish f in fish)
            {

                SavedFish savedfish = new SavedFish();
                savedfish.fish = f.Filename;
                savedfish.position = f.Position;
                savedfish.scale = f.Scale;
                savedfish.MinAngle = f.MinAngle;
                savedfish.MaxAngle = f.MaxAngle;
                savedfish.MaxSpeed = f.MaxSpeed;
                savedfish.MaxDistance = f.MaxDistance;

                savedFish.Add(savedfish);
            }

            tankdetails.Fish = savedFish;

            return tankdetails;
        }

        /// <summary>
        /// Saves settings on exit only when a storage device was chosen, since SaveSettings opens a
        /// container on that device.
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            if (GameHelper.storageDeviceManager.Device != null)
            {
                SaveSettings();
            }
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Writes the TankSettings profile values to settings.xml in the game container, replacing
        /// any earlier file. Errors are logged, and the container is disposed afterwards in either
        /// case.
        /// </summary>
        public static void SaveSettings()
        { 

            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

            //Save Settings
            try
            {
                Trace.WriteLine("SaveSettings");
                Settings settings = new Settings();
                settings = SaveInfo(settings);
                String settingsEndpointFilename = Path.Combine(container.Path, "settings.xml");

                // File.Create overwrites an existing settings.xml.
                Stream settingsStream = File.Create(settingsEndpointFilename);
                XmlSerializer settingsSerializer = new XmlSerializer(typeof(Settings));
                settingsSerializer.Serialize(settingsStream, settings);
                settingsStream.Close();
                Trace.WriteLine("SaveSettings DONE");
            }
            catch (Exception e) 
            {
                Trace.WriteLine("SaveSettings Error: " + e);
            }

            // Runs after the try block, so the container is released even when writing fails.
            container.Dispose();
            container = null;
      
        }

        /// <summary>
        /// Writes settings.xml and then the current tank to tank(tankID + 1).tnk in the game
        /// container. Errors are logged and the container is disposed afterwards.
        /// </summary>
        private void DoSaveGame(int tankID)
        {
            StorageContainer container = GameHelper.storageDeviceManager.Device.OpenContainer("myFishTank");

            try
            {
                Trace.WriteLine("SaveGame " + tankID);
                Settings settings = new Settings();
                settings = SaveInfo(settings);
                settings.playMusic = TankSettings.playMusic;
                settings.displayTime = TankSettings.DisplayTime;
                settings.totalTimeSpent = TankSettings.TotalTimeSpent;
                String settingsEndpointFilename = Path.Combine(container.Path, "settings.xml");

                Stream settingsStream = File.Create(settingsEndpointFilename);
                XmlSerializer settingsSerializer = new XmlSerializer(typeof(Settings));
                settingsSerializer.Serialize(settingsStream, settings);
                settingsStream.Close();

                // Slot mapping for IDs 0 to 5: 2 gives tank3.tnk.
                if (tankID == 0)
                    settingsEndpointFilename = Path.Combine(container.Path, "tank1.tnk");

                if (tankID == 1)
                    settingsEndpointFilename = Path.Combine(container.Path, "tank2.tnk");

                if (tankID == 2)
                    settingsEndpointFilename = Path.Combine(container.Path, "tank3.tnk");

                if (tankID == 3)
                    settingsEndpointFilename = Path.Combine(container.Path, "tank4.tnk");

                if (tankID == 4)
                    settingsEndpointFilename = Path.Combine(container.Path, "tank5.tnk");

                if (tankID == 5)
                    settingsEndpointFilename = Path.Combine(container.Path, "tank6.tnk");

                settingsStream = File.Create(settingsEndpointFilename);

                TankDetails tankDetails = new TankDetails();
                // SaveTankInfo also refreshes TankSettings from the live scene before the tank is
                // written.
                tankDetails = SaveTankInfo(tankDetails);

                settingsSerializer = new XmlSerializer(typeof(TankDetails));
                settingsSerializer.Serialize(settingsStream, tankDetails);
                settingsStream.Close();
                Trace.WriteLine("SaveSuccess");
            }
            catch (Exception e) {
                Trace.WriteLine("Save Error: " + e);
            }
            container.Dispose();
            container = null;
        }
        #endregion

        #region LoadingScreen

        /// <summary>
        /// Loads the loading-screen assets and builds its scene on the main thread: a yellow tang
        /// at a fixed spot and four clownfish with staggered start positions. It ends by creating
        /// ThreadStarter, which LoadContent then starts.
        /// </summary>
        private void LoadingScreen(Main game)
        {
            
            //Load up everything for the loading screen

            loadingTexture = game.Content.Load<Texture2D>(@"blueBackground");
            fishTankText = game.Content.Load<Texture2D>(@"myFishtank");
            fishInLoad = new FishInBag(game, "YellowTangX", "Yellow Tang", 50, 10, -5, 15, 500);
            fishInLoad.MaxDistance = 500;
            fishInLoad.MaxSpeed = 300;
            
            buttonA = game.Content.Load<Texture2D>(@"myFishtankA");
            buttonAGlow = game.Content.Load<Texture2D>(@"myFishtankAGlow");

            fontLoading = game.Content.Load<SpriteFont>(@"loadingText");

            // The yellow tang is drawn directly in 3D on top of the loading screen, not through
            // the render target.
            yellowTang = new Fish(game, fishInLoad.Model, 200, -200, -100);
            yellowTang.MaxAngle = fishInLoad.MaxAngle;
            yellowTang.MinAngle = fishInLoad.MinAngle;
            yellowTang.isAlive = true;
            yellowTang.Scale = fishInLoad.Scale;
            yellowTang.Filename = fishInLoad.Name;
            // Fixed position so the fish appears at the same spot on every start.
            yellowTang.Position = new Vector3(343.0176f, 113.872894f, -660);
            yellowTang.SetupStartPos();

            clownFishInLoad = new FishInBag(game, "Clownfish", "Clown Fish", 2.3f, 15, -15, 18, 500);
            clownFishInLoad.MaxDistance = 350;
            // Four clownfish share one model from the bag entry and differ only in depth and start
            // position.
            clownFish = new Fish[4];

            clownFish[0] = new Fish(game, clownFishInLoad.Model, 200, 50, -250);
            clownFish[0].MaxAngle = clownFishInLoad.MaxAngle;
            clownFish[0].MinAngle = clownFishInLoad.MinAngle;
            clownFish[0].Scale = clownFishInLoad.Scale;
            clownFish[0].Filename = clownFishInLoad.Name;
            // Start positions are set before SetupStartPos so each fish starts from its own
            // offset.
            clownFish[0].startPosition.X = 10;
            clownFish[0].startPosition.Y = 50;
            clownFish[0].MaxDistance = 500;
            clownFish[0].SetupStartPos();

            clownFish[1] = new Fish(game, clownFishInLoad.Model, 200, 50, -200);
            clownFish[1].MaxAngle = clownFishInLoad.MaxAngle;
            clownFish[1].MinAngle = clownFishInLoad.MinAngle;
            clownFish[1].Scale = clownFishInLoad.Scale;
            clownFish[1].Filename = clownFishInLoad.Name;
            clownFish[1].startPosition.X = 70;
            clownFish[1].startPosition.Y = 100;
            clownFish[1].MaxDistance = 500;
            clownFish[1].SetupStartPos();

            clownFish[2] = new Fish(game, clownFishInLoad.Model, 200, 50, -150);
            clownFish[2].MaxAngle = clownFishInLoad.MaxAngle;
            clownFish[2].MinAngle = clownFishInLoad.MinAngle;
            clownFish[2].Scale = clownFishInLoad.Scale;
            clownFish[2].Filename = clownFishInLoad.Name;
            clownFish[2].startPosition.X = 50;
            clownFish[2].startPosition.Y = 80;
            clownFish[2].MaxDistance = 500;
            clownFish[2].SetupStartPos();

            clownFish[3] = new Fish(game, clownFishInLoad.Model, 200, 50, -100);
            clownFish[3].MaxAngle = clownFishInLoad.MaxAngle;
            clownFish[3].MinAngle = clownFishInLoad.MinAngle;
            clownFish[3].Scale = clownFishInLoad.Scale;
            clownFish[3].Filename = clownFishInLoad.Name;
            clownFish[3].startPosition.X = 100;
            clownFish[3].startPosition.Y = 60;
            clownFish[3].MaxDistance = 500;
            clownFish[3].SetupStartPos();



            ThreadStarter = delegate
            {
                // Set our affinity (so it stays on one of our slower cores)
                Thread.CurrentThread.SetProcessorAffinity(4);
                LoadThreaded();
            };

        }

        /// <summary>
        /// Moves the loading-screen fish each frame with no pull toward a removal target.
        /// </summary>
        private void UpdateLoading(GameTime gameTime)
        {
            for (int x = 0; x < clownFish.Length; x++)
            {
                clownFish[x].Update(gameTime, false, new Vector3(0,0,0));
            }
            yellowTang.Update(gameTime, false, new Vector3(0,0,0));
        }

        

        /// <summary>
        /// Draws the loading screen: the clownfish into an off-screen target, then background, the
        /// clownfish image and a dim flipped copy as a reflection, blur, the title, the yellow tang
        /// in 3D, and finally either the pulsing loading message or the start button.
        /// </summary>
        private void DrawLoading(GameTime gameTime, SpriteBatch spritebatch)
        {
            if (loading)
            {
                // Get the creation parameters of the "primary swapchain"
                PresentationParameters creationParams = GraphicsDevice.PresentationParameters;
                int width = creationParams.BackBufferWidth;
                int height = creationParams.BackBufferHeight;
                // Created on the first frame, and again whenever the device reports the target's
                // contents lost.
                if (renderTarget1 == null || renderTarget1.IsContentLost)
                {
                    renderTarget1 = new RenderTarget2D(GraphicsDevice, width, height, 1, SurfaceFormat.Color,
                        GraphicsDevice.PresentationParameters.MultiSampleType, GraphicsDevice.PresentationParameters.MultiSampleQuality,
                        RenderTargetUsage.PreserveContents);
                }

                // Clownfish are rendered into their own transparent target so their image can be
                // drawn twice below.
                GraphicsDevice.SetRenderTarget(0, renderTarget1);
                GraphicsDevice.Clear(new Microsoft.Xna.Framework.Graphics.Color(0,0,0,0));
                Enable3DDrawing();
                for (int x = 0; x < clownFish.Length; x++)
                {
                    clownFish[x].Draw(camera);
                }
                GraphicsDevice.SetRenderTarget(0, null);

                GraphicsDevice.Clear(new Microsoft.Xna.Framework.Graphics.Color(0,0,0,0));
                spritebatch.Begin();

                spriteBatch.Draw(loadingTexture, new Rectangle(0, 0, loadingTexture.Width, loadingTexture.Height), Microsoft.Xna.Framework.Graphics.Color.White);

    
                spriteBatch.Draw(renderTarget1.GetTexture(), new Rectangle(0, 0, renderTarget1.GetTexture().Width, renderTarget1.GetTexture().Height), Microsoft.Xna.Framework.Graphics.Color.White);
                // The same image squeezed into a 70 px band at Y 345, flipped vertically and drawn
                // at alpha 100, reads as a reflection.
                spriteBatch.Draw(renderTarget1.GetTexture(), new Rectangle(0, 345, 1280, 70), new Rectangle
                         (0, 0, renderTarget1.GetTexture().Width, renderTarget1.GetTexture().Height), new Microsoft.Xna.Framework.Graphics.Color(100, 100, 100, 100)
                        , 0, new Vector2(0, 0), SpriteEffects.FlipVertically, 0);
                

                // Blur is forced on for every loading frame; storageDeviceManager_DeviceSelected
                // and LoadTank turn it off when loading ends.
                blurComponent.isEnabled = true;
                blurComponent.Draw(gameTime, spriteBatch);



                spriteBatch.Draw(fishTankText, new Rectangle(0, 0, loadingTexture.Width, loadingTexture.Height), Microsoft.Xna.Framework.Graphics.Color.White);

                

                // The batch is ended so the yellow tang can be drawn in 3D, then a new batch is
                // opened for the text.
                spritebatch.End();
                Enable3DDrawing();

                yellowTang.Draw(camera);
                spritebatch.Begin();

                
                if (!showStart)
                {
                    Vector2 stringSize = fontLoading.MeasureString(LoadingMessage);
                    Vector2 textPosition = new Vector2(1150 - stringSize.X, 630);

                    loadAnimationTimer += gameTime.ElapsedGameTime;

                    // Alpha is 150 plus a tenth of the timer's millisecond part: at 500 ms it is
                    // 200, and it drops back to 150 each new second, which gives the pulse.
                    Microsoft.Xna.Framework.Graphics.Color trans = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, (byte)(150 + loadAnimationTimer.Milliseconds * 0.1f));
                    
                    spriteBatch.DrawString(fontLoading, LoadingMessage, textPosition, trans);
                }
                else
                {
                    spin += 0.0025f * gameTime.ElapsedGameTime.Milliseconds;

                    // Width changes by 0.05 px per millisecond, about 0.8 px per 16 ms frame,
                    // turning at 50 and at 0, so each swing takes about one second.
                    if (directionA)
                        scaleA += 0.05f * gameTime.ElapsedGameTime.Milliseconds;
                    else
                        scaleA -= 0.05f * gameTime.ElapsedGameTime.Milliseconds;

                    if (scaleA > 50f) directionA = false;
                    if (scaleA < 0) directionA = true;
                    // The origin (256, 32) sets the point about which the button is placed at
                    // (650, 500).
                    spritebatch.Draw(buttonA, new Rectangle(650, 500, buttonA.Width + (int)scaleA, buttonA.Height), new Rectangle(0, 0, buttonA.Width, buttonA.Height), Microsoft.Xna.Framework.Graphics.Color.White, 0f, new Vector2(256, 32), SpriteEffects.None, 0);
                }



                spritebatch.End();
            }


        }

        private void BackgroundWorkerThread()
        {
            // To avoid jittering, we need to maintain a consistent rate at which
            // we call Update and Draw. Keep track of the time of our last update.
            long lastTime = Stopwatch.GetTimestamp();

            while (!backgroundThreadExit.WaitOne(33, false))
            {
                // Make up a GameTime value to pass to our Draw call. This won't be
                // perfectly accurate due to threading jitter, but should be more
                // than good enough for visualizing a loading progress display.
                GameTime gameTime = GetGameTime(ref lastTime);

                // Tell our loading screen to go draw itself.
                DrawLoadAnimation(gameTime);

                // Update the network session, to send and receive packets, as long as
                // the asynchronous load process is still busy doing its own work.
                UpdateNetworkSession();
            }
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            // Work out how much time has passed since the previous iteration.
            long currentTime = Stopwatch.GetTimestamp();
            long timeDelta = currentTime - lastTime;
            lastTime = currentTime;

            // Convert the timer resolution to TimeSpan resolution.
            TimeSpan elapsedTime = TimeSpan.FromTicks(timeDelta * TimeSpan.TicksPerSecond / Stopwatch.Frequency);
            return new GameTime(loadStartTime.TotalRealTime + elapsedTime, elapsedTime,
                                loadStartTime.TotalGameTime + elapsedTime, elapsedTime);
        }

        private void DrawLoadAnimation(GameTime gameTime)
        {
            // If the graphics device is lost or reset while we are trying to draw,
            // we must give up and let the device be recovered before trying again.
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;

            try
            {
                // Clear the back buffer.
                graphicsDevice.Clear(Microsoft.Xna.Framework.Graphics.Color.Black);

                // Draw the loading screen.
                Draw(gameTime);

                // If there is a message display, update and display it.
                if (messageDisplay != null)
                {
                    messageDisplay.Update(gameTime);
                    messageDisplay.Draw(gameTime);
                }

                // Make the animation visible.
                graphicsDevice.Present();
            }
            catch
            {
                // If anything went wrong (for instance the graphics device was lost
                // or reset) we don't have any way to sensibly handle the exception
                // from this method. Our best option is to give up and hope that
                // everything works out better next time we are called.
                graphicsDevice = null;
            }
        }

        private void UpdateNetworkSession()
        {
            if (networkSession == null || networkSession.SessionState == NetworkSessionState.Ended)
                return;

            try
            {
                networkSession.Update();
            }
            catch
            {
                // If anything went wrong (for instance our peer dropped off the network)
                // we will have no way to sensibly handle the exception from this method.
                // Our best option is just to go back to whatever screen was active before
                // the network loading started, abandoning the half finished game session.
                networkSession = null;
            }
        }
        #endregion
    }
}
