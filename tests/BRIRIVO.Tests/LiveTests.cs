/*
 * Drives the whole game against in-process LIVE sessions, with friends played by RemoteConsole,
 * and checks what goes over the wire and what the game saves. The first Int32 of every packet is
 * its code: 4 carries a tank, 3 a painted fish, 5 says a console is ready, 6 and 7 acknowledge a
 * tank and a fish, and 0 brings a gamertag to the server console. Tests build data with Tank and
 * WriteTank and get a game into a session through InviteAlice or BobInvites. They then alternate
 * sending with Step or Answer, so the game gets frames in which to handle each packet. Awards and
 * the recipient list are checked from what the game wrote to storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace BRIRIVO.Tests
{
    public class LiveTests
    {
        /// <summary>
        /// Every field gets a distinct value so the send test can read each one back in order;
        /// isStarfishEnabled keeps its default, which is why the expected packet reads False after
        /// True.
        /// </summary>
        static TankDetails Tank()
        {
            TankDetails tank = new TankDetails();
            tank.FeatureID = 2;
            tank.GravelID = 1;
            tank.WallpaperID = 3;
            tank.isUltraVioletLightOn = true;
            tank.BubbleType = 1;
            tank.Plants = new List<SavedPlant> { new SavedPlant { plant = "Plant3X", position = new Vector3(10, -20, 30), position2D = new Vector2(4, 5), scale = 200 } };
            tank.Fish = new List<SavedFish> { new SavedFish { fish = "Clownfish", position = new Vector3(1, 2, 3), scale = 3.5f, MaxAngle = 45, MaxDistance = 600, MaxSpeed = 18, MinAngle = -50 } };
            return tank;
        }

        // A sendTank packet (4) as LIVE writes it.
        static void WriteTank(PacketWriter packet, TankDetails tank)
        {
            // This field order is the wire order the game must match both when it sends a tank and
            // when it parses one; each list count comes just before its items.
            packet.Write(4);
            packet.Write(tank.FeatureID);
            packet.Write(tank.GravelID);
            packet.Write(tank.WallpaperID);
            packet.Write(tank.isUltraVioletLightOn);
            packet.Write(tank.isStarfishEnabled);
            packet.Write(tank.BubbleType);
            packet.Write(tank.Plants.Count);
            foreach (SavedPlant plant in tank.Plants)
            {
                packet.Write(plant.plant);
                packet.Write(plant.position);
                packet.Write(plant.position2D);
                packet.Write(plant.scale);
            }
            packet.Write(tank.Fish.Count);
            foreach (SavedFish fish in tank.Fish)
            {
                packet.Write(fish.fish);
                packet.Write(fish.position);
                packet.Write(fish.scale);
                packet.Write(fish.MaxAngle);
                packet.Write(fish.MaxDistance);
                packet.Write(fish.MaxSpeed);
                packet.Write(fish.MinAngle);
            }
        }

        // A sendTank packet holding a tank's settings and these counts (in place of the two list counts), but no plant or fish.
        static PacketWriter Claim(params int[] counts)
        {
            PacketWriter packet = new PacketWriter();
            WriteTank(packet, new TankDetails { Plants = new List<SavedPlant>(), Fish = new List<SavedFish>() });
            // An empty tank ends with two zero Int32 counts, plants then fish, so cutting 8 bytes
            // leaves only the settings and lets Claim write its own counts: Claim(0, 1000) says no
            // plants and 1000 fish but carries no fish bytes, while Claim(1000) stops right after
            // the plant count.
            packet.BaseStream.SetLength(packet.Length - 8);
            foreach (int count in counts)
            {
                packet.Write(count);
            }
            return packet;
        }

        // The full version, with the tank above saved in slot 1 (loaded at start) unless empty.
        static TankGame FullGame(bool empty = false)
        {
            // The tank is stored under tank1.tnk, the first save slot, so a full game starts with
            // Tank() loaded.
            string storage = empty ? TankGame.NewStorage() : TankGame.NewStorage(new KeyValuePair<string, object>("tank1.tnk", Tank()));
            // Player is the signed-in gamertag, and Alice and Bob are its friends.
            return new TankGame("Player", "Alice,Bob", storage, false);
        }

        // LIVE column, entry 0 (tank) or 1 (painted fish): A opens the friend list, A invites Alice; once the game hosts and
        // records the invite (the Guide still open), B closes the Guide and Alice joins.
        static RemoteConsole InviteAlice(TankGame game, int entry)
        {
            // Three DPadRight reach the LIVE column; DPadDown moves on to its second entry.
            game.Press("DPadRight", "DPadRight", "DPadRight");
            if (entry == 1)
            {
                game.Press("DPadDown");
            }
            game.Press("A", "A");
            // Hosting is awaited by polling the trace: at most 400 steps, each followed by a 5 ms
            // sleep, before the test fails.
            for (int i = 0; !game.Traced("Friend Invite"); i++)
            {
                Assert.True(i < 400, "the game never hosted");
                game.Step();
                Thread.Sleep(5);
            }
            game.Press("B");
            RemoteConsole alice = new RemoteConsole("Alice");
            // Alice's console must get into the session the game hosts as Player; the test stops
            // here if it cannot.
            Assert.True(alice.Join("Player"));
            return alice;
        }

        // Bob hosts and invites the game's gamer; the game joins and says it accepted (5).
        static RemoteConsole BobInvites(TankGame game)
        {
            RemoteConsole bob = new RemoteConsole("Bob");
            // Bob hosts before inviting, so the invite names a session the game can join.
            bob.Host();
            bob.Invite("Player");
            Assert.Equal(5, Answer(game, bob).ReadInt32());
            return bob;
        }

        static void Send(RemoteConsole friend, int code)
        {
            // The packet is only the four bytes of the code, which the game reads as one Int32.
            friend.Send(BitConverter.GetBytes(code));
        }

        static PacketReader Answer(TankGame game, RemoteConsole friend)
        {
            PacketReader answer = null;
            // StepUntil's result is ignored: if nothing comes back within 60 steps, answer stays
            // null and the caller fails on its first read.
            game.StepUntil(() => (answer = friend.Receive()) != null, 60);
            return answer;
        }

        // What the Guide printed while the action ran.
        static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so an action that throws does not leave later output
                // captured.
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        static string[] Recipients(TankGame game)
        {
            // Reads the settings the game saved into its folder; SendTankGamerTags holds the
            // friends whose acknowledgement was counted.
            using (Stream file = File.OpenRead(Path.Combine(game.Folder, "settings.xml")))
            {
                return ((Settings)new XmlSerializer(typeof(Settings)).Deserialize(file)).SendTankGamerTags;
            }
        }

        [Fact]
        public void SendTankToFriendSendsTheTankAndRewardsTheAck()
        {
            using (TankGame game = FullGame())
            {
                RemoteConsole alice = InviteAlice(game, 0);
                Assert.True(game.Traced("Alice is waiting to get tank"));
                // Code 5 from Alice says she is ready; the game answers with the tank packet.
                Send(alice, 5);
                PacketReader tank = Answer(game, alice);
                // The expected values come from Tank(): code 4, feature 2, gravel 1, wallpaper 3,
                // UV on, starfish off, bubble type 1, one plant, Plant3X.
                Assert.Equal("4 2 1 3 True False 1 1 Plant3X", string.Join(" ", tank.ReadInt32(), tank.ReadInt32(), tank.ReadInt32(),
                    tank.ReadInt32(), tank.ReadBoolean(), tank.ReadBoolean(), tank.ReadInt32(), tank.ReadInt32(), tank.ReadString()));
                Assert.Equal(new Vector3(10, -20, 30), tank.ReadVector3());
                Assert.Equal(new Vector2(4, 5), tank.ReadVector2());
                Assert.Equal(200, tank.ReadSingle());
                Assert.Equal(1, tank.ReadInt32());
                Assert.Equal("Clownfish", tank.ReadString());
                // The fish's position is read past, not compared.
                tank.ReadVector3();
                Assert.Equal("3.5 45 600 18 -50", string.Join(" ", tank.ReadSingle(), tank.ReadInt32(), tank.ReadInt32(), tank.ReadInt32(), tank.ReadInt32()));
                // Reading must end exactly at the packet's end, so the game sends nothing after
                // the last fish.
                Assert.Equal(tank.Length, tank.Position);

                // Code 6 acknowledges the tank; three steps later Alice is the first recipient and
                // each award records one send by Player.
                Send(alice, 6);
                game.Step(3);
                Assert.Equal("Alice", Recipients(game)[0]);
                Assert.Equal("Skulls|Player|1|Shark|Player|1", game.SavedAwards());
            }
        }

        [Fact]
        public void SendPaintedFishSendsThePaintTextureAndTheAckUnlocksLionfish()
        {
            using (TankGame game = FullGame(true))
            {
                RemoteConsole alice = InviteAlice(game, 1);
                Assert.True(game.Traced("Alice is waiting to get fish"));
                Send(alice, 5);
                PacketReader packet = Answer(game, alice);
                // Code 3 is followed by a length and then that many Deflate-compressed bytes.
                Assert.Equal(3, packet.ReadInt32());
                byte[] sent = packet.ReadBytes(packet.ReadInt32());
                Assert.Equal(packet.Length, packet.Position);
                MemoryStream text = new MemoryStream();
                new DeflateStream(new MemoryStream(sent), CompressionMode.Decompress).CopyTo(text);
                // Decompressed, the text is every pixel of the paint texture as eight hex digits
                // and a space, in texture order.
                Assert.Equal(string.Concat(TankGame.Pixels(game.Get<PaintFish>("paintFishMenu").paintTexture).Select(p => p.ToString("X8") + " ")), Encoding.UTF8.GetString(text.ToArray()));

                // Code 7 acknowledges the painted fish and adds the Lionfish award.
                Send(alice, 7);
                game.Step(3);
                Assert.Contains("Lionfish|Player|1", game.SavedAwards());
            }
        }

        [Fact]
        public void ReceivedTankAskedWithYesRebuildsTheTank()
        {
            using (TankGame game = FullGame())
            {
                RemoteConsole bob = BobInvites(game);
                // The sent tank differs from the saved one in feature, bubble type and plant, and
                // has no fish, so each change shows once it is loaded.
                TankDetails sent = Tank();
                sent.FeatureID = 1;
                sent.BubbleType = 2;
                sent.Plants[0].plant = "Anome";
                sent.Fish.Clear();
                PacketWriter packet = new PacketWriter();
                WriteTank(packet, sent);
                bob.Send(packet);
                // The Guide box asks first, and the game acknowledges with 6 at once, but the
                // saved plant stays until A answers.
                Assert.Contains("Guide message box: Fishtank Received", Printed(() => game.Step(3)));
                Assert.Equal(6, Answer(game, bob).ReadInt32());
                Assert.Equal("Plant3X", game.Get<List<Plant>>("plants").Single().Filename);
                // A answers the Guide box, and only then is the received tank built.
                game.Press("A");
                Assert.Equal(1, game.Get<Rocks>("rocks").SelectedIndex);
                Assert.Equal(Bubbles.bubbleType.Right, game.Get<Bubbles>("bubbles").BubbleType);
                Assert.Equal("Anome", game.Get<List<Plant>>("plants").Single().Filename);
                Assert.Empty(game.Get<List<Fish>>("fish"));
            }
        }

        [Fact]
        public void ReceivedPaintedFishAskedWithYesLoadsItAndOpensAddFish()
        {
            using (TankGame game = FullGame(true))
            {
                RemoteConsole bob = BobInvites(game);
                Texture2D paint = game.Get<PaintFish>("paintFishMenu").paintTexture;
                // One colour repeated for every pixel and compressed the way the game compresses
                // fish, so its size matches paintTexture exactly.
                byte[] fish = LoadFriendList.Compress(Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("FF336699 ", paint.Width * paint.Height))));
                PacketWriter packet = new PacketWriter();
                packet.Write(3);
                packet.Write(fish.Length);
                packet.Write(fish);
                bob.Send(packet);
                Assert.Contains("Guide message box: Painted Fish Received", Printed(() => game.Step(3)));
                // Code 7 is the acknowledgement; A then loads the fish, so every pixel takes the
                // sent colour and AddFish opens on Paintfish.
                Assert.Equal(7, Answer(game, bob).ReadInt32());
                game.Press("A");
                Assert.Equal(new[] { 0xFF336699 }, TankGame.Pixels(game.Get<PaintFish>("paintFishMenu").paintTexture).Distinct());
                AddFish addFish = game.Get<AddFish>("addFishMenu");
                Assert.True(addFish.isMenuEnabled);
                Assert.Equal("Paintfish", addFish.Fish[addFish.SelectedFishIndex].Name);
            }
        }

        [Fact]
        public void ServerConsoleRecordsJoiningGamertagsAcrossRuns()
        {
            // Both runs share one storage folder, so the second game starts from the gamers file
            // the first one saved.
            string storage = TankGame.NewStorage();
            foreach (string tag in new[] { "Carol", "Dave" })
            {
                // With this gamertag and no friends the game acts as the server console and hosts
                // on its own.
                using (TankGame game = new TankGame("ExampleSession1Z1", "", storage))
                {
                    RemoteConsole console = new RemoteConsole(tag);
                    // Join is retried each step for up to 60 steps, since the game does not host
                    // at once.
                    Assert.True(game.StepUntil(() => console.Join("ExampleSession1Z1"), 60), "the server never hosted");
                    PacketWriter packet = new PacketWriter();
                    // Code 0 followed by the gamertag registers the joining console with the
                    // server.
                    packet.Write(0);
                    packet.Write(tag);
                    console.Send(packet);
                    game.Step(3);
                }
            }
            // Finding both tags shows the file is added to across runs, not replaced.
            string gamers = File.ReadAllText(Path.Combine(storage, "myFishTank", "gamers.xml"));
            Assert.Contains("<string>Carol</string>", gamers);
            Assert.Contains("<string>Dave</string>", gamers);
        }

        [Fact]
        public void ExitAsksThroughTheGuide()
        {
            using (TankGame game = new TankGame())
            {
                // The default game is a trial, so A on Exit, one DPadLeft away by wrapping to the
                // last column, first offers the full version.
                Assert.Contains("Guide message box: Purchase Full Version", Printed(() => game.Press("DPadLeft", "A")));
                Assert.Contains("Guide: Marketplace", Printed(() => game.Press("DPadUp", "A")));
                game.Press("A");
                Assert.True(Guide.IsTrialMode);
                // Tick stays true while the game keeps running, still in trial after the
                // Marketplace visit.
                Assert.True(game.Game.Tick());
                game.Press("A", "A");
                // Two more A presses quit: Tick returns false, and settings.xml has been written
                // by then.
                Assert.False(game.Game.Tick());
                Assert.True(File.Exists(Path.Combine(game.Folder, "settings.xml")));
            }
            using (TankGame game = new TankGame(trial: false))
            {
                // Out of trial, Exit only asks for confirmation, and one A quits.
                Assert.Contains("Are you sure you want to exit?", Printed(() => game.Press("DPadLeft", "A")));
                game.Press("A");
                Assert.False(game.Game.Tick());
            }
        }

        [Fact]
        public void FriendListSendsNothingInTrialOrWithoutOnlinePrivileges()
        {
            // A trial game with friends; the LIVE column's first entry lists them.
            using (TankGame game = new TankGame("Player", "Alice,Bob"))
            {
                game.Press("DPadRight", "DPadRight", "DPadRight", "A");
                Assert.Contains(": Alice\n", game.Screen);
                Assert.Contains(": Bob\n", game.Screen);
                // In trial, A on a friend opens the Marketplace instead of sending an invite.
                Assert.Contains("Guide: Marketplace", Printed(() => game.Press("A")));
                game.Press("A", "A");
                Assert.True(Guide.IsTrialMode);
                // Nothing went out: no invite text, no session for Alice to join and no friend
                // marked as invited.
                Assert.DoesNotContain("Invite Sent", game.Screen);
                Assert.False(new RemoteConsole("Alice").Join("Player"));
                Assert.All(Gamer.SignedInGamers[PlayerIndex.One].GetFriends(), f => Assert.False(f.InviteSentTo));
            }
            using (TankGame game = new TankGame("Player", "Alice,Bob", trial: false))
            {
                // Full version, but the gamer is not allowed online sessions.
                Gamer.SignedInGamers[PlayerIndex.One].Privileges.AllowOnlineSessions = false;
                game.Press("DPadRight", "DPadRight", "DPadRight", "A");
                Assert.Contains("Sorry, but you dont have LIVE privileges", game.Screen);
                Assert.DoesNotContain("Guide:", Printed(() => game.Press("A")));
                // Twenty steps with sleeps give any hosting time to start, so the checks below
                // show none did.
                for (int i = 0; i < 20; i++)
                {
                    game.Step();
                    Thread.Sleep(5);
                }
                Assert.False(new RemoteConsole("Alice").Join("Player"));
                Assert.All(Gamer.SignedInGamers[PlayerIndex.One].GetFriends(), f => Assert.False(f.InviteSentTo));
            }
        }

        [Fact]
        public void TankPacketsClaimingMoreThanTheyHoldAreRefused()
        {
            using (TankGame game = FullGame(true))
            {
                RemoteConsole bob = BobInvites(game);
                // more plants than bytes, a negative count, more fish than bytes, a painted fish longer than its bytes
                PacketWriter[] lies = { Claim(1000), Claim(-1), Claim(0, 1000), new PacketWriter() };
                // The fourth lie: code 3, a claimed length of 1000, then only the 8 bytes of a
                // zero long.
                lies[3].Write(3);
                lies[3].Write(1000);
                lies[3].Write(0L);
                foreach (PacketWriter lie in lies)
                {
                    bob.Send(lie);
                    game.Step(3);
                    // A refused packet opens no Guide box and draws no answer.
                    Assert.False(Guide.IsVisible);
                    Assert.Null(bob.Receive());
                }
                // A well-formed tank sent afterwards is still acknowledged, so refusals leave the
                // session usable.
                PacketWriter tank = new PacketWriter();
                WriteTank(tank, Tank());
                bob.Send(tank);
                Assert.Equal(6, Answer(game, bob).ReadInt32());
            }
        }

        [Fact]
        public void RepeatedAckFromTheSameFriendAddsNoProgress()
        {
            using (TankGame game = FullGame(true))
            {
                RemoteConsole alice = InviteAlice(game, 0);
                RemoteConsole bob = new RemoteConsole("Bob");
                Assert.True(bob.Join("Player"));
                // Alice acknowledges twice and Bob once; only the first acknowledgement from each
                // friend counts.
                Send(alice, 6);
                game.Step(3);
                Send(alice, 6);
                game.Step(3);
                Send(bob, 6);
                game.Step(3);
                // The recipient array has a third slot, still empty.
                Assert.Equal(new[] { "Alice", "Bob", null }, Recipients(game));
                // Each award records two sends, one per friend, not three.
                Assert.Equal("Skulls|Player|2|Shark|Player|2", game.SavedAwards());
            }
        }
    }
}
