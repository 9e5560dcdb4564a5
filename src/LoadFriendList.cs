/*
 * Shows a scrolling five-row list of the signed-in player's online friends, lets the player move
 * through it with the left stick or D-pad, and on A sends a game invite plus a snapshot of either
 * the current tank or a painted fish. Initialize collects the online friends and builds cards for
 * the first five; Update moves the selection, creates further cards as the list scrolls down, and
 * toggles which cards are visible; Draw stacks the visible cards under a highlight bar and adds
 * status text. Gamer pictures come from the shared GameHelper.SavedGamerCards cache, or from
 * asynchronous profile requests whose callback fills in the card and adds to that cache. The
 * chosen payload is written into GameHelper fields, and a background thread restarts the network
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using System.Diagnostics;
using System.IO.Compression;
using System.IO;
using System.Text;

namespace BRIRIVO
{
  internal class LoadFriendList
  {
    /// <summary>
    /// Cards are appended in friend order: the first five in Initialize, then one at a time as the
    /// selection moves down. A card's list position therefore equals its Id, which is its index in
    /// friendGamers, and Update indexes the list directly with SelectedIndex.
    /// </summary>
    private List<GamerCardGadget> GamersCards = new List<GamerCardGadget>();
    private Texture2D background;
    private Texture2D backgroundHighlite;
    public bool isEnabled { get; set; }
    private Texture2D sendTankToFriends;
    private Texture2D sendFish;
    private Texture2D buttonA;
    private SpriteFont smallFont;
    private int SelectedID = 0;
    /// <summary>
    /// Absolute index of the selected friend in friendGamers, from 0 to friendsOnline - 1, or -1
    /// when no friend is online.
    /// </summary>
    private int SelectedIndex = 0;
    private int friendsOnline = 0;
    private SoundEffect sfx;
    /// <summary>
    /// Sized to the whole friend list, but slots are filled only by endGetProfile at online-friend
    /// indices; Draw uses its length as the total friend count.
    /// </summary>
    private GamerProfile[] profiles;
    private SignedInGamer controllingPlayer;
    private FriendCollection friendCollection;
    private LIVE liveComponent;
    private FriendGamer[] friendGamers;
    /// <summary>
    /// Stays true until the first Update after the screen is enabled. This keeps the A press that
    /// opened the screen from also sending an invite on the same frame.
    /// </summary>
    private bool isNotEnabled = true;
    private int positionX = 710;
    private int positionY = 130;

    public enum SendType { SendTank, SendFish }
    private SendType sendType;

    /// <summary>
    /// Built once and run on a fresh thread for each send. It reads liveComponent when it runs, so
    /// Initialize must have set that field first.
    /// </summary>
    private ThreadStart RestartSessionStarter;

    public LoadFriendList(Game game)
    {
      background = game.Content.Load<Texture2D>("Menu\\Paint\\alphaBackground");
      backgroundHighlite = game.Content.Load<Texture2D>("Menu\\Paint\\alphaBackgroundRed");
      sendTankToFriends = game.Content.Load<Texture2D>("Menu\\SendTank");
      sendFish = game.Content.Load<Texture2D>("Menu\\SendFish");
      buttonA = game.Content.Load<Texture2D>("Menu\\Controls\\xboxControllerButtonA");
      smallFont = game.Content.Load<SpriteFont>("Menu\\small");
      sfx = game.Content.Load<SoundEffect>("Sounds\\MenuSwoosh");

      // Clears the pending-share flag and kills the current session before starting a new one for
      // sending the tank, so the calls are made in that order on the networking thread.
      RestartSessionStarter = new ThreadStart(delegate
      {
        // jump to core 4
        Thread.CurrentThread.SetProcessorAffinity(new int[] { 4 });

        Trace.WriteLine("Loading Threaded Network Session");
        liveComponent.isStartingShare = false;
        liveComponent.KillSession();
        liveComponent.StartSessionToSendTank(GameHelper.ControllingPlayer.Value);
      });
    }

    /// <summary>
    /// Must run before the screen is enabled. It resets the selection to the top and rebuilds the
    /// card list. For a missing, offline or guest player, friendsOnline stays 0 and no cards are
    /// made, and Draw then shows the matching message.
    /// </summary>
    public void Initialize(LIVE liveComponent, SendType type)
    {
      this.sendType = type;

      this.liveComponent = liveComponent;

      controllingPlayer = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value];

      SelectedID = 0;
      SelectedIndex = 0;

      friendsOnline = 0;

      friendCollection = null;

      this.GamersCards = new List<GamerCardGadget>();

      if (controllingPlayer != null)
      {
        if (controllingPlayer.IsSignedInToLive)
        {
          if (!controllingPlayer.IsGuest)
          {
            friendCollection = controllingPlayer.GetFriends();

            profiles = new GamerProfile[friendCollection.Count];

            for (int i = 0; i < profiles.Length; i++)
            {
              if (friendCollection[i].IsOnline) friendsOnline++;
            }

            friendGamers = new FriendGamer[friendsOnline];

            int j = 0;

            foreach (FriendGamer fg in friendCollection)
            {
              if (fg.IsOnline)
              {
                friendGamers[j] = fg;
                j++;
              }
            }

            // Only the first five online friends get cards here, one for each visible row; the
            // rest are created in Update when the selection first reaches them.
            for (int i = 0; i < 5; i++)
            {
              if (i < friendGamers.Count())
              {

                GamerCardGadget gamerCard = new GamerCardGadget();

                // A cached picture for this gamertag avoids a network request. Otherwise the
                // profile is fetched asynchronously with i as its state, so the callback knows
                // which card to update, and the background texture stands in until it completes.
                if (GameHelper.SavedGamerCards.Where(x => x.GamerTag == friendGamers[i].Gamertag).Count() > 0)
                {
                  gamerCard.Gamerpic = GameHelper.SavedGamerCards.Where(x => x.GamerTag == friendGamers[i].Gamertag).First().Gamerpic;
                }
                else
                {
                  friendGamers[i].BeginGetProfile(new AsyncCallback(endGetProfile), i);
                  gamerCard.Gamerpic = background;
                }

                gamerCard.GamerTag = friendGamers[i].Gamertag;
                gamerCard.Id = i;
                gamerCard.friend = friendGamers[i];

                gamerCard.isVisible = true;

                GamersCards.Add(gamerCard);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Completes a profile request started by Initialize or Update. The state object is the
    /// friend's index, which is used both as the slot in profiles and to find the card whose Id
    /// matches.
    /// </summary>
    private void endGetProfile(IAsyncResult result)
    {
      int id = (int)result.AsyncState;

      // Initialize replaces profiles and friendCollection when the screen is reopened; a callback
      // still pending from an earlier open writes into the new arrays using its old index.
      if (profiles != null)
      {
        if (friendCollection != null)
        {
          try
          {
            profiles[id] = friendGamers[id].EndGetProfile(result);

            foreach (GamerCardGadget gcg in GamersCards)
            {
              if (gcg.Id == id)
              {
                // Puts the new picture on the visible card and also caches it by gamertag, so
                // reopening the list or scrolling back finds it without another request.
                gcg.Gamerpic = profiles[id].GamerPicture;

                SavedGamerCards newSaved = new SavedGamerCards();
                newSaved.Gamerpic = profiles[id].GamerPicture;
                newSaved.GamerTag = gcg.GamerTag;

                GameHelper.SavedGamerCards.Add(newSaved);
              }
            }
          }
          catch (Exception e)
          {
            // A failed request is logged and skipped, so that card keeps the background
            // placeholder.
            Trace.WriteLine("Error: " + e);
          }
        }
      }
    }

    public void Update(GameTime gameTime, InputState inputState, List<Fish> fish, List<Plant> plants, Bubbles bubbles, Texture2D paintTexture)
    {
      if (isEnabled)
      {
        if (SelectedIndex > friendsOnline-1)
        {
          SelectedIndex = friendsOnline-1;
          SelectedID--;
        }

        if (controllingPlayer != null)
        {
          if (controllingPlayer.Privileges.AllowOnlineSessions)
          {
            #region navigation
            // Counts as a move only on the frame the stick first crosses 0.7, because the previous
            // state must still be below it, or on a fresh D-pad press. Holding the stick does not
            // scroll repeatedly.
            if ((inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y > 0.7
              && inputState.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y < 0.7) | inputState.IsNewButtonPress(Buttons.DPadUp, GameHelper.ControllingPlayer.Value))
            {
              SelectedID--;
              if (SelectedID < 0) SelectedID = 0;

              SelectedIndex--;
              if (SelectedIndex < 0) SelectedIndex = 0;
              else sfx.Play();

              // Shows the newly selected card and hides the one five positions below it, so at
              // most five cards stay visible. For example, moving up from index 1 on row 0 selects
              // index 0, shows card 0 and hides card 5, which scrolls the window back.
              if (GamersCards.Count > 0)
              {
                GamersCards[SelectedIndex].isVisible = true;
                if (GamersCards.Count > SelectedIndex + 5)
                {
                  if (GamersCards[SelectedIndex + 5] != null) GamersCards[SelectedIndex + 5].isVisible = false;
                }
              }
            }

            if ((inputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y < -0.7
              && inputState.LastGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.Y > -0.7) | inputState.IsNewButtonPress(Buttons.DPadDown, GameHelper.ControllingPlayer.Value))
            {
              SelectedID++;
              SelectedIndex++;
              if (SelectedIndex > friendsOnline-1)
              {
                SelectedIndex = friendsOnline-1;
                SelectedID--;
              }
              else
              {
                sfx.Play();

                // The first time the selection reaches a friend, a card is created for it in the
                // same way Initialize does, with the cached picture or an asynchronous request.
                if (GamersCards.Where(x => x.GamerTag == friendGamers[SelectedIndex].Gamertag).Count() == 0)
                {
                  GamerCardGadget gamerCard = new GamerCardGadget();

                  if (GameHelper.SavedGamerCards.Where(x => x.GamerTag == friendGamers[SelectedIndex].Gamertag).Count() > 0)
                  {
                    gamerCard.Gamerpic = GameHelper.SavedGamerCards.Where(x => x.GamerTag == friendGamers[SelectedIndex].Gamertag).First().Gamerpic;
                  }
                  else
                  {
                    friendGamers[SelectedIndex].BeginGetProfile(new AsyncCallback(endGetProfile), SelectedIndex);
                    gamerCard.Gamerpic = background;
                  }

                  gamerCard.GamerTag = friendGamers[SelectedIndex].Gamertag;
                  gamerCard.Id = SelectedIndex;
                  gamerCard.friend = friendGamers[SelectedIndex];

                  GamersCards.Add(gamerCard);
                }


                // set visibility
                if (GamersCards.Count > 0)
                {
                  if (SelectedID > 4) GamersCards[SelectedIndex - 5].isVisible = false;
                  GamersCards[SelectedIndex].isVisible = true;
                }
              }
            }
            #endregion
          }

          if (SelectedID > 4) SelectedID = 4;

          if (inputState.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer.Value) && !isNotEnabled)
          {

            // A trial player is sent to the marketplace if signed in to LIVE, or to the sign-in
            // screen otherwise, instead of sending anything.
            if (Guide.IsTrialMode)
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
              }
            }
            else
            {
              if (SelectedIndex > -1 && controllingPlayer.Privileges.AllowOnlineSessions)
              {
                List<Gamer> selectedGamer = new List<Gamer>();
                selectedGamer.Add(friendGamers[SelectedIndex]);

                // send invite
                if (!Guide.IsVisible) Guide.ShowGameInvite(GameHelper.ControllingPlayer.Value, selectedGamer);

                // if nowhere sent a share request
                if (!liveComponent.isHostingTankShare)
                {
                  // A new session is started only when this game is not already hosting a tank
                  // share.
                  Thread newThread = new Thread(RestartSessionStarter) { Name = "Networking Thread" };
                  newThread.Start();
                }

                // Whichever payload is built replaces the previous one held in GameHelper, and
                // hasSentTankToGamer records which kind it was.
                switch (sendType)
                {
                  case SendType.SendTank:
                    TankToSend(fish, plants, bubbles);
                    GameHelper.hasSentTankToGamer = true;
                    break;
                  case SendType.SendFish:
                    FishToSend(paintTexture);
                    GameHelper.hasSentTankToGamer = false;
                    break;
                }

                GameHelper.hasSentSomething = true;
              }
            }
          }
         
        }
        isNotEnabled = false;
      }
      else
      {
        isNotEnabled = true;  
      }
    }

    /// <summary>
    /// Serializes the painted texture as text: each pixel's packed colour becomes 8 hex digits
    /// followed by a space, in row order. That text is encoded as UTF-8 and deflate-compressed into
    /// GameHelper.paintFish. For example, a 64 by 64 texture gives 4096 entries of 9 characters, or
    /// 36864 bytes before compression.
    /// </summary>
    private void FishToSend(Texture2D paintTexture)
    {
      try
      {
        int width = paintTexture.Width;
        int height = paintTexture.Height;

        Color[] colorValues = new Color[width * height];
        paintTexture.GetData<Color>(0, new Rectangle(0, 0, width, height), colorValues, 0, width * height);

        StringBuilder pixelText = new StringBuilder();

        for (int i = 0; i < height; i++)
        {
          for (int j = 0; j < width; j++)
          {
            pixelText.AppendFormat("{0:X8}", colorValues[j + i * width].PackedValue);
            if (((i * width + j) & 63) == 63)
            {
              pixelText.Append(' ');
            }
            else pixelText.Append(' ');
         }
        }

        GameHelper.paintFish = Compress(StringToUTF8ByteArray(pixelText.ToString()));
      }
      catch
      {
      }
    }

    /// <summary>
    /// Closing the DeflateStream flushes the final compressed block into outStream; reading the
    /// buffer before Close would give incomplete data. MemoryStream.ToArray still works after the
    /// stream has been closed.
    /// </summary>
    public static byte[] Compress(byte[] data)
    {
      MemoryStream outStream = new MemoryStream();
      DeflateStream zip = new DeflateStream(outStream, CompressionMode.Compress);
      zip.Write(data, 0, data.Length);
      zip.Close();
      return outStream.ToArray();
    }

    /// <summary>
    /// The text holds only hex digits and spaces, so each character becomes exactly one byte.
    /// </summary>
    private byte[] StringToUTF8ByteArray(string text)
    {
      UTF8Encoding encoding = new UTF8Encoding();

      return encoding.GetBytes(text);
    }

    /// <summary>
    /// Copies the current tank settings and bubble type into the shared tankToSend. New plant and
    /// fish lists are built on each call, so an earlier snapshot's lists are replaced rather than
    /// added to.
    /// </summary>
    private void TankToSend(List<Fish> fish, List<Plant> plants, Bubbles bubbles)
    {
      GameHelper.tankToSend.FeatureID = TankSettings.FeatureID;
      GameHelper.tankToSend.WallpaperID = TankSettings.WallpaperID;
      GameHelper.tankToSend.GravelID = TankSettings.GravelID;
      GameHelper.tankToSend.isUltraVioletLightOn = TankSettings.isUltraVioletLightOn;
      GameHelper.tankToSend.isStarfishEnabled = TankSettings.isStarfishEnabled;
      GameHelper.tankToSend.BubbleType = (int)bubbles.BubbleType;

      List<SavedPlant> savePlants = new List<SavedPlant>();
      foreach (Plant p in plants)
      {
        SavedPlant savePlant = new SavedPlant();
        savePlant.plant = p.Filename;
        savePlant.position = p.Position;
        savePlant.scale = p.Scale;
        savePlant.position2D = p.Position2D;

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
      
      Trace.WriteLine("Update Tank to send");
    }

    public void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font)
    {
      if (isEnabled)
      {
        spriteBatch.Draw(background, new Rectangle(200, positionY, 400, 430), Color.White);

        spriteBatch.Draw(background, new Rectangle(700, positionY, 400, 430), Color.White);

        // The left panel shows artwork matching the send type, and the right panel holds either
        // the friend list or a status message.
        if(sendType == SendType.SendFish) spriteBatch.Draw(sendFish, new Rectangle(200, positionY, 400, 430), Color.White);
        else spriteBatch.Draw(sendTankToFriends, new Rectangle(200, positionY, 400, 430), Color.White);

        // check if user is online and has LIVE
        SignedInGamer playerOne = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value];

        if (playerOne != null)
        {
          if (playerOne.IsSignedInToLive)
          {
            if (playerOne.Privileges.AllowOnlineSessions)
            {
              if (friendsOnline == 0)
              {
                if (playerOne.IsGuest)
                {
                  spriteBatch.DrawString(smallFont, "You are using a Guest Profile.", new Vector2(positionX + 30, positionY + 40), Color.White);
                  spriteBatch.DrawString(smallFont, "Try using your LIVE Gamer profile.", new Vector2(positionX + 20, positionY + 65), Color.White);
                }
                else spriteBatch.DrawString(smallFont, "Sorry, none of your friends are online", new Vector2(positionX + 20, positionY + 40), Color.White);

              }
              else
              {
                Vector2 cardPosition = new Vector2(positionX,positionY+10);

                spriteBatch.Draw(backgroundHighlite, new Rectangle(positionX - 10, positionY + (SelectedID * 80), 400, 80), Color.Yellow);

                if (friendGamers != null)
                {
                  if (friendGamers.Count() > 0)
                  {
                    // The A prompt is drawn on the highlighted row only when no friend request to
                    // the selected friend is pending.
                    if (friendGamers[SelectedIndex].FriendRequestSentTo == false)
                    {
                      spriteBatch.Draw(buttonA, new Vector2(positionX + 240, positionY + 52 + (SelectedID * 80)), new Rectangle(0, 0, buttonA.Width, buttonA.Height), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.FlipHorizontally, 0);

                      if(sendType == SendType.SendTank)
                      spriteBatch.DrawString(smallFont, "to send tank", new Vector2(positionX + 370 - smallFont.MeasureString("to send tank").X, positionY + 52 + (SelectedID * 80)), Color.White);
                      else spriteBatch.DrawString(smallFont, "to send fish", new Vector2(positionX + 370 - smallFont.MeasureString("to send fish").X, positionY + 52 + (SelectedID * 80)), Color.White);
                    }

                    // Hidden cards get a position but take no space: cardPosition advances 80
                    // pixels only after a visible card. The visible window therefore always starts
                    // at the top row, whichever friend it begins with.
                    foreach (GamerCardGadget gcg in GamersCards)
                    {
                      gcg.Position = cardPosition;
                      gcg.Draw(gameTime, spriteBatch, font, smallFont);

                      if(gcg.isVisible) cardPosition = new Vector2(cardPosition.X, cardPosition.Y + 80);
                    }
                  }
                }
              }
            }
            else
            {
              if (Guide.IsTrialMode)
              {
                spriteBatch.DrawString(smallFont, "Only available in the full version", new Vector2(positionX + 40, positionY + 30), Color.White);
                spriteBatch.DrawString(smallFont, "Press A to unlock now !", new Vector2(positionX + 60, positionY + 70), Color.White);
              }
              else spriteBatch.DrawString(smallFont, "Sorry, but you dont have LIVE privileges", new Vector2(positionX + 15, positionY + 30), Color.White);
            }
          }
          else
          {
            spriteBatch.DrawString(smallFont, "You need a GOLD LIVE profile.", new Vector2(positionX + 20, positionY + 30), Color.White);
          }
        }
        else
        {
          spriteBatch.DrawString(smallFont, "You need to Sign-in to access this feature", new Vector2(positionX + 15, positionY + 30), Color.White);        
        }

        // Footer texts, for example "3 of 12 friends online" on the left and "2 of 3" on the right
        // when SelectedIndex is 1; profiles is null until a non-guest LIVE player has been
        // initialized.
        if (profiles != null)
        {
          string countTxt = (friendsOnline + " of " + profiles.Length + " friends online");
          spriteBatch.DrawString(smallFont, countTxt, new Vector2(positionX, positionY + 403), Color.White);

          countTxt = ((SelectedIndex+1) + " of " + friendsOnline);
          spriteBatch.DrawString(smallFont, countTxt, new Vector2(positionX + 380 - smallFont.MeasureString(countTxt).X, positionY + 403), Color.White);
        }
      }
    }
  }

  /// <summary>
  /// One row of the friend list: the friend's picture, gamertag and a status line. Its Id is the
  /// friend's index in LoadFriendList's friendGamers, and isVisible decides whether it is drawn and
  /// takes up a row.
  /// </summary>
  public class GamerCardGadget
  {
    public Texture2D Gamerpic;

    public string GamerTag;
    public int Id;
    private string details;

    public FriendGamer friend;

    private Vector2 position;
    public Vector2 Position { get { return position; } set { position = value; } }

    private bool visible;
    public bool isVisible { get { return visible; } set { visible = value; } }

    public void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, SpriteFont smallFont)
    {
      if (isVisible)
      {
        // Details are rebuilt on each draw from the friend's current flags, so status changes show
        // up without rebuilding the card.
        details = "";

        if (Gamerpic != null)
          spriteBatch.Draw(Gamerpic, new Rectangle((int)Position.X, (int)Position.Y, 64, 64), Color.White);

        if (friend.FriendRequestReceivedFrom) details += "Wants to be your friend";
        if (friend.FriendRequestSentTo) details += "Pending Friend Request";
        if (friend.InviteSentTo) details += "Invite Sent";
        if (friend.IsAway) details += "(away) ";
        if (friend.IsBusy) details += "(busy) ";


        // The picture is drawn at 64 by 64, and the gamertag and status text start 70 pixels to
        // its right, on two lines.
        spriteBatch.DrawString(font, friend.Gamertag, new Vector2(Position.X + 70, Position.Y + 2), Color.White);
        spriteBatch.DrawString(smallFont, details, new Vector2(Position.X + 70, Position.Y + 40), Color.White);
      }
    }
  }

  /// <summary>
  /// Cache entry that pairs a gamertag with its downloaded picture. Entries are found by gamertag
  /// when cards are built and added by the profile callback.
  /// </summary>
  public class SavedGamerCards
  {
    public Texture2D Gamerpic;
    public string GamerTag;
  }
}
