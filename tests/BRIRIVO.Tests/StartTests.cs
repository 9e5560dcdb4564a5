/*
 * Checks that a fresh start prompts for a storage device, reaches the tank with all eight menu
 * labels and creates the save folder, and that deleting the storage during play makes the game
 * prompt again and recreate the folder.
 */
using System.IO;
using Xunit;

namespace BRIRIVO.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReachesTheTankWithItsMenu()
        {
            using (TankGame game = new TankGame())
            {
                Assert.True(game.Traced("End Prompt for device:"));
                foreach (string label in new[] { "Tank", "Fish", "Plants", "LIVE", "Music", "Awards", "Options", "Exit" })
                    Assert.Contains(": " + label + "\n", game.Screen);
                Assert.True(Directory.Exists(game.Folder));
            }
        }

        [Fact]
        public void AStorageDevicePulledOutDuringPlayIsPromptedForAgain()
        {
            using (TankGame game = new TankGame())
            {
                Assert.Equal(1, game.TraceCount("LoadTank - Prompt for device:"));
                Directory.Delete(game.Storage, true);
                // Deleting the whole storage root must bring a second prompt within the default
                // 600 frames.
                Assert.True(game.StepUntil(() => game.TraceCount("LoadTank - Prompt for device:") == 2));
                Assert.True(Directory.Exists(game.Folder));
                game.Press("DPadDown");
                Assert.Contains(": Exit\n", game.Screen);
            }
        }
    }
}
