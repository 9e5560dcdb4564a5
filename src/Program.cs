using System;
using System.Diagnostics;

namespace BRIRIVO
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            Trace.AutoFlush = true;

            using (Main game = new Main())
            {
                game.Run();
            }
        }
    }
}
