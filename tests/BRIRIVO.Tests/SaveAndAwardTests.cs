/*
 * Drives the whole game through button presses to check that tanks, painted fish, settings and
 * award progress reach the save folder and come back, both within one run and in a second run on
 * the same storage. Private helpers build save files for NewStorage, read compressed pixel files,
 * colour the paint canvas directly and repeat what a net catch does. Each test opens a TankGame on
 * its own storage and asserts on screen text, trace lines, fields read by reflection and the files
 * written. The award indexes used map as the saved entries show: 0 Seahorses, 2 Skulls, 3 Shark, 4
 * Starfish, 5 Bubble Wall.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BRIRIVO.Tests
{
    public class SaveAndAwardTests
    {
        // A .tmb or .fsh file: Deflate-compressed text of one 8-digit hex colour per pixel.
        static uint[] Pixels(string file)
        {
            // The text is read to the end before the using block disposes the reader, which also
            // closes the deflate and file streams beneath it.
            using (StreamReader reader = new StreamReader(new DeflateStream(File.OpenRead(file), CompressionMode.Decompress)))
            {
                // Empty entries are dropped, so doubled or trailing spaces add no pixels; each
                // token parses as base 16, so "ff000000" gives 0xFF000000, and a non-hex token
                // throws and fails the test.
                return reader.ReadToEnd().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToUInt32(h, 16)).ToArray();
            }
        }

        // The placeholder brushes and picker only paint black on black, so the canvas is coloured directly.
        static uint[] Paint(Texture2D canvas, uint salt)
        {
            Color[] colors = new Color[canvas.Width * canvas.Height];
            for (int i = 0; i < colors.Length; i++)
            {
                // Multiplication binds tighter than XOR, so each value is the index times the
                // constant, wrapping in uint, then XORed with salt; index 0 and index 1 already
                // differ, and any non-zero salt changes every pixel compared with salt 0.
                colors[i].PackedValue = (uint)i * 2654435761u ^ salt;
            }
            canvas.SetData(0, null, colors, 0, colors.Length, SetDataOptions.None);
            // The expected pixels are read back from the texture, so the test compares against
            // what the canvas really holds.
            return TankGame.Pixels(canvas);
        }

        static KeyValuePair<string, object> Settings(int minutes, params string[] recipients)
        {
            // NewStorage writes this object as XML because it is not a string; only the Player's
            // minutes and the LIVE recipients are set.
            return new KeyValuePair<string, object>("settings.xml", new Settings
            {
                totalTimeSpent = new List<TimePerProfile> { new TimePerProfile { GamerTag = "Player", TimeInMinutes = minutes } },
                SendTankGamerTags = recipients
            });
        }

        static KeyValuePair<string, object> Tank(params string[] fish)
        {
            return new KeyValuePair<string, object>("tank1.tnk", new TankDetails
            {
                Fish = fish.Select((name, i) => new SavedFish { fish = name, position = new Vector3(i * 40 - 200, 0, -300), scale = 1 }).ToList()
            });
        }

        // What the net does once its ray has marked fish (RemoveFish.Remove): it drops, rises and takes them out.
        static void Net(TankGame game, int count, string name)
        {
            RemoveFish net = game.Get<RemoveFish>("removeFishMenu");
            // Marks at most count fish with that file name; Take stops early if fewer exist.
            foreach (Fish fish in game.Get<List<Fish>>("fish").Where(f => f.Filename == name).Take(count))
            {
                fish.toDelete = true;
            }
            net.Catch = true;
            // The catch has finished once the net clears Catch; it must do so within 300 frames.
            Assert.True(game.StepUntil(() => !net.Catch, 300));
        }

        [Fact]
        public void SaveTankToASlotAndLoadItBack()
        {
            using (TankGame game = new TankGame())
            {
                LoadTankPreview grid = game.Get<LoadTankPreview>("loadTankPreview");
                game.Press("DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "A");
                Assert.Contains("Save Fish Tank", game.Screen);
                // Five downs and A open the save screen, where six "no tank" texts mean six empty
                // slots; splitting gives one more piece than there are matches.
                Assert.Equal(6, game.Screen.Split("no tank").Length - 1);
                // One down and one right select grid index 4, which is saved as tank5.tnk and
                // tankThumb5.tmb, so file numbers are the index plus one.
                game.Press("DPadDown", "DPadRight", "A");
                Assert.Equal(4, grid.iIndex);
                Assert.True(File.Exists(Path.Combine(game.Folder, "tank5.tnk")));
                Assert.True(File.Exists(Path.Combine(game.Folder, "settings.xml")));
                uint[] thumbnail = Pixels(Path.Combine(game.Folder, "tankThumb5.tmb"));
                // The 128 by 72 thumbnail must match the screenshot it was made from and the
                // preview now shown in slot 4.
                Assert.Equal(128 * 72, thumbnail.Length);
                Assert.Equal(TankGame.Pixels(game.Get<ScreenShot>("screenShot").ScreenImage), thumbnail);
                Assert.Equal(thumbnail, TankGame.Pixels(grid.tankPreview[4].thumbnail));
                Assert.Equal(5, game.Screen.Split("no tank").Length - 1);
                int wallpaper = game.Get<Background>("background").SelectedIndex;
                // The wallpaper is changed after saving so that loading has something to restore.
                game.Press("B", "DPadUp", "DPadUp", "DPadUp", "DPadUp", "DPadUp", "A");
                Assert.NotEqual(wallpaper, game.Get<Background>("background").SelectedIndex);
                game.Press("DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "A");
                Assert.Contains("Load Fish Tank", game.Screen);
                game.Press("A");
                Assert.Equal(wallpaper, game.Get<Background>("background").SelectedIndex);
            }
        }

        [Fact]
        public void SavePaintedFishToASlotEarnsSeahorsesAndLoadsBack()
        {
            using (TankGame game = new TankGame())
            {
                PaintFish paint = game.Get<PaintFish>("paintFishMenu");
                AddFish bag = game.Get<AddFish>("addFishMenu");
                game.Press("DPadRight", "DPadDown", "DPadDown", "A");
                Assert.True(paint.isMenuEnabled);
                uint[] painted = Paint(paint.paintTexture, 0);
                // Y raises the Guide prompt; down and A choose the slot, which saves fish2.fsh.
                game.Press("Y");
                Assert.True(Guide.IsVisible);
                game.Press("DPadDown", "A");
                Assert.Equal(painted, Pixels(Path.Combine(game.Folder, "fish2.fsh")));
                // Saving a painted fish unlocks Seahorses with progress 1, writes it at once, and
                // leaves the add-fish menu on seahorseX.
                Assert.True(Main.Awards.Awards[0].isUnlocked);
                Assert.Contains("Seahorses|Player|1", game.SavedAwards());
                Assert.True(bag.isMenuEnabled);
                Assert.Equal("seahorseX", bag.Fish[bag.SelectedFishIndex].Name);
                game.Press("B", "DPadDown", "DPadDown", "A");
                // The canvas is overwritten with salt 12345 so that only a real load can make it
                // equal the painted image again.
                Paint(paint.paintTexture, 12345);
                game.Press("X", "DPadDown", "A");
                Assert.Equal(painted, TankGame.Pixels(paint.paintTexture));
            }
        }

        [Fact]
        public void ViewAwardsShowsEachAward()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadLeft", "DPadLeft", "DPadLeft");
                // The award text is absent until A opens the list; then each award name and
                // description appear after a colon on a line of their own.
                Assert.DoesNotContain("Catch 10 Clownfish in 20 Seconds", game.Screen);
                game.Press("A");
                foreach (Award award in Main.Awards.Awards)
                {
                    Assert.Contains(": " + award.Name + "\n", game.Screen);
                    Assert.Contains(": " + award.Description + "\n", game.Screen);
                }
            }
        }

        [Fact]
        public void TenClownfishNettedAtOnceEarnTheBubbleWall()
        {
            string[] clowns = Enumerable.Repeat("Clownfish", 10).ToArray();
            using (TankGame game = new TankGame(storage: TankGame.NewStorage(Tank(clowns))))
            {
                List<Fish> fish = game.Get<List<Fish>>("fish");
                Assert.Equal(10, fish.Count);
                // Right, down and A open the net; every fish is marked before the second A lets
                // the net take them.
                game.Press("DPadRight", "DPadDown", "A");
                fish.ForEach(f => f.toDelete = true);
                game.Press("A");
                Assert.True(game.StepUntil(() => fish.Count == 0, 300));
                Assert.True(Main.Awards.Awards[5].isUnlocked);
                // Bubble Wall switches the bubbles to Wall and is saved with progress 1.
                Assert.Equal(Bubbles.bubbleType.Wall, game.Get<Bubbles>("bubbles").BubbleType);
                Assert.Contains("Bubble Wall|Player|1", game.SavedAwards());
            }
        }

        [Fact]
        public void TwentyFourHoursOfPlayEarnTheStarfish()
        {
            // 1439 minutes is one short of 24 hours (1440), so the award needs one more minute of
            // play within the 3800-frame limit; it is saved with progress 24.
            using (TankGame game = new TankGame(storage: TankGame.NewStorage(Settings(1439))))
            {
                Assert.False(game.Get<DropDownButton>("fishStarfish").isEnabled);
                Assert.True(game.StepUntil(() => Main.Awards.Awards[4].isUnlocked, 3800));
                Assert.True(game.Get<bool>("isStarfishEnabled"));
                // The starfish button is enabled only on the frame after isStarfishEnabled is set,
                // hence the extra step.
                game.Step();
                Assert.True(game.Get<DropDownButton>("fishStarfish").isEnabled);
                Assert.Contains("Starfish|Player|24", game.SavedAwards());
            }
        }

        [Fact]
        public void SettingsAreSavedOnExit()
        {
            // A null recipient is included to check that it survives saving in its place.
            using (TankGame game = new TankGame(storage: TankGame.NewStorage(Settings(100, "Friend1", "Friend2", null))))
            {
                Assert.False(TankSettings.DisplayTime);
                game.Press("DPadLeft", "DPadLeft", "A", "DPadRight", "A", "A");
                // Tick returning false shows the game has ended; the file is read back after that.
                Assert.False(game.Game.Tick());
                Settings saved;
                using (FileStream stream = File.OpenRead(Path.Combine(game.Folder, "settings.xml")))
                {
                    saved = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
                }
                Assert.True(saved.displayTime);
                Assert.Equal(100, saved.totalTimeSpent.Single(t => t.GamerTag == "Player").TimeInMinutes);
                Assert.Equal(new[] { "Friend1", "Friend2", null }, saved.SendTankGamerTags);
            }
        }

        [Fact]
        public void ASecondRunLoadsTheSavedTankPaintedFishAndAwards()
        {
            // Both runs share this storage, so the second sees what the first saved.
            string storage = TankGame.NewStorage();
            uint[] painted;
            int wallpaper;
            using (TankGame game = new TankGame(storage: storage))
            {
                wallpaper = game.Get<Background>("background").SelectedIndex;
                // Saves the tank to the selected slot and backs out; the wallpaper is then
                // changed, so the second run has to show the saved value, not the current one.
                game.Press("DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "A", "A", "B");
                game.Press("DPadUp", "DPadUp", "DPadUp", "DPadUp", "DPadUp", "A");
                Assert.NotEqual(wallpaper, game.Get<Background>("background").SelectedIndex);
                game.Press("DPadRight", "DPadDown", "DPadDown", "A");
                painted = Paint(game.Get<PaintFish>("paintFishMenu").paintTexture, 7);
                game.Press("Y", "A");
            }
            using (TankGame game = new TankGame(storage: storage))
            {
                // The second run must restore the awards, the wallpaper, the painted canvas and
                // the seahorseX fish from the folder.
                Assert.True(game.Traced("Awards Loaded"));
                Assert.Equal(wallpaper, game.Get<Background>("background").SelectedIndex);
                Assert.Equal(painted, TankGame.Pixels(game.Get<PaintFish>("paintFishMenu").paintTexture));
                Assert.True(Main.Awards.Awards[0].isUnlocked);
                Assert.Contains(game.Get<AddFish>("addFishMenu").Fish, f => f.Name == "seahorseX");
            }
        }

        [Fact]
        public void AwardsUnlockOnceWhenTheirProgressIsReachedAndKeepItAcrossRuns()
        {
            string storage = TankGame.NewStorage();
            List<string> raised = new List<string>();
            // LIVE's receivedTank: each new friend who got a tank adds 1 to Skulls (needs 2) and Shark (needs 3).
            Action ack = () =>
            {
                // Each ack adds progress and then saves, so the second run reads it back from the
                // file.
                Main.Awards.AddAwardProgress(Main.Awards.Awards[2], "Player", 1);
                Main.Awards.AddAwardProgress(Main.Awards.Awards[3], "Player", 1);
                Main.Awards.SaveAwardProgress(Main.Awards.filename);
            };
            using (TankGame game = new TankGame(storage: storage))
            {
                // A handler is attached in each run; raised collects names across both runs.
                Main.Awards.AwardUnlocked += (sender, e) => raised.Add(e.Award.Name);
                ack();
                Assert.False(Main.Awards.Awards[2].isUnlocked);
                ack();
                // The second ack reaches Skulls' 2; after a frame it is unlocked and feature 14,
                // out of reach while locked, is selected.
                game.Step();
                Assert.True(Main.Awards.Awards[2].isUnlocked);
                Assert.False(Main.Awards.Awards[3].isUnlocked);
                Assert.Equal(14, game.Get<Rocks>("rocks").SelectedIndex);
            }
            using (TankGame game = new TankGame(storage: storage))
            {
                Main.Awards.AwardUnlocked += (sender, e) => raised.Add(e.Award.Name);
                // Progress comes back from the file: Skulls is kept and Shark stands at 2 of 3.
                Assert.True(Main.Awards.Awards[2].isUnlocked);
                Assert.False(Main.Awards.Awards[3].isUnlocked);
                ack();
                game.Step();
                Assert.True(Main.Awards.Awards[3].isUnlocked);
                // Shark selects wallpaper 9, past the 8 that can be reached while it is locked.
                Assert.Equal(9, game.Get<Background>("background").SelectedIndex);
                // An unlock for another gamertag and a fourth ack raise no further event, so each
                // award is raised exactly once.
                Main.Awards.UnlockAward(Main.Awards.Awards[3], "Other");
                ack();
                Assert.Equal(new[] { "Skulls", "Shark" }, raised);
            }
        }

        [Fact]
        public void TheClownfishStreakNeedsTenWithNoOtherFishBetween()
        {
            string[] fish = Enumerable.Repeat("Clownfish", 10).Concat(new[] { "YellowTangX" }).ToArray();
            using (TankGame game = new TankGame(storage: TankGame.NewStorage(Tank(fish))))
            {
                Net(game, 9, "Clownfish");
                Assert.False(Main.Awards.Awards[5].isUnlocked);
                // Catching another fish between clownfish breaks the streak, so the tenth
                // clownfish unlocks nothing.
                Net(game, 1, "YellowTangX");
                Net(game, 1, "Clownfish");
                Assert.Empty(game.Get<List<Fish>>("fish"));
                Assert.False(Main.Awards.Awards[5].isUnlocked);
            }
        }

        [Fact]
        public void CorruptSaveFilesDoNotStopTheStart()
        {
            // Every save file holds the same plain text, which is not XML.
            string storage = TankGame.NewStorage(new[] { "fishTankAwards.xml", "settings.xml", "tank1.tnk", "fish1.fsh", "tankThumb1.tmb" }
                .Select(name => new KeyValuePair<string, object>(name, "Seahorses\nPlayer\n\u0001<garbage")).ToArray());
            using (TankGame game = new TankGame(storage: storage))
            {
                Assert.True(game.Traced("Unable to load awards"));
                Assert.True(game.Traced("Error loading settings xml"));
                Assert.True(game.Traced("Error loading fish"));
                Assert.DoesNotContain(Main.Awards.Awards, a => a.isUnlocked);
                // Opening the load menu is when thumbnails are read and their error traced; the
                // menu must still appear.
                game.Press("DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "DPadDown", "A", "A");
                Assert.True(game.Traced("Error loading thumbnail"));
                Assert.Contains("Load Fish Tank", game.Screen);
            }
        }
    }
}
