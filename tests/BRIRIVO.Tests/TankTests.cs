/*
 * Presses through the Tank menu column to check that wallpaper, feature and gravel step forward
 * with A and back with X and wrap at both ends, that the bubbles and the UV light cycle with their
 * sounds, and that clearing the tank removes the fish and the feature. Each test starts a fresh
 * game, so every selection begins at 0 and the menu on its first column.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace BRIRIVO.Tests
{
    public class TankTests
    {
        [Fact]
        public void WallpaperStepsWithANextAndXPrevious()
        {
            using (TankGame game = new TankGame())
            {
                Assert.Contains(": previous\n", game.Screen);
                Assert.Contains(": next\n", game.Screen);
                // From 0, A, A and X give 0+1+1-1 = 1, and TankSettings holds the same value.
                game.Press("A", "A", "X");
                Assert.Equal(1, game.Get<Background>("background").SelectedIndex);
                Assert.Equal(1, TankSettings.WallpaperID);
            }
        }

        [Fact]
        public void FeatureStepsWithANextAndXPrevious()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadDown", "A", "A", "X");
                Rocks rocks = game.Get<Rocks>("rocks");
                Assert.Equal(1, rocks.SelectedIndex);
                Assert.Equal(1, TankSettings.FeatureID);
                // Stepping the feature must not leave it marked as changed or trace a Draw line.
                Assert.False(rocks.hasChanged);
                Assert.False(game.Traced("Draw: "));
            }
        }

        [Fact]
        public void GravelStepsWithANextAndXPrevious()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadDown", "DPadDown", "A", "A", "X");
                Assert.Equal(1, game.Get<Gravel>("gravel").SelectedIndex);
                Assert.Equal(1, TankSettings.GravelID);
            }
        }

        [Fact]
        public void BubblesCycleLeftRightNoneWithTheirSound()
        {
            using (TankGame game = new TankGame())
            {
                Bubbles bubbles = game.Get<Bubbles>("bubbles");
                SoundEffectInstance sound = TankGame.Field<SoundEffectInstance>(bubbles, "sfxInstance");
                Assert.Equal(Bubbles.bubbleType.None, bubbles.BubbleType);
                // The fourth entry cycles None to Left to Right to None, placing the bubbles at x
                // 100 and then 1000, with the sound panned fully left for Left.
                game.Press("DPadDown", "DPadDown", "DPadDown", "A");
                Assert.Equal(Bubbles.bubbleType.Left, bubbles.BubbleType);
                Assert.Equal(100, bubbles.Position.X);
                Assert.Equal(SoundState.Playing, sound.State);
                Assert.Equal(-1f, sound.Pan);
                game.Press("A");
                Assert.Equal(Bubbles.bubbleType.Right, bubbles.BubbleType);
                Assert.Equal(1000, bubbles.Position.X);
                game.Press("A");
                Assert.Equal(Bubbles.bubbleType.None, bubbles.BubbleType);
                Assert.Equal(SoundState.Stopped, sound.State);
            }
        }

        [Fact]
        public void UVLightSwitchesOnWithFlickerThenOff()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadDown", "DPadDown", "DPadDown", "DPadDown", "A");
                Assert.True(TankSettings.isUltraVioletLightOn);
                Assert.True(game.Traced(@"Sound: Sounds\SwitchOn"));
                Assert.False(game.Get<bool>("isUltraSwitchedOn"));
                // The switched-on flag lags the setting and turns true only after the flicker,
                // within 120 frames.
                Assert.True(game.StepUntil(() => game.Get<bool>("isUltraSwitchedOn"), 120));
                game.Press("A");
                Assert.False(TankSettings.isUltraVioletLightOn);
                Assert.True(game.Traced(@"Sound: Sounds\SwitchOff"));
                Assert.False(game.Traced("Draw: "));
            }
        }

        [Fact]
        public void ClearTankEmptiesFishAndFeature()
        {
            using (TankGame game = new TankGame())
            {
                // Adds one fish, returns to the Tank column and steps the feature to 1 at entry 1;
                // two ups then go 1 to 0 to 7, wrapping to the clear entry.
                game.Press("DPadRight", "A", "A", "B", "DPadLeft", "DPadDown", "A", "DPadUp", "DPadUp");
                Assert.Single(game.Get<List<Fish>>("fish"));
                Assert.Equal(7, game.Get<List<Button>>("buttons")[0].SubButtonIndex);
                game.Press("A");
                Assert.Empty(game.Get<List<Fish>>("fish"));
                // Clearing resets the feature to 0 as well as emptying the fish list.
                Assert.Equal(0, game.Get<Rocks>("rocks").SelectedIndex);
                Assert.Equal(0, TankSettings.FeatureID);
            }
        }

        [Fact]
        public void ColumnsWallpaperFeatureAndGravelWrapBothWays()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadLeft");
                // With eight columns, left from 0 wraps to 7 and right brings it back to 0.
                Assert.Equal(7, game.Get<int>("menuButtonIndex"));
                game.Press("DPadRight");
                Assert.Equal(0, game.Get<int>("menuButtonIndex"));
                Background background = game.Get<Background>("background");
                Rocks rocks = game.Get<Rocks>("rocks");
                Gravel gravel = game.Get<Gravel>("gravel");
                // The last wallpaper and the last two features are locked until their awards.
                game.Press("X");
                // X from 0 wraps to wallpaper 8, the last reachable one; A from there goes back to
                // 0.
                Assert.Equal(8, background.SelectedIndex);
                game.Press("A");
                Assert.Equal(0, background.SelectedIndex);
                game.Press("DPadDown", "X");
                Assert.Equal(13, rocks.SelectedIndex);
                game.Press("A");
                Assert.Equal(0, rocks.SelectedIndex);
                game.Press("DPadDown", "X");
                // Gravel wraps back to 3, and the setting follows.
                Assert.Equal(3, gravel.SelectedIndex);
                Assert.Equal(3, TankSettings.GravelID);
                game.Press("A");
                Assert.Equal(0, gravel.SelectedIndex);
            }
        }
    }
}
