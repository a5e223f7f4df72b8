/*
 * Exercises shared scene components through the test host. Each test opens its own game scene with
 * TestGame.Open, drives frames, waits and input with TestGame.Run, then inspects objects found by
 * path through Engine.Find and the text the host has logged. TestGame and Engine are used
 * statically, so every test starts by opening a fresh scene rather than relying on an earlier one.
 * Culture changes are undone in finally blocks so that later tests see the device culture again.
 */
using System.Globalization;
using Assets.Backgammon.Scripts;
using Assets.Bowling.Scripts;
using Assets.Cengatrix.Scripts;
using SmartLocalization;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The small shared components, in the scenes that use them.
    /// </summary>
    public class ComponentTests
    {
        /// <summary>
        /// Options for a new backgammon game with no stored data; the language test appends further
        /// options to it.
        /// </summary>
        private const string Backgammon = "--game backgammon --creator 1 --turn 1 --data empty";

        /// <summary>
        /// en-US has a language file, so nothing falls back; fr-FR has none, so the default is
        /// loaded and logged; the third case passes --language de, which logs a missing file. In
        /// every case the roll label ends up reading DICE.
        /// </summary>
        [Theory]
        [InlineData("en-US", "", false)]
        [InlineData("fr-FR", "", true)]
        [InlineData("en-US", " --language de", false)]
        public void LoadLanguageTakesTheDeviceLanguageWhenItsFileShipsThenTheEditorDefault(string culture, string options, bool loadsDefault)
        {
            CultureInfo device = CultureInfo.CurrentUICulture;
            // The language is chosen while the scene opens, so the culture only needs to be
            // swapped around Open and can be restored before the asserts.
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                TestGame.Open(Backgammon + options);
            }
            finally
            {
                CultureInfo.CurrentUICulture = device;
            }

            Assert.Equal(loadsDefault, TestGame.Log.Contains("The device language is not available in the current application. Loading default."));
            // The missing-file message is expected only for the case that passes --language,
            // because options is empty in the other two.
            Assert.Equal(options != "", TestGame.Log.Contains("No language file for de"));
            Assert.True(LanguageManager.HasInstance);
            Assert.Equal("DICE", Engine.Find("Canvas/RollText").GetComponent<Text>().text);
        }

        [Fact]
        public void LocalizedTextShowsItsKeyAndFollowsLanguageChangesUntilDestroyed()
        {
            TestGame.Open(Backgammon);
            UIController ui = Engine.Find("Canvas").GetComponent<UIController>();
            // A frame runs after each panel activation before the texts are read.
            ui.SetActiveWinLosePanel(true);
            ui.SetActiveWinScreen(true);
            TestGame.Run("frames 1");
            ui.SetActiveLoseScreen(true);
            TestGame.Run("frames 1");
            Text win = Engine.Find("Canvas/WinLosePanel/WinPanel/Text").GetComponent<Text>();
            Text lose = Engine.Find("Canvas/WinLosePanel/LosePanel/Text").GetComponent<Text>();
            Assert.Equal("You Won!", win.text);
            Assert.Equal("You Lost!", lose.text);

            // The lose text is destroyed and a frame passes before both texts are overwritten with
            // stale. A language change then refreshes only the live text, which shows that the
            // destroyed one no longer follows changes.
            Object.Destroy(lose.gameObject);
            TestGame.Run("frames 1");
            win.text = lose.text = "stale";
            LanguageManager.Instance.ChangeLanguage("en");

            Assert.Equal("You Won!", win.text);
            Assert.Equal("stale", lose.text);
        }

        [Fact]
        public void AnimatedButtonActsOnlyWhenInteractableAndClicksAfterItsAnimation()
        {
            TestGame.Open(Backgammon);
            AnimatedButton button = Engine.Find("Canvas/QuitButton").GetComponent<AnimatedButton>();
            Animator animator = button.GetComponent<Animator>();

            // While not interactable, a click followed by 0.2 s must neither fire an animator
            // trigger nor request a quit.
            button.interactable = false;
            TestGame.Run("click Canvas/QuitButton", "wait 0.2");
            Assert.Null(animator.LastTrigger);
            Assert.False(Engine.QuitRequested);

            button.interactable = true;
            // Press and release one frame apart: the Pressed trigger fires at once, but the quit
            // is requested only after another 0.1 s, once the animation has played.
            TestGame.Run("down Canvas/QuitButton", "frames 1", "up Canvas/QuitButton", "frames 1");
            Assert.Equal("Pressed", animator.LastTrigger);
            Assert.False(Engine.QuitRequested);
            TestGame.Run("wait 0.1");
            Assert.True(Engine.QuitRequested);
        }
    
        [Fact]
        public void DangerZoneFadeFinishesItsCycleAtZeroOnceStopped()
        {
            TestGame.Open("--game curling --creator 1 --turn 1 --data empty");
            GameObject danger = Engine.Find("GreenZone/DangerZone");
            SpriteRenderer sprite = danger.GetComponent<SpriteRenderer>();

            // The empty zone stops the fade on its next Update; the running cycle still ends.
            danger.GetComponent<FadeInAndOut>().StartFade();
            // At 0.5 s the alpha is near its peak, and at 0.75 s it is halfway down. By 1.25 s it
            // has reached 0, and it stays 0 a second later, so no new cycle started.
            TestGame.Run("wait 0.5");
            Assert.InRange(sprite.color.a, 0.95f, 1f);
            TestGame.Run("wait 0.25");
            Assert.InRange(sprite.color.a, 0.3f, 0.7f);
            TestGame.Run("wait 0.5");
            Assert.Equal(0f, sprite.color.a);
            TestGame.Run("wait 1");
            Assert.Equal(0f, sprite.color.a);
        }

        [Fact]
        public void CollisionEffectRemovesOrDeactivatesItselfOnceItsParticlesAreDone()
        {
            TestGame.Open("--game jengatrix --creator 1 --turn 1 --data empty");
            GameObject prefab = Effects.Instance.CollisionEffects[0];
            GameObject removed = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            GameObject kept = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // The same prefab with OnlyDeactivate set is switched off instead of removed. Both
            // instances are still alive at 0.6 s and finished by 1.6 s.
            kept.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;

            TestGame.Run("wait 0.6");
            Assert.True(removed != null && kept.activeSelf);
            TestGame.Run("wait 1");
            // Unity's overloaded == makes a destroyed object compare equal to null.
            Assert.True(removed == null);
            Assert.True(kept != null && !kept.activeSelf);
        }

        [Fact]
        public void FontResizerScalesTheTextsByScreenHeight()
        {
            TestGame.Open("--game jengatrix --creator 1 --turn 1 --data empty");

            // Designed for a 1280 pixel high screen, shown on 1920 pixels: 14 becomes 21.
            Assert.Equal(21, Engine.Find("Canvas/TapText/Text").GetComponent<Text>().fontSize);
        }

        [Theory]
        [InlineData("Canvas/ThrowHelper")]
        [InlineData("Canvas/AdjustHelper")]
        [InlineData("Canvas/TiltHelper")]
        public void BowlingHelpersSwingAroundTheirStartBySine(string path)
        {
            TestGame.Open("--game bowling --creator 1 --turn 1 --data empty");
            BackAndForth helper = Engine.Find(path).GetComponent<BackAndForth>();

            // Each sample subtracts the expected swing, Delta × sin(Time.time × Speed), from the
            // axis the helper moves on. If the motion is start plus swing, the three remainders,
            // taken 7 frames apart, stay within 1e-3 of each other.
            float[] offsets = new float[3];
            for (int i = 0; i < offsets.Length; i++)
            {
                TestGame.Run("frames 7");
                float swing = helper.Delta * Mathf.Sin(Time.time * helper.Speed);
                Transform t = helper.transform;
                // Vertical helpers are checked on y, horizontal ones on x, and any other movement
                // on rotation z.
                offsets[i] = helper.MyMovement == BackAndForth.Movement.Vertical ? t.position.y - swing
                    : helper.MyMovement == BackAndForth.Movement.Horizontal ? t.position.x - swing
                    : t.rotation.z - swing;
            }
            Assert.InRange(offsets[1] - offsets[0], -1e-3f, 1e-3f);
            Assert.InRange(offsets[2] - offsets[0], -1e-3f, 1e-3f);
        }

        [Fact]
        public void PrintHereLogsEverySecondWhileActive()
        {
            TestGame.Open("--game cookieblast --creator 1 --turn 1 --data empty");
            // While the tutorial is active for 2.1 s the message is logged twice; after it is
            // deactivated, 2 more seconds add nothing.
            TestGame.Run("wait 2.1");
            Engine.Find("Tutorial").SetActive(false);
            TestGame.Run("wait 2");

            // The number of Split pieces minus one is the number of times the message appears in
            // the log.
            Assert.Equal(2, TestGame.Log.Split("living in CookieBlast tutorial prefab!").Length - 1);
        }
    }
}
