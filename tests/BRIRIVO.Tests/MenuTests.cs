/*
 * Walks the menu with the pad and checks game state, the screen trace and traced sounds after each
 * press. DPadLeft and DPadRight move between columns, wrapping from the first column to the last,
 * DPadUp and DPadDown move between a column's entries, and A fires the selected one. Music tests
 * first build media source folders and name them in XNA_MUSIC through Sources. Dispose clears that
 * variable, stops the static MediaPlayer and deletes the folders, so no song or source carries
 * over to the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace BRIRIVO.Tests
{
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test class instance, so tests never share song files.
        /// </summary>
        readonly string music = Path.Combine(Path.GetTempPath(), "music-" + Guid.NewGuid().ToString("N"));

        /// <summary>Makes media source folders holding small dummy songs and names them in XNA_MUSIC.</summary>
        void Sources(params string[] folders)
        {
            List<string> paths = new List<string>();
            foreach (string folder in folders)
            {
                // The first part names the folder and each later part a song file in it:
                // Rock/one/two gives a Rock folder holding one.mp3 and two.mp3.
                string[] parts = folder.Split('/');
                string path = Path.Combine(music, parts[0]);
                Directory.CreateDirectory(path);
                for (int i = 1; i < parts.Length; i++)
                    File.WriteAllBytes(Path.Combine(path, parts[i] + ".mp3"), new byte[] { 0xFF, 0xFB, 0x90, 0 });
                paths.Add(path);
            }
            // The folders are joined with the platform's path separator, in the order given.
            Environment.SetEnvironmentVariable("XNA_MUSIC", string.Join(Path.PathSeparator.ToString(), paths));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XNA_MUSIC", null);
            // MediaPlayer is static, so a song left playing would change the next test's
            // MediaPlayer.State.
            MediaPlayer.Stop();
            if (Directory.Exists(music))
                Directory.Delete(music, true);
        }

        [Fact]
        public void NavigationMovesBetweenColumnsAndEntries()
        {
            using (TankGame game = new TankGame())
            {
                List<Button> buttons = game.Get<List<Button>>("buttons");
                // From column 0, one DPadRight selects column 1 at entry 0, clears column 0's
                // entry to -1 and swaps which column's entries are drawn.
                game.Press("DPadRight");
                Assert.Equal(1, game.Get<int>("menuButtonIndex"));
                Assert.Equal(-1, buttons[0].SubButtonIndex);
                Assert.Equal(0, buttons[1].SubButtonIndex);
                Assert.Contains(": Add Fish\n", game.Screen);
                Assert.DoesNotContain(": Wallpaper\n", game.Screen);
                Assert.True(game.Traced(@"Sound: Sounds\MenuSwoosh"));
                game.Press("DPadDown");
                Assert.Equal(1, buttons[1].SubButtonIndex);
            }
        }

        [Fact]
        public void BHidesTheMenuNavigationShowsItAgain()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("B");
                Assert.False(game.Get<bool>("showButtons"));
                game.Step(60);
                Assert.DoesNotContain(": Exit\n", game.Screen);
                // Hidden, the menu fires no entry, though A still taps the glass.
                game.Press("A");
                Assert.Equal(0, game.Get<Background>("background").SelectedIndex);
                Assert.True(game.Traced(@"Sound: Sounds\TapGlass"));
                // Any navigation press brings the menu back.
                game.Press("DPadDown");
                Assert.True(game.Get<bool>("showButtons"));
                Assert.Contains(": Exit\n", game.Screen);
            }
        }

        [Fact]
        public void MenuHidesAfterFiveSecondsUnlessAnEntryIsInUse()
        {
            using (TankGame game = new TankGame())
            {
                game.Press("DPadDown");
                // Still shown after 270 steps; hiding within the next 60 puts the limit between
                // 270 and 330 steps.
                game.Step(270);
                Assert.True(game.Get<bool>("showButtons"));
                Assert.True(game.StepUntil(() => !game.Get<bool>("showButtons"), 60));
                // An entry in use keeps the menu up through 400 steps, well past the limit, and B
                // then hides it.
                game.Press("DPadUp", "A");
                game.Step(400);
                Assert.True(game.Get<bool>("showButtons"));
                game.Press("B");
                Assert.False(game.Get<bool>("showButtons"));
            }
        }

        [Fact]
        public void XTapsTheGlass()
        {
            using (TankGame game = new TankGame())
            {
                // B hides the menu first, and the check below shows that hiding alone taps
                // nothing.
                game.Press("B");
                Assert.False(game.Traced(@"Sound: Sounds\TapGlass"));
                game.Press("X");
                Assert.True(game.Traced(@"Sound: Sounds\TapGlass"));
            }
        }

        [Fact]
        public void SelectDeviceSwitchesTheSourceThatPlays()
        {
            // Two sources, Rock holding one.mp3 and Jazz holding two.mp3; A on Select Device
            // (column 4, entry 0) switches to Jazz, and A on the entry below plays from it.
            Sources("Rock/one", "Jazz/two");
            using (TankGame game = new TankGame())
            {
                game.Press("DPadRight", "DPadRight", "DPadRight", "DPadRight", "A");
                Assert.Contains(": Device: Jazz\n", game.Screen);
                game.Press("DPadDown", "A");
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal("two", MediaPlayer.Queue.ActiveSong.Name);
            }
        }

        [Fact]
        public void PlayRandomPlaysASongOfTheSource()
        {
            Sources("Rock/one/two");
            using (TankGame game = new TankGame())
            {
                // Four DPadLeft wrap from column 0 to column 4, the same column four DPadRight
                // reach in the test above.
                game.Press("DPadLeft", "DPadLeft", "DPadLeft", "DPadLeft", "A");
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // A song's artist is the name of its source folder.
                Assert.Equal("Rock", MediaPlayer.Queue.ActiveSong.Artist.ToString());
                Assert.True(game.Traced("Random Song"));
            }
        }

        [Fact]
        public void StopMusicStopsIt()
        {
            Sources("Rock/one");
            using (TankGame game = new TankGame())
            {
                // DPadDown lands on entry 2, Stop Music, which is checked below before it is
                // fired.
                game.Press("DPadLeft", "DPadLeft", "DPadLeft", "DPadLeft", "A", "DPadDown");
                Assert.Equal(2, game.Get<List<Button>>("buttons")[4].SubButtonIndex);
                game.Press("A");
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            }
        }

        [Fact]
        public void DisplayTimeShowsAndHidesTheClock()
        {
            using (TankGame game = new TankGame())
            {
                // Two DPadLeft wrap to column 6, whose first entry toggles the clock.
                game.Press("DPadLeft", "DPadLeft", "A");
                Assert.True(TankSettings.DisplayTime);
                // A line at ,590 appears in the screen trace only while the clock is shown.
                Assert.Contains(",590: ", game.Screen);
                game.Press("A");
                Assert.False(TankSettings.DisplayTime);
                Assert.DoesNotContain(",590: ", game.Screen);
            }
        }

        [Fact]
        public void BubbleSoundsSwitchTheBubblingOffAndOn()
        {
            using (TankGame game = new TankGame())
            {
                Bubbles bubbles = game.Get<Bubbles>("bubbles");
                game.Press("DPadDown", "DPadDown", "DPadDown", "A", "DPadLeft", "DPadLeft", "DPadDown", "A");
                Assert.False(bubbles.isBubbleSoundEnabled);
                Assert.Contains(": Bubble Sounds: Off\n", game.Screen);
                // Checks the bubble sound instance itself, read by field name, so the sound is
                // really stopped and not only labelled Off.
                Assert.Equal(SoundState.Stopped, TankGame.Field<SoundEffectInstance>(bubbles, "sfxInstance").State);
                game.Press("A");
                Assert.Contains(": Bubble Sounds: On\n", game.Screen);
                Assert.Equal(SoundState.Playing, TankGame.Field<SoundEffectInstance>(bubbles, "sfxInstance").State);
            }
        }

        [Fact]
        public void AboutOpensAndClosesWithAOrB()
        {
            using (TankGame game = new TankGame())
            {
                About about = game.Get<About>("about");
                // Column 6, entry 2, opens About.
                game.Press("DPadLeft", "DPadLeft", "DPadDown", "DPadDown", "A");
                Assert.True(about.isEnabled);
                // While it is open the menu does not move.
                game.Press("DPadRight");
                Assert.Equal(6, game.Get<int>("menuButtonIndex"));
                // A closes it, and since the entry stays selected, the next A opens it again.
                game.Press("A");
                Assert.False(about.isEnabled);
                game.Press("A");
                Assert.True(about.isEnabled);
                // B closes it and, unlike A, also clears the selected entry.
                game.Press("B");
                Assert.False(about.isEnabled);
                Assert.False(game.Get<bool>("menuEntrySelected"));
            }
        }

        [Fact]
        public void DisabledEntriesAreSkipped()
        {
            // A single source leaves Select Device disabled.
            Sources("Rock/one");
            using (TankGame game = new TankGame())
            {
                List<Button> buttons = game.Get<List<Button>>("buttons");
                // Clear tank, on an empty tank.
                Assert.False(buttons[0].ButtonList[7].isEnabled);
                // With Clear tank (entry 7) disabled, DPadUp from entry 0 wraps past it to 6, and
                // DPadDown from 6 wraps back to 0.
                game.Press("DPadUp");
                Assert.Equal(6, buttons[0].SubButtonIndex);
                game.Press("DPadDown");
                Assert.Equal(0, buttons[0].SubButtonIndex);
                // Starfish, before its award.
                game.Press("DPadRight", "DPadDown", "DPadDown");
                Assert.Equal(3, buttons[1].SubButtonIndex);
                game.Press("DPadUp");
                Assert.Equal(1, buttons[1].SubButtonIndex);
                // Select Device with one source, and Stop Music while nothing plays.
                game.Press("DPadRight", "DPadRight", "DPadRight");
                // Entering column 4 skips disabled entry 0 and lands on 1; neither Up nor Down can
                // move from it, because Stop Music is disabled too while nothing plays.
                Assert.Equal(1, buttons[4].SubButtonIndex);
                game.Press("DPadUp");
                Assert.Equal(1, buttons[4].SubButtonIndex);
                game.Press("DPadDown");
                Assert.Equal(1, buttons[4].SubButtonIndex);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            }
        }
    }
}
