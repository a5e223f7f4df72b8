using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{

    public class BlockReplay : MonoBehaviour
    {
        public List<BlockData> BlockDataList;

        private bool _finished;
        public BlockType BlockType;

        private BlockData _nextBlockData;
        private int _frameOffset;
        public int FrameOffset
        {
            get
            {
                return _frameOffset;
            }

            set
            {
                // Stores one more than given, so replay starts a frame after the requested offset.
                _frameOffset = value + 1;
            }
        }

        SpriteRenderer _spriteRenderer;
        bool _inList = false;
        public bool Passive = false;

        SpriteRenderer _sprite;
        GameObject _guide;

        int _replaySpeedFrameOffset;

        void Awake()
        {
            _replaySpeedFrameOffset = 0;
            _sprite = GetComponent<SpriteRenderer>();
            _guide = GameObject.FindGameObjectWithTag("T_Guide");
        }

        // Use this for initialization
        void Start()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer> ();
            _nextBlockData = null;
            _finished = false;
            _inList = false;
        }

        void OnDestroy()
        {
            // Clear from ingame list
            GameEngine.Instance.RemovePassiveGameObject (gameObject);

            // Clear from scene list
            GameEngine.Instance.RemoveGOFromScene(gameObject);

            // Decrease count of replaying gos, unless Update did so when the replay finished
            if (!_finished)
                PlaybackHandler.Instance.DecreaseReplayingGOCount();
        }

        // Update is called once per frame
        void Update()
        {
            if (!Passive)
            {
                Vector2 guideLocalScale = _guide.transform.localScale;
                guideLocalScale.x = _sprite.bounds.size.x;
                _guide.transform.localScale = guideLocalScale;

                _guide.transform.position = new Vector3(gameObject.transform.position.x, 
                    SmoothCamera2D.Instance.transform.position.y, 
                    _guide.transform.position.z);
            }
            
            // Once passive, adds itself to the engine's passive list only once.
            if (!_inList && Passive)
            {
                GameEngine.Instance.AddPassiveGameObject (gameObject);
                _inList = true;
            }

            // Check if list is empty
            if (BlockDataList.Count == 0 && !_finished)
            {
                // Indicate that we have to finish replaying
                _finished = true;

                // Add self to list
                if (!_inList)
                {
                    GameEngine.Instance.AddPassiveGameObject (gameObject);
                    _inList = true;
                }
                
                // Decrease GO count
                PlaybackHandler.Instance.DecreaseReplayingGOCount ();

                // Replace with real block
                ReplaceWithRealBlock ();

                return;
            }

            // If nothing left to replay, return
            if (_finished)
                return;
        
            // Init if not done so
            if (_nextBlockData == null) {
                _nextBlockData = BlockDataList.First ();
            }

            // Adds the speed factor each frame so recorded frames are reached faster at higher
            // speeds.
            var currentFrame = Time.frameCount + _replaySpeedFrameOffset;
            // Hidden until its first recorded frame comes, so a block appears when it did in
            // recording.
            if (_nextBlockData.FrameCount + FrameOffset > currentFrame)
            {
                _spriteRenderer.enabled = false;
            }
            else if (_nextBlockData.FrameCount + FrameOffset <= currentFrame)
            {
                _spriteRenderer.enabled = true;

                // Remove old one
                BlockDataList.Remove (_nextBlockData);
                // Drops ReplaySpeedFactor further samples, e.g. factor 2 keeps every third sample.
                for (int i = 0; i < PlaybackHandler.Instance.ReplaySpeedFactor; i++)
                {
                    if(BlockDataList.Count==0){
                        return;
                    }

                    // Remove skipped frames
                    BlockDataList.RemoveAt(0);                    
                }

                // List may be emptied by skipping; the next frame then ends the replay.
                if (BlockDataList.Count == 0)
                    return;

                // Forward to next block data
                _nextBlockData = BlockDataList.First();

                // Modify position and rotation
                Vector2 position = new Vector2(_nextBlockData.X, _nextBlockData.Y);
                // Rebuilt from z and w only, matching what Block records.
                Quaternion rotation = new Quaternion(0, 0, _nextBlockData.Z, _nextBlockData.W);

                transform.position = position;
                transform.rotation = rotation;
            }

            _replaySpeedFrameOffset += PlaybackHandler.Instance.ReplaySpeedFactor;
        }

        /// <summary>
        /// Turns the replay object into a live block, so play can go on from where replay ended.
        /// </summary>
        private void ReplaceWithRealBlock()
        {
            // Make block passive to prevent concurrent modification exception
            Passive = true;

            // Get the blockid from blockspawner
            int blockId = BlockSpawner.Instance.IncreaseBlockId();
            
            // Configure rigidbody2d
            var rb2 = gameObject.GetComponent<Rigidbody2D>();
            rb2.mass = 1f;
            rb2.angularDrag = 0.05f;
            // Gravity stays 0 until the Block is deactivated, which sets its own scale.
            rb2.gravityScale = 0f;
            rb2.isKinematic = false;
            // Add block script
            gameObject.AddComponent<Block>();
            var block = gameObject.GetComponent<Block>();
            // Deactivate it
            block.Deactivate(false);
            // Set id
            block.BlockId = blockId;
            // Set block type
            block.BlockType = BlockType;

            rb2.velocity = Vector2.zero;
            // Held so the block stays put after replay until a landing releases passive blocks.
            block.Hold = true;
        }
    }
}
