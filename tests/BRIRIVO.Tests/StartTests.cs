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
    }
}
