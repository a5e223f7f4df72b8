/*
 * Keeps the spawner pinned to the top centre of the camera view and creates the falling blocks
 * from there. SpawnBlock picks a random prefab, registers it with GameEngine, places it at the
 * spawner, stamps it with the next ID from a counter shared with IncreaseBlockId, makes it the
 * active block and starts its descent. ResetBlockId sets the counter back to 1.
 */
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    public class BlockSpawner : MonoBehaviour
    {
        
        public static BlockSpawner Instance;

        public GameObject ActiveBlock { get; set; }
        public GameObject[] Blocks;

        public bool IsWorking;
        public float StepSize;
        public float DownStepSize;
        public float InitialSpeed;
        public float RightLeftTime;
        public float WaitTimeBeforeMoveLeftRight;

        public int NextBlockId;

        // Use this for initialization
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            IsWorking = true;
            NextBlockId = 1;

        }

        // Use this for initialization
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
            // Viewport (0.5, 1) is the midpoint of the top edge; depth 10 sets how far in front of
            // the camera that world point lies.
            transform.position =
                SmoothCamera2D.Instance.gameObject.GetComponent<Camera>().ViewportToWorldPoint(
                new Vector3(0.5f, 1, 10));
        }

        public void SpawnBlock()
        {
        
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Blocks.Length - 1.
            GameObject go = Instantiate(Blocks[Random.Range(0, Blocks.Length)]);
            GameEngine.Instance.AddGOToScene(go);

            go.transform.position = transform.position;

            Block block = go.GetComponent<Block>();
            SetBlockId(block);
            ActiveBlock = go;
        

            block.PushDown();
        }

        public void StopSpawner()
        {
            IsWorking = false;
        }

        public void StartSpawner()
        {
            IsWorking = true;
        }

        private void SetBlockId(Block blockScript)
        {
            blockScript.BlockId = NextBlockId;
            NextBlockId++;
        }

        public int IncreaseBlockId()
        {
            // Post-increment: with NextBlockId at 5 this returns 5 and leaves 6 for the next
            // block.
            return NextBlockId++;
        }

        public void ResetBlockId()
        {
            NextBlockId = 1;
        }
    }
}
