using Assets.Cengatrix.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The Cengatrix scene: what its scripts look up or bind. An orthographic camera (1 unit = 100
    /// pixels, screen centre = world origin at the start) looks at the floor (x -3..3, top at
    /// y -7.5); blocks are spawned at the top of the view (y 9.6 at the start) and pushed down.
    /// Hell (a trigger at y -13..-11) lies below the floor and off its sides. Block cells are one
    /// unit, as is the sideways step.
    /// </summary>
    public static class CengatrixScene
    {
        // Width and height of each block type, in BlockType order (I, J, L, O, S, T, Z).
        private static readonly Vector2[] BlockSizes =
        {
            new Vector2(4f, 1f), new Vector2(3f, 2f), new Vector2(3f, 2f), new Vector2(2f, 2f),
            new Vector2(3f, 2f), new Vector2(3f, 2f), new Vector2(3f, 2f)
        };

        public static void Build()
        {
            GameObject camera = SceneKit.MainCamera(new Vector3(0f, 0f, -10f), 9.6f, typeof(SmoothCamera2D));
            camera.GetComponent<SmoothCamera2D>().FollowSpeed = 2f;

            #region Prefabs
            GameObject prefabs = SceneKit.Object("Prefabs");
            prefabs.SetActive(false);
            GameObject[] blocks = new GameObject[BlockSizes.Length];
            GameObject[] replayBlocks = new GameObject[BlockSizes.Length];
            GameObject[] effects = new GameObject[BlockSizes.Length];
            for (int i = 0; i < BlockSizes.Length; i++)
            {
                BlockType type = (BlockType)i;
                blocks[i] = Block(type.ToString(), BlockSizes[i], prefabs, false);
                blocks[i].AddComponent<Block>().BlockType = type;
                replayBlocks[i] = Block(type + "Replay", BlockSizes[i], prefabs, true);
                replayBlocks[i].AddComponent<BlockReplay>().BlockType = type;
                effects[i] = SceneKit.Object(type + "Effect", prefabs, typeof(ParticleSystem), typeof(CFX_AutoDestructShuriken), typeof(CFX_InspectorHelp));
                ParticleSystem.MainModule main = effects[i].GetComponent<ParticleSystem>().main;
                main.duration = 1f;
            }
            #endregion

            #region Canvas
            GameObject canvas = SceneKit.Object("Canvas", null, typeof(RectTransform));
            UIHandler ui = SceneKit.Object("UIHandler").AddComponent<UIHandler>();
            ui.TapText = Resized("TapText", canvas);
            ui.TapTextText = SceneKit.Text("Text", ui.TapText);
            ui.BlueBg = Resized("BlueBg", canvas, typeof(Image));
            ui.BlueBgText = SceneKit.Text("Text", ui.BlueBg);
            ui.RedBg = Resized("RedBg", canvas, typeof(Image));
            ui.RedBgText = SceneKit.Text("Text", ui.RedBg);
            ui.GreenBg = Resized("GreenBg", canvas, typeof(Image));
            ui.GreenBgText = SceneKit.Text("Text", ui.GreenBg);
            ui.MaxReplaySpeedFactor = 2;
            ui.ReplaySpeed = Resized("ReplaySpeed", canvas, typeof(Image));
            ui.ReplaySpeedText = SceneKit.Text("Text", ui.ReplaySpeed);
            ui.ReplaySpeed.AddComponent<Animator>();
            ui.ReplaySpeed.AddComponent<AnimatedButton>().onClick.AddListener(ui.ChangeReplaySpeed);

            // Restarting is offered once the game has ended.
            foreach (GameObject endBg in new[] { ui.RedBg, ui.GreenBg })
            {
                AnimatedButton playAgain = SceneKit.Button("PlayAgainButton", endBg);
                playAgain.onClick.AddListener(playAgain.gameObject.AddComponent<PlayAgain>().RestartGame);
            }

            SceneKit.QuitButton(canvas);
            #endregion

            SceneKit.Object("SoundHandler", null, typeof(AudioSource), typeof(SoundHandler));
            PlaybackHandler playback = SceneKit.Object("PlaybackHandler").AddComponent<PlaybackHandler>();
            playback.ReplayBlocks = replayBlocks;
            playback.ReplaySpeedFactor = 0;
            SceneKit.Object("ThresholdController").AddComponent<ThresholdController>().TimeToBeWaitedDefault = 1f;
            SceneKit.Object("GameData", null, typeof(GameData));
            SceneKit.Object("Effects").AddComponent<Effects>().CollisionEffects = new System.Collections.Generic.List<GameObject>(effects);

            BlockSpawner spawner = SceneKit.Object("BlockSpawner").AddComponent<BlockSpawner>();
            spawner.Blocks = blocks;
            spawner.StepSize = 1f;
            spawner.DownStepSize = 0.1f;
            spawner.InitialSpeed = 5f;
            spawner.RightLeftTime = 0.1f;
            spawner.WaitTimeBeforeMoveLeftRight = 0.1f;

            GameObject guide = SceneKit.Object("Guide", null, typeof(SpriteRenderer));
            guide.tag = "T_Guide";
            guide.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite();

            Box("Floor", "T_Floor", new Vector3(0f, -8f, 0f), new Vector2(6f, 1f), false).AddComponent<Floor>();
            Box("Hell", "Untagged", new Vector3(0f, -12f, 0f), new Vector2(60f, 2f), true).AddComponent<Hell>();
            Box("Ceil", "Untagged", new Vector3(0f, 9.6f, 0f), new Vector2(10.8f, 0.5f), true).AddComponent<Ceil>();

            SceneKit.Object("GameEngine").AddComponent<GameEngine>();
        }

        /// <summary>
        /// A block prefab: a replay one keeps still (kinematic) until it becomes a real block.
        /// </summary>
        private static GameObject Block(string name, Vector2 size, GameObject parent, bool replay)
        {
            GameObject block = SceneKit.Object(name, parent, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
            block.tag = "T_Block";
            block.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite();
            block.transform.localScale = new Vector3(size.x, size.y, 1f);
            Rigidbody2D body = block.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            body.isKinematic = replay;
            return block;
        }

        private static GameObject Box(string name, string tag, Vector3 position, Vector2 size, bool trigger)
        {
            GameObject box = SceneKit.Object(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D));
            box.tag = tag;
            box.transform.position = position;
            box.transform.localScale = new Vector3(size.x, size.y, 1f);
            box.GetComponent<SpriteRenderer>().sprite = SceneKit.Sprite();
            box.GetComponent<BoxCollider2D>().isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// A canvas element whose text FontResizer scales (designed for a 1280 pixel high screen).
        /// </summary>
        private static GameObject Resized(string name, GameObject canvas, params System.Type[] components)
        {
            GameObject element = SceneKit.Object(name, canvas, components);
            element.AddComponent<FontResizer>().UiBaseScreenHeight = 1280f;
            return element;
        }
    }
}
