using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Records every block's samples while the player plays, turns them to and from the text sent
    /// to the opponent, and replays them with one BlockReplay per recorded block.
    /// </summary>
    public class PlaybackHandler : MonoBehaviour
    {
        public static PlaybackHandler Instance;

        public PlaybackHandlerState State;

        /// <summary>
        /// Samples skipped after each one shown while replaying: 0 replays every frame.
        /// </summary>
        public int ReplaySpeedFactor;

        /// <summary>
        /// Replay prefabs (BlockReplay without Block), in BlockType order.
        /// </summary>
        public GameObject[] ReplayBlocks;

        // Block id -> its samples, in recording order.
        private Dictionary<int, List<BlockData>> _blockRecords;

        private int _replayingGOCount;
        private GameState _stateAfterReplay;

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

            State = PlaybackHandlerState.Idle;
            _blockRecords = new Dictionary<int, List<BlockData>>();
        }

        // Update is called once per frame
        void Update()
        {
            // Recording goes on from the first tap until the tower is stable or lost (the engine
            // sets Idle when the move ends); a new recording replaces the records.
            if ((GameEngine.Instance.GameState == GameState.PlayNRecord
                 || GameEngine.Instance.GameState == GameState.CheckThresholds)
                && State != PlaybackHandlerState.Recording)
            {
                ClearBlockRecords();
                State = PlaybackHandlerState.Recording;
            }
        }

        #region Records

        public void AddBlockData(int blockId, BlockData blockData)
        {
            if (!_blockRecords.ContainsKey(blockId))
                _blockRecords.Add(blockId, new List<BlockData>());

            _blockRecords[blockId].Add(blockData);
        }

        public void ClearBlockRecords()
        {
            _blockRecords.Clear();
        }

        /// <summary>
        /// One block a line part: "id:sample;sample;...", blocks joined by '|'; each sample is
        /// BlockData.toString().
        /// </summary>
        public string BlockRecordsToString()
        {
            return string.Join("|", _blockRecords.Select(record =>
                record.Key + ":" + string.Join(";", record.Value.Select(data => data.toString()))));
        }

        /// <summary>
        /// Replaces the records with those in the text; empty text gives no records.
        /// </summary>
        public void BlockRecordsFromString(string records)
        {
            ClearBlockRecords();

            if (string.IsNullOrEmpty(records))
                return;

            foreach (var block in records.Split('|'))
            {
                var parts = block.Split(':');
                var blockId = int.Parse(parts[0]);

                foreach (var sample in parts[1].Split(';'))
                    AddBlockData(blockId, BlockData.fromString(sample));
            }
        }

        #endregion

        #region Replay

        /// <summary>
        /// Clears the blocks on the scene and replays the records; the game goes to nextState when
        /// every replayed block has finished.
        /// </summary>
        public void Replay(GameState nextState)
        {
            _stateAfterReplay = nextState;
            State = PlaybackHandlerState.Idle;

            // The records hold the whole tower, so the blocks on the scene make way for them.
            GameEngine.Instance.DestroyInGameObjects();

            StartCoroutine(StartReplay(_blockRecords.ToList()));
        }

        /// <summary>
        /// Waits a frame so that the cleared blocks are gone (their count changes are not taken
        /// while not Playing).
        /// </summary>
        private IEnumerator StartReplay(List<KeyValuePair<int, List<BlockData>>> records)
        {
            yield return null;

            // Every block starts as many frames after now as it did after the first sample.
            int firstFrame = records.Count > 0 ? records.Min(record => record.Value.First().FrameCount) : 0;

            _replayingGOCount = records.Count;
            State = PlaybackHandlerState.Playing;

            foreach (var record in records)
            {
                var first = record.Value.First();

                GameObject go = Instantiate(ReplayBlocks[(int)first.BlockType]);
                go.transform.position = new Vector2(first.X, first.Y);
                go.transform.rotation = new Quaternion(0, 0, first.Z, first.W);

                var blockReplay = go.GetComponent<BlockReplay>();
                // A copy: the replay uses its samples up, the records keep them.
                blockReplay.BlockDataList = new List<BlockData>(record.Value);
                blockReplay.BlockType = first.BlockType;
                blockReplay.FrameOffset = Time.frameCount - firstFrame;

                GameEngine.Instance.AddGOToScene(go);
            }

            if (_replayingGOCount == 0)
                FinishReplay();
        }

        /// <summary>
        /// Each replayed block calls this once when it has finished or is destroyed before that.
        /// </summary>
        public void DecreaseReplayingGOCount()
        {
            if (State != PlaybackHandlerState.Playing)
                return;

            _replayingGOCount--;

            if (_replayingGOCount <= 0)
                FinishReplay();
        }

        private void FinishReplay()
        {
            State = PlaybackHandlerState.Idle;
            GameEngine.Instance.ChangeGameState(_stateAfterReplay);
        }

        #endregion
    }
}
