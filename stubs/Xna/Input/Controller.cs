// Stand-in for the Xbox 360 controller (no XNA type): pad One's state comes from commands, one line each, from
// standard input or from tests (Enqueue). At most one command is taken per frame. Buttons are pressed for one
// frame and released on the next, which takes no command; sticks and triggers hold until changed; `wait N`
// lets N frames pass; `screen` prints the text drawn in the last frame. While the Guide is visible it takes the
// commands instead.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Input
{
    public static class Controller
    {
        static readonly string[] ButtonNames = { "A", "B", "X", "Y", "Start", "Back", "LeftShoulder", "RightShoulder", "DPadUp", "DPadDown", "DPadLeft", "DPadRight" };
        static readonly Queue<string> commands = new Queue<string>();
        static int waitFrames;

        internal static Buttons Pressed;
        internal static Vector2 LeftStick;
        internal static Vector2 RightStick;
        internal static float LeftTrigger;
        internal static float RightTrigger;

        public static void Enqueue(string command)
        {
            lock (commands)
            {
                commands.Enqueue(command);
            }
        }

        public static void Reset()
        {
            lock (commands)
            {
                commands.Clear();
            }
            waitFrames = 0;
            Pressed = 0;
            LeftStick = RightStick = Vector2.Zero;
            LeftTrigger = RightTrigger = 0;
        }

        internal static void StartConsoleInput()
        {
            Thread thread = new Thread(delegate()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Enqueue(line);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        internal static void NextFrame()
        {
            if (Pressed != 0)
            {
                Pressed = 0;
                return;
            }
            if (waitFrames > 0)
            {
                waitFrames--;
                return;
            }
            string command;
            lock (commands)
            {
                if (commands.Count == 0)
                {
                    return;
                }
                command = commands.Dequeue().Trim();
            }
            string[] words = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int frames;
            float x, y;
            if (words.Length == 0)
            {
            }
            else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames))
            {
                waitFrames = frames;
            }
            else if (command == "screen")
            {
                Console.Out.Write(ScreenText.Dump());
            }
            else if (Guide.IsVisible)
            {
                Guide.TakeCommand(command);
            }
            else if (words.Length == 1 && Array.IndexOf(ButtonNames, command) >= 0)
            {
                Pressed = (Buttons)Enum.Parse(typeof(Buttons), command);
            }
            else if (words.Length == 3 && words[0] == "LeftStick" && Number(words[1], out x) && Number(words[2], out y))
            {
                LeftStick = new Vector2(x, y);
            }
            else if (words.Length == 3 && words[0] == "RightStick" && Number(words[1], out x) && Number(words[2], out y))
            {
                RightStick = new Vector2(x, y);
            }
            else if (words.Length == 2 && words[0] == "LeftTrigger" && Number(words[1], out x))
            {
                LeftTrigger = x;
            }
            else if (words.Length == 2 && words[0] == "RightTrigger" && Number(words[1], out x))
            {
                RightTrigger = x;
            }
            else
            {
                Console.Out.WriteLine("Unknown controller command: " + command);
            }
        }

        static bool Number(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
