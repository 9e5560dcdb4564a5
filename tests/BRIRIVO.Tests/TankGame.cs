/*
 * Runs the real game in-process for tests: each TankGame points the game at its own temporary
 * storage and gamertag through environment variables, clears static state, starts Main and ticks
 * until the tank has loaded. Tests then drive it with Press, Step and StepUntil and inspect it
 * through the screen text, the collected trace lines, fields read by reflection and the save
 * files. The environment variables, TankSettings, Guide, Controller and trace listeners are
 * process-wide, which is why parallel test runs are turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRIRIVO.Tests
{
    /// <summary>
    /// Starts the real game on a fresh storage folder, steps it frame by frame and presses buttons through the
    /// controller stand-in.
    /// </summary>
    sealed class TankGame : IDisposable
    {
        /// <summary>
        /// Collects every trace message so tests can search what the game logged; the list is
        /// locked here and in TraceCount.
        /// </summary>
        sealed class Lines : TraceListener
        {
            public readonly List<string> All = new List<string>();
            public override void Write(string message) { lock (All) All.Add(message); }
            public override void WriteLine(string message) { lock (All) All.Add(message); }
        }

        readonly Lines trace = new Lines();
        public readonly Main Game;
        public readonly string Storage;

        public TankGame(string gamertag = "Player", string friends = "", string storage = null, bool trial = true)
        {
            // Passing an existing storage lets a second game read what a first one saved.
            Storage = storage ?? NewStorage();
            Environment.SetEnvironmentVariable("XNA_STORAGE", Storage);
            Environment.SetEnvironmentVariable("XNA_GAMERTAG", gamertag);
            Environment.SetEnvironmentVariable("XNA_FRIENDS", friends);
            Controller.Reset();
            Guide.Reset();
            Guide.SimulateTrialMode = trial;
            // TankSettings keeps its values in static fields: a new game starts as a new process would.
            foreach (FieldInfo setting in typeof(TankSettings).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                setting.SetValue(null, null);
            MediaPlayer.Stop();
            Trace.Listeners.Add(trace);
            Game = new Main();
            Game.Start();
            // Loading must have ended and the menu must show Exit within 3000 frames, or the
            // constructor fails the test.
            Assert.True(StepUntil(() => !Get<bool>("loading") && Screen.Contains("Exit"), 3000), "the tank never loaded");
        }

        /// <summary>A fresh storage root whose save folder holds the given files: text as it is, others as XML.</summary>
        public static string NewStorage(params KeyValuePair<string, object>[] files)
        {
            // A GUID name keeps every storage root apart; the save folder inside is myFishTank, as
            // Folder expects.
            string storage = Path.Combine(Path.GetTempPath(), "tank-" + Guid.NewGuid().ToString("N"));
            string folder = Directory.CreateDirectory(Path.Combine(storage, "myFishTank")).FullName;
            foreach (KeyValuePair<string, object> file in files)
            {
                // Strings are written as they are, which lets tests plant unreadable files.
                if (file.Value is string)
                {
                    File.WriteAllText(Path.Combine(folder, file.Key), (string)file.Value);
                    continue;
                }
                using (FileStream stream = File.Create(Path.Combine(folder, file.Key)))
                {
                    new XmlSerializer(file.Value.GetType()).Serialize(stream, file.Value);
                }
            }
            return storage;
        }

        /// <summary>Every pixel of the texture, packed.</summary>
        public static uint[] Pixels(Texture2D texture)
        {
            Color[] colors = new Color[texture.Width * texture.Height];
            texture.GetData(0, null, colors, 0, colors.Length);
            return colors.Select(c => c.PackedValue).ToArray();
        }

        public string Folder { get { return Path.Combine(Storage, "myFishTank"); } }

        public string Screen { get { return ScreenText.Dump(); } }

        public bool Traced(string text)
        {
            return TraceCount(text) > 0;
        }

        public int TraceCount(string text)
        {
            // Counts lines that contain the text anywhere, not exact matches.
            lock (trace.All) return trace.All.FindAll(l => l.Contains(text)).Count;
        }

        /// <summary>The entries of fishTankAwards.xml as award|gamertag|progress, joined by |.</summary>
        public string SavedAwards()
        {
            // A missing file or element throws and fails the test.
            return string.Join("|", XDocument.Load(Path.Combine(Folder, "fishTankAwards.xml")).Root.Elements("AwardProgress")
                .Select(e => e.Element("Award").Element("Name").Value + "|" + e.Element("Gamertag").Value + "|" + e.Element("Progress").Value));
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Game.Tick();
        }

        /// <summary>
        /// Checks before each tick and once after the last, so frames 1 means check, tick, check
        /// again; it returns true if the condition holds after at most that many ticks.
        /// </summary>
        public bool StepUntil(Func<bool> condition, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition())
                    return true;
                Game.Tick();
            }
            return condition();
        }

        /// <summary>Presses each command in turn, one a frame, then lets a few frames pass.</summary>
        public void Press(params string[] commands)
        {
            foreach (string command in commands)
            {
                Controller.Enqueue(command);
                // Each command gets two frames, and the whole sequence three more at the end.
                Step(2);
            }
            Step(3);
        }

        public T Get<T>(string field)
        {
            return Field<T>(Game, field);
        }

        public static T Field<T>(object owner, string field)
        {
            Type type = owner.GetType();
            FieldInfo info = null;
            // Walks up the base types because GetField does not return private fields declared on
            // a base class; if no type has the field, info stays null and GetValue throws.
            for (; info == null && type != null; type = type.BaseType)
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)info.GetValue(owner);
        }

        public void Dispose()
        {
            // The listener is removed first so that no more of this game's traces are collected.
            Trace.Listeners.Remove(trace);
            Game.Dispose();
            Controller.Reset();
        }
    }
}
