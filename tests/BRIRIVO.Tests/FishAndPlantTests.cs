/*
 * Drives a TankGame harness through named pad presses and frame steps to check the Fish and Plants
 * menu columns: adding, netting and capping fish, the starfish award and its crawl, painting, and
 * placing and pulling plants against the rock mask. Each test opens its own TankGame in a using
 * block and presses buttons by name, with stick and trigger values after a space. It then reads
 * game fields by name through Get and Field. Fill, Pixel and Pin set texture pixels and fish
 * positions so outcomes do not hang on the loaded art or on fish wandering.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BRIRIVO.Tests
{
    /// <summary>
    /// The Fish column (add, remove with the net, starfish, paint) and the Plants column (add, remove), then the
    /// rules they rest on. The stand-in's art is opaque black, so tests colour the textures they need.
    /// </summary>
    public class FishAndPlantTests
    {
        static void Fill(Texture2D texture, Rectangle area, Color color)
        {
            // One colour per pixel of the area, so a 32x64 area takes 2048 entries, the count
            // SetData expects for that rectangle on level 0.
            Color[] pixels = Enumerable.Repeat(color, area.Width * area.Height).ToArray();
            texture.SetData(0, area, pixels, 0, pixels.Length, SetDataOptions.None);
        }

        static Color Pixel(Texture2D texture, int x, int y)
        {
            // A 1x1 rectangle reads exactly the one pixel at (x, y) into a one-element array.
            Color[] pixel = new Color[1];
            texture.GetData(0, new Rectangle(x, y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        // Holds a fish still at (x, y) in the tank, which the camera shows at screen (640 + x, 360 - y).
        static void Pin(Fish fish, float x, float y)
        {
            // Every entry of movement gets the same point, so the fish has no other point to
            // travel to.
            Vector3 at = new Vector3(x, y, -500);
            fish.movement = new Vector3[] { at, at, at, at };
        }

        [Fact]
        public void AddFishPutsTheChosenFishInTheTank()
        {
            using (TankGame game = new TankGame())
            {
                // The first DPadRight and A open Add Fish; the second DPadRight moves off the
                // first fish in the bag before A adds, so the second bag entry is the one added.
                game.Press("DPadRight", "A", "DPadRight", "A");
                List<Fish> fish = game.Get<List<Fish>>("fish");
                Assert.Equal("blackclownfish", Assert.Single(fish).Filename);
                Assert.Contains(": add to tank\n", game.Screen);
            }
        }

        [Fact]
        public void RemoveFishNetsTheFishUnderTheTarget()
        {
            using (TankGame game = new TankGame())
            {
                // Adds one fish, backs out with B, moves down to the net and opens it; the fish is
                // pinned under the centred target before A casts.
                game.Press("DPadRight", "A", "A", "B", "DPadDown", "A");
                List<Fish> fish = game.Get<List<Fish>>("fish");
                Pin(fish[0], 0, 0);
                game.Press("A");
                Assert.Contains(": catch fish\n", game.Screen);
                // The list empties some frames after the cast, not on the A frame, so the test
                // waits up to 120 frames.
                Assert.True(game.StepUntil(() => fish.Count == 0, 120));
            }
        }

        [Fact]
        public void StarfishIsOfferedOnceItsAwardIsUnlocked()
        {
            using (TankGame game = new TankGame())
            {
                Button column = game.Get<Button>("buttonFish");
                game.Press("DPadRight", "DPadDown", "DPadDown");
                Assert.Equal(3, column.SubButtonIndex);
                // Unlocking the award turns the starfish on at once; one Step runs a frame with it
                // unlocked before the cursor goes up to index 2, whose A toggles the starfish off
                // and then on again.
                Main.Awards.UnlockAward(Main.Awards.Awards.Find(a => a.Name == "Starfish"), "Player");
                Assert.True(game.Get<bool>("isStarfishEnabled"));
                game.Step();
                game.Press("DPadUp", "A");
                Assert.Equal(2, column.SubButtonIndex);
                Assert.False(game.Get<bool>("isStarfishEnabled"));
                game.Press("A");
                Assert.True(game.Get<bool>("isStarfishEnabled"));

                // It crawls toward a target far below and left, which is not yet reached; on it, it picks another.
                Starfish starfish = game.Get<Starfish>("starfish");
                Vector3 from = TankGame.Field<Vector3>(starfish, "position");
                // The target is 100 below and 100 left of the start, far enough that 60 frames do
                // not reach it, so GoToPosition must stay unchanged.
                Vector3 target = new Vector3(from.X - 100, from.Y - 100, from.Z);
                starfish.GoToPosition = target;
                game.Step(60);
                Vector3 now = TankGame.Field<Vector3>(starfish, "position");
                Assert.Equal(target, starfish.GoToPosition);
                Assert.True(now.X < from.X && now.Y < from.Y, "the starfish moved away from its target");
                // Setting the target to where the starfish already stands makes it reached, so the
                // next frame must choose a different target.
                starfish.GoToPosition = now;
                game.Step();
                Assert.NotEqual(now, starfish.GoToPosition);
            }
        }

        [Fact]
        public void PaintFishPaintsThePickedColourWithTheBrushAtTheCursor()
        {
            using (TankGame game = new TankGame())
            {
                Color blue = new Color(0, 0, 255);
                // Content.Load returns the content manager's cached instance, so filling these
                // textures changes the ones the game paints with.
                Texture2D paint = game.Game.Content.Load<Texture2D>(@"Menu\Paint\Paintfishtexture");
                Texture2D picker = game.Game.Content.Load<Texture2D>(@"Menu\Paint\Picker");
                Texture2D block = game.Game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\block1");
                Texture2D brush = game.Game.Content.Load<Texture2D>(@"Menu\Paint\Brushes\Brush");
                // Brush 0 is white, brush 1 white on its left half; the picker is blue left of column 80, red after.
                Fill(brush, new Rectangle(0, 0, 64, 64), Color.White);
                Fill(block, new Rectangle(0, 0, 32, 64), Color.White);
                // The transparent right half means brush 1 lays colour only through its left 32
                // columns.
                Fill(block, new Rectangle(32, 0, 32, 64), Color.TransparentBlack);
                Fill(picker, new Rectangle(0, 0, 80, 256), blue);
                Fill(picker, new Rectangle(80, 0, 176, 256), Color.Red);

                // The cursor starts at (640, 290), over paint texture pixel (410, 260); the picker at its column 66.
                game.Press("DPadRight", "DPadUp", "A", "RightTrigger 1", "RightTrigger 0");
                // Picker column 66 is below 80, so the single paint is blue.
                Assert.Equal(blue.PackedValue, Pixel(paint, 410, 260).PackedValue);

                // A still cursor paints once. The picker moves a pixel a frame and the cursor 100 pixels a second:
                // 36 frames on, 60 pixels right and on picker column 102, the next brush paints its left half only.
                Assert.Equal(Color.Black.PackedValue, Pixel(paint, 450, 260).PackedValue);
                // RightShoulder moves to brush 1, the half-white block. The 36 frames are 3
                // presses, 29 steps and 4 presses. That puts the cursor at 410 + 60 = 470 and the
                // picker at 66 + 36 = 102, which is red.
                game.Press("RightStick 1 0", "LeftStick 1 0", "RightShoulder");
                game.Step(29);
                game.Press("LeftStick 0 0", "RightStick 0 0", "RightTrigger 1", "RightTrigger 0");
                // With the 64-pixel brush centred on 470, pixel 450 falls in its white left half
                // and 485 in its transparent right half, which stays black.
                Assert.Equal(Color.Red.PackedValue, Pixel(paint, 450, 260).PackedValue);
                Assert.Equal(Color.Black.PackedValue, Pixel(paint, 485, 260).PackedValue);
            }
        }

        [Fact]
        public void AddPlantPlacesTheChosenPlantWhereTheMarkerIsAtItsScale()
        {
            using (TankGame game = new TankGame())
            {
                // Choose the second plant, move the marker right from (550, 550), scale up, place.
                game.Press("DPadRight", "DPadRight", "A", "DPadRight", "A", "LeftStick 1 0");
                // About 20 frames of right stick move the marker from x 550 into the 640 to 670
                // range checked below.
                game.Step(20);
                game.Press("LeftStick 0 0", "A", "LeftStick 0 1");
                game.Step(20);
                game.Press("LeftStick 0 0", "A");
                Plant plant = Assert.Single(game.Get<List<Plant>>("plants"));
                Assert.Equal("Plant2X", plant.Filename);
                Assert.InRange(plant.Scale, 230, 260);
                Assert.InRange(plant.Position2D.X, 640, 670);
                // Y is exact because only the X stick moved the marker.
                Assert.Equal(560, plant.Position2D.Y);
            }
        }

        [Fact]
        public void RemovePlantPullsOutThePlantUnderTheTarget()
        {
            using (TankGame game = new TankGame())
            {
                // A plant placed at the marker's start stands under the centred target.
                game.Press("DPadRight", "DPadRight", "A", "A", "A", "A", "B", "B", "DPadDown", "A");
                List<Plant> plants = game.Get<List<Plant>>("plants");
                Assert.Single(plants);
                game.Press("A");
                Assert.True(game.StepUntil(() => plants.Count == 0, 120));
            }
        }

        [Fact]
        public void AddFishStopsAtSixtyFish()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadRight", "A");
                // One A beyond the cap, so the 61st press must be refused.
                game.Press(Enumerable.Repeat("A", 61).ToArray());
                Assert.Equal(60, game.Get<List<Fish>>("fish").Count);
                Assert.False(game.Get<AddFish>("addFishMenu").canAddMoreFish);
            }
        }

        [Fact]
        public void PremiumFishOpenTheMarketplaceInTrialAndAreAddedInTheFullVersion()
        {
            using (TankGame game = new TankGame())
            {
                List<Fish> fish = game.Get<List<Fish>>("fish");
                // The bag ends with queenfish (12), blue&yellow (13) ... Paintfish (17); left of the first is 17.
                game.Press("DPadRight", "A");
                // From the first fish, 1 left wraps to Paintfish (17), 4 more reach blue&yellow
                // (13), and 1 more reaches queenfish (12). In trial each A opens the marketplace
                // and B closes it, adding nothing.
                foreach (int left in new[] { 1, 4, 1 })
                {
                    game.Press(Enumerable.Repeat("DPadLeft", left).ToArray());
                    game.Press("A");
                    Assert.True(Guide.IsVisible);
                    game.Press("B");
                }
                Assert.Empty(fish);

                Guide.SimulateTrialMode = false;
                // The cursor is still on queenfish, so the adds run 12, 13 and 17, the order
                // asserted below.
                game.Press("A", "DPadRight", "A", "DPadRight", "DPadRight", "DPadRight", "DPadRight", "A");
                Assert.False(Guide.IsVisible);
                Assert.Equal(new[] { "queenfish", "blue&yellow", "Paintfish" }, fish.Select(f => f.Filename));
            }
        }

        [Fact]
        public void NetCatchesOnlyTheFishUnderTheTargetTheStickMoved()
        {
            using (TankGame game = new TankGame())
            {
                // Two A presses after entering add two fish; B, DPadDown and A then open the net.
                game.Press("DPadRight", "A", "A", "A", "B", "DPadDown", "A");
                List<Fish> fish = game.Get<List<Fish>>("fish");
                Fish centre = fish[0];
                // The target moves 4 pixels a frame: 50 frames take it 200 pixels right.
                game.Press("LeftStick 1 0");
                game.Step(45);
                game.Press("LeftStick 0 0");
                Pin(centre, 0, 0);
                // Tank x 200 is screen x 840, where the moved target now sits. The centre fish at
                // screen 640 is no longer under it and must survive.
                Pin(fish[1], 200, 0);
                game.Press("A");
                Assert.True(game.StepUntil(() => fish.Count < 2, 120));
                Assert.Same(centre, Assert.Single(fish));
            }
        }

        [Fact]
        public void PlantMarkerRefusesSpotsTheRockMaskOrAPlantTakes()
        {
            using (TankGame game = new TankGame())
            {
                Rocks rocks = game.Get<Rocks>("rocks");
                Texture2D mask = rocks.rocksMask[rocks.SelectedIndex];
                AddPlant addPlant = game.Get<AddPlant>("addPlantMenu");
                // The marker starts at (550, 550) and tests the mask at (590, 560).
                game.Press("DPadRight", "DPadRight", "A", "A");
                foreach (Color blocked in new[] { Color.Red, Color.Magenta, Color.White })
                {
                    Fill(mask, new Rectangle(590, 560, 1, 1), blocked);
                    // A frame runs with the new mask pixel before A tries to fix the spot.
                    game.Step();
                    game.Press("A");
                    // Red, Magenta and White all block. Magenta shows as a magenta marker, the
                    // others as red, and the marker never enters scaling.
                    Assert.Equal(blocked == Color.Magenta ? Color.Magenta : Color.Red, addPlant.Color);
                    Assert.False(addPlant.isScaling);
                }
                Fill(mask, new Rectangle(590, 560, 1, 1), Color.Black);
                game.Step();
                // On black the first A fixes the spot and the second places the plant.
                game.Press("A", "A");
                Assert.Single(game.Get<List<Plant>>("plants"));

                // The same spot is now taken by that plant, so the marker turns red and stays out
                // of scaling.
                game.Press("A");
                Assert.Equal(Color.Red, addPlant.Color);
                Assert.False(addPlant.isScaling);
            }
        }
    }
}
