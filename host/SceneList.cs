/*
 * Registers every scene the engine can load by name: the boot scene, built from the options, and
 * one builder for each game, named as in the --game values. The boot builder creates the bridge, a
 * JavaEmulator with each Inspector-style field copied from Options, and the language loader.
 */
using Assets.Common.Scripts;
using SmartLocalization.Examples;
using Host.Scenes;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The scenes, by the names that the bridge opens: the boot scene and one builder a game.
    /// </summary>
    public static class SceneList
    {
        public const string Boot = "boot";

        public static void Register(Options options)
        {
            // The lambda captures options, so the boot scene is built from the values passed here
            // whenever the engine builds it.
            Engine.RegisterScene(Boot, () => BuildBoot(options));
            Engine.RegisterScene("backgammon", BackgammonScene.Build);
            Engine.RegisterScene("bowling", BowlingScene.Build);
            Engine.RegisterScene("jengatrix", CengatrixScene.Build);
            Engine.RegisterScene("cookieblast", CookieBlastScene.Build);
            Engine.RegisterScene("curling", CurlingScene.Build);
        }

        /// <summary>
        /// The bridge, the phone app's stand-in with its Inspector fields set from the options, and
        /// the language loader.
        /// </summary>
        private static void BuildBoot(Options options)
        {
            new GameObject("UnityJavaBridge").AddComponent<UnityJavaBridge>();

            JavaEmulator emulator = new GameObject("JavaEmulator").AddComponent<JavaEmulator>();
            emulator.Game = options.Game;
            emulator.Command = options.Command;
            emulator.GameState = options.State;
            emulator.Creator = options.Creator;
            emulator.Turn = options.Turn;
            emulator.OpponentName = options.Opponent;
            emulator.BooleanExtra = options.Extra;
            emulator.ShareActive = options.Share;
            emulator.SwitchGame = options.Switch;
            emulator.EnableGameSwitch = options.GameSwitch;
            emulator.EnableRealTimeData = options.RealTime;
            emulator.WriteDataAsInitial = options.WriteInitial;
            emulator.WriteDataAsComing = options.WriteComing;
            // The --data name sets at most one of these three flags; "file" leaves all three
            // false.
            emulator.EmptyData = options.Data == "empty";
            emulator.ReadFromInitialData = options.Data == "initial";
            emulator.FixedData = options.Data == "fixed";

            LoadLanguage loadLanguage = new GameObject("LoadLanguage").AddComponent<LoadLanguage>();
            loadLanguage.EditorDefaultLang = options.Language;
            // A language is forced only when --language was given; without it the loader keeps its
            // own default.
            loadLanguage.SetToEditorDefault = options.Language != null;
        }
    }
}
