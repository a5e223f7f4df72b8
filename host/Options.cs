/*
 * Turns the command-line words into an Options object whose public fields start at fixed defaults
 * and are overwritten by each recognised flag. Parse walks the array once. A flag that takes a
 * value calls Value, which moves the shared index onto that value, and enum values go through the
 * generic Parse. Unknown flags, a flag without its value, an unknown enum or --data name and a run
 * without --game all raise ArgumentException, which Program.Main catches to print its usage text.
 */
using System;

namespace Host
{
    /// <summary>
    /// The start options: what JavaEmulator's Inspector fields would hold.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Has no default of its own: Parse throws unless --game appeared, so an Options returned
        /// by Parse always has it set.
        /// </summary>
        public JavaEmulator.GameEnum Game;
        public JavaEmulator.CommandEnum Command = JavaEmulator.CommandEnum.OPEN_GAME;
        public JavaEmulator.GameStateEnum State = JavaEmulator.GameStateEnum.WIN;
        public int Creator = 1;
        public int Turn = 1;
        public string Opponent = "Opponent";
        /// <summary>
        /// Holds one of the four names Parse accepts; SceneList turns it into three emulator flags,
        /// and "file" sets none of them.
        /// </summary>
        public string Data = "empty";
        public bool Share;
        public bool Extra;
        public bool Switch;
        public bool GameSwitch;
        public bool RealTime;
        public bool WriteInitial;
        public bool WriteComing;
        /// <summary>
        /// Language and Script stay null unless given: a null Language leaves the loader's default
        /// alone, and a null Script makes Main read commands from standard input.
        /// </summary>
        public string Language;
        public string Script;

        public static Options Parse(string[] args)
        {
            Options options = new Options();
            // Needed because Game's enum default cannot show whether --game was given.
            bool hasGame = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--game":
                        // Value leaves i on the value word, so the loop's i++ lands on the next
                        // flag: in "--game bowling --share", i goes 0, then 1 inside Value, then
                        // 2.
                        options.Game = Parse<JavaEmulator.GameEnum>(Value(args, ref i));
                        hasGame = true;
                        break;
                    case "--command":
                        options.Command = Parse<JavaEmulator.CommandEnum>(Value(args, ref i));
                        break;
                    case "--state":
                        options.State = Parse<JavaEmulator.GameStateEnum>(Value(args, ref i));
                        break;
                    case "--creator":
                        options.Creator = int.Parse(Value(args, ref i));
                        break;
                    case "--turn":
                        options.Turn = int.Parse(Value(args, ref i));
                        break;
                    case "--opponent":
                        options.Opponent = Value(args, ref i);
                        break;
                    case "--data":
                        options.Data = Value(args, ref i);
                        // Checked after the field is set, but the exception ends Parse, so an
                        // Options with another name is never returned.
                        if (Array.IndexOf(new[] { "empty", "file", "initial", "fixed" }, options.Data) < 0)
                            throw new ArgumentException("unknown --data " + options.Data);
                        break;
                    case "--share":
                        options.Share = true;
                        break;
                    case "--extra":
                        options.Extra = true;
                        break;
                    case "--switch":
                        options.Switch = true;
                        break;
                    case "--game-switch":
                        options.GameSwitch = true;
                        break;
                    case "--real-time":
                        options.RealTime = true;
                        break;
                    case "--write-initial":
                        options.WriteInitial = true;
                        break;
                    case "--write-coming":
                        options.WriteComing = true;
                        break;
                    case "--language":
                        options.Language = Value(args, ref i);
                        break;
                    case "--script":
                        options.Script = Value(args, ref i);
                        break;
                    default:
                        throw new ArgumentException("unknown option " + args[i]);
                }
            }
            if (!hasGame)
                throw new ArgumentException("--game is needed");
            return options;
        }

        private static string Value(string[] args, ref int i)
        {
            // Increments first, so for a flag that is the last word i reaches args.Length and
            // args[i - 1] is that flag, named in the message.
            if (++i >= args.Length)
                throw new ArgumentException(args[i - 1] + " needs a value");
            return args[i];
        }

        private static T Parse<T>(string value) where T : struct
        {
            T result;
            // Matching ignores case, so "bowling" and "BOWLING" give the same value.
            if (!Enum.TryParse(value, true, out result))
                throw new ArgumentException("unknown value " + value);
            return result;
        }
    }
}
