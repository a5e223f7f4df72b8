using System;
using System.Globalization;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the program as the host does, in a fresh working folder, and runs host commands.
    /// </summary>
    public static class TestGame
    {
        private static StringWriter _log;

        public static string Dir { get; private set; }

        /// <summary>
        /// Opens the game from the boot scene; data, when given, is written to the data file first.
        /// </summary>
        public static void Open(string options, string data = null)
        {
            Dir = Path.Combine(Path.GetTempPath(), "unity-games-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
            Engine.PersistentDataPath = Dir;
            if (data != null)
                File.WriteAllText(Path.Combine(Dir, "data.txt"), data);

            _log = new StringWriter();
            Console.SetOut(_log);
            Program.Start(options.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Engine.Frames(2);
        }

        /// <summary>
        /// Runs host commands; false once the program has stopped.
        /// </summary>
        public static bool Run(params string[] commands)
        {
            bool running = true;
            foreach (string command in commands)
                running = Program.Execute(command);
            return running;
        }

        /// <summary>
        /// The host command that moves the mouse to where the main camera shows a world point.
        /// </summary>
        public static string Mouse(Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", screen.x, screen.y);
        }

        public static string DataFile
        {
            get
            {
                string path = Path.Combine(Dir, "data.txt");
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        public static string Log
        {
            get { return _log.ToString(); }
        }
    }
}
