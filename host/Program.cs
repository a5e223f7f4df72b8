/*
 * Runs the host from the command line. Main parses the options, builds the boot scene through
 * Start, then feeds each line of a script file or standard input to Execute. This goes on until
 * input ends, a quit command arrives or the engine reports a requested quit. Execute splits a line
 * into words and maps the first to engine calls: frame stepping, waiting, pointer and key input,
 * moving objects and printing the scene, resolving object paths through Engine.Find. A bad command
 * prints a message and the loop goes on.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part: builds the boot scene from the options, runs the frame loop and turns
    /// the player's commands into input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed to standard error after a parse error; the first four lines are the flags
        /// Options.Parse accepts, the rest the command words Execute understands.
        /// </summary>
        private const string Usage =
            "usage: --game backgammon|bowling|jengatrix|cookieblast|curling [--creator N] [--turn N]\n" +
            "  [--command OPEN_GAME|GAME_FINISHED] [--state WIN|LOSE|DRAW] [--opponent NAME]\n" +
            "  [--data empty|file|initial|fixed] [--share] [--extra] [--switch] [--game-switch]\n" +
            "  [--real-time] [--write-initial] [--write-coming] [--language NAME] [--script FILE]\n" +
            "commands: frames N | wait SECONDS | mouse X Y | down [PATH] | up [PATH] | click [PATH] |\n" +
            "  key NAME | place PATH X Y Z [RX RY RZ] | show [PATH] | quit";

        public static int Main(string[] args)
        {
            Options options;
            try
            {
                options = Options.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                // Exit code 2 means bad options; nothing is built, because Start runs only after
                // Parse succeeds.
                return 2;
            }
            Start(options);

            TextReader input = options.Script != null ? File.OpenText(options.Script) : Console.In;
            string line;
            // The loop body is empty: Execute does the work, and the loop ends at end of input or
            // when Execute returns false.
            while ((line = input.ReadLine()) != null && Execute(line))
            {
            }
            return 0;
        }

        public static void Start(string[] args)
        {
            Start(Options.Parse(args));
        }

        /// <summary>
        /// Builds the boot scene and runs its first frame, in which JavaEmulator sends its message.
        /// </summary>
        private static void Start(Options options)
        {
            // The engine is reset, the scene builders registered, the boot scene loaded by the
            // name Register gave it, and one frame run; Register has to come before LoadScene for
            // that name to be known.
            Engine.Reset();
            SceneList.Register(options);
            Engine.LoadScene(SceneList.Boot);
            Engine.Frame();
        }

        /// <summary>
        /// Runs one command; false once the program is to stop.
        /// </summary>
        public static bool Execute(string line)
        {
            // A null separator splits on any whitespace and RemoveEmptyEntries drops the gaps, so
            // "  frames   3 " gives the two words frames and 3.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing but still report whether a quit was
            // requested.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return !Engine.QuitRequested;

            try
            {
                switch (words[0])
                {
                    case "frames":
                        // A missing argument word raises IndexOutOfRangeException and a non-number
                        // FormatException, both reported below as a bad command.
                        Engine.Frames(int.Parse(words[1]));
                        break;
                    case "wait":
                        Engine.Wait(Number(words[1]));
                        break;
                    case "mouse":
                        Engine.MouseMove(new Vector3(Number(words[1]), Number(words[2]), 0));
                        break;
                    case "down":
                        Engine.MouseDown(words.Length > 1 ? Target(words[1]) : null);
                        break;
                    case "up":
                        Engine.MouseUp(words.Length > 1 ? Target(words[1]) : null);
                        break;
                    case "click":
                        // Press and release fall in separate frames, with one more frame after the
                        // release; the target path is resolved once for both.
                        GameObject target = words.Length > 1 ? Target(words[1]) : null;
                        Engine.MouseDown(target);
                        Engine.Frame();
                        Engine.MouseUp(target);
                        Engine.Frame();
                        break;
                    case "key":
                        // Parsing ignores case, so "space" names KeyCode.Space; an unknown name
                        // throws ArgumentException, reported as a bad command.
                        Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        break;
                    case "place":
                        Transform placed = Target(words[1]).transform;
                        placed.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                        // Rotation is set only when all three angles are present: "place Ball 0 1
                        // 2 90" has six words and moves the object without turning it.
                        if (words.Length > 7)
                            placed.rotation = Quaternion.Euler(Number(words[5]), Number(words[6]), Number(words[7]));
                        break;
                    case "show":
                        // With a path only the direct children of that object are listed; without
                        // one, every Text under every root.
                        if (words.Length > 1)
                            ShowChildren(Target(words[1]));
                        else
                            ShowTexts();
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
            }
            // Checked after the command, so a quit requested during the frames it ran also ends
            // Main's loop.
            return !Engine.QuitRequested;
        }

        private static float Number(string word)
        {
            // Invariant culture keeps "1.5" meaning one and a half whatever the machine's locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        private static GameObject Target(string path)
        {
            GameObject go = Engine.Find(path);
            // A missing object becomes an ArgumentException naming the path, which Execute reports
            // as a bad command.
            if (go == null)
                throw new ArgumentException("no object " + path);
            return go;
        }

        private static void ShowTexts()
        {
            foreach (GameObject root in Engine.Roots.ToList())
            {
                foreach (Text text in root.GetComponentsInChildren<Text>())
                    Console.WriteLine(PathOf(text.transform) + " = " + text.text);
            }
        }

        /// <summary>
        /// Prints each child's name, active flag, position and child count, and for one with a
        /// SpriteRenderer its sprite's name and its colour's alpha.
        /// </summary>
        private static void ShowChildren(GameObject parent)
        {
            foreach (Transform child in parent.transform)
            {
                Vector3 p = child.position;
                SpriteRenderer sprite = child.GetComponent<SpriteRenderer>();
                // The 0.## format gives at most two decimals and drops trailing zeros: 3.5 prints
                // as 3.5 and 0.1234 as 0.12.
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} active={1} position=({2:0.##}, {3:0.##}, {4:0.##}) children={5}{6}",
                    child.name, child.gameObject.activeSelf, p.x, p.y, p.z, child.childCount,
                    sprite == null ? "" : string.Format(CultureInfo.InvariantCulture, " sprite={0} alpha={1:0.##}",
                        sprite.sprite == null ? "none" : sprite.sprite.name, sprite.color.a)));
            }
        }

        private static string PathOf(Transform transform)
        {
            // Joins names from the root down with slashes, so a Text named RollText under Canvas
            // prints as Canvas/RollText.
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }
    }
}
