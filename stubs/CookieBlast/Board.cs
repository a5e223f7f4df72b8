// Stand-in for the bought match-3 kit's Board, with only what the project's CookieBlast code calls:
// a grid of Nodes built from LevelLoader's size, the loaded move's replay and the player's swap.
// The kit's matching, scoring and cascade are not rebuilt.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.CookieBlast.Scripts.Layers;
using Assets.CookieBlast.Scripts.MyScripts;
using UnityEngine;
using EngineState = Assets.CookieBlast.Scripts.MyScripts.GAME_STATE;

namespace Assets.CookieBlast.Scripts
{
    public class Board : MonoBehaviour
    {
        // Seconds the board is shown before a loaded move is swapped.
        private const float ReplayDelay = 1f;

        public UITop UITop;

        public Item touchedItem;
        public Item swappedItem;

        public int target1Left;
        public int target2Left;

        private readonly List<Node> nodes = new List<Node>();
        private int width;
        private bool replaying;

        /// <summary>
        /// Builds the grid. Node n is row n / width, column n % width. While a move is loaded, the
        /// items and waffles are those its sender started from; otherwise plain cookies of random
        /// colours.
        /// </summary>
        public void StartBoard()
        {
            var level = LevelLoader.instance;
            var engine = GameEngine.Instance;
            width = level.width;
            var count = level.width * level.height;
            var loadedItems = engine.IsDataLoaded && engine.InitialBoardItemsData.Count == count;
            var loadedWaffles = engine.IsDataLoaded && engine.InitialWaffleLayerData.Count == count;

            for (int index = 0; index < count; index++)
            {
                var node = new GameObject("Node" + index).AddComponent<Node>();
                node.transform.SetParent(transform, false);
                node.transform.localPosition = new Vector3(index % width, -(index / width), 0);
                node.board = this;
                node.i = index / width;
                node.j = index % width;
                nodes.Add(node);

                var waffle = loadedWaffles ? int.Parse(engine.InitialWaffleLayerData[index]) : 0;
                if (waffle != (int)WAFFLE_TYPE.NONE)
                {
                    node.waffle = new GameObject("Waffle").AddComponent<Waffle>();
                    node.waffle.transform.SetParent(node.transform, false);
                    node.waffle.type = (WAFFLE_TYPE)waffle;
                    node.waffle.node = node;
                }

                var item = new GameObject("Item").AddComponent<Item>();
                item.transform.SetParent(node.transform, false);
                item.type = loadedItems
                    ? (ITEM_TYPE)int.Parse(engine.InitialBoardItemsData[index])
                    : ITEM_TYPE.COOKIE_1 + 4 * Random.Range(0, 6);
                item.node = node;
                node.item = item;
            }

            target1Left = level.target1Amount;
            target2Left = level.target2Amount;
        }

        public Node GetNode(int index)
        {
            return nodes[index];
        }

        /// <summary>
        /// Forgets a loaded move that has not been swapped yet.
        /// </summary>
        public void ClearSimulationData()
        {
            touchedItem = null;
            swappedItem = null;
        }

        /// <summary>
        /// The kit's hint of a swap that clears a waffle; the stand-in finds no matches, so it
        /// shows none.
        /// </summary>
        public void HelpWaffle()
        {
        }

        void Update()
        {
            // A move set by the engine is replayed; the engine then takes the state it was given.
            if (!replaying && touchedItem != null && swappedItem != null &&
                GameEngine.Instance.GameState == EngineState.REPLAYING)
            {
                StartCoroutine(ReplayMove());
            }
        }

        IEnumerator ReplayMove()
        {
            replaying = true;
            yield return new WaitForSeconds(ReplayDelay);
            replaying = false;

            // ClearSimulationData may have forgotten the move meanwhile.
            if (touchedItem == null || swappedItem == null)
                yield break;

            Swap(touchedItem, swappedItem);
            ClearSimulationData();
            var engine = GameEngine.Instance;
            engine.SetGameState(engine.NextState);
        }

        /// <summary>
        /// The player's touch (Item.OnMouseDown): on the player's turn, a first item, then a
        /// neighbour of it, swaps the two and sends the move.
        /// </summary>
        internal void Touch(Item item)
        {
            var engine = GameEngine.Instance;
            if (replaying || engine.GameState != EngineState.MY_TURN)
                return;

            if (touchedItem == null || !IsNeighbour(touchedItem.node, item.node))
            {
                touchedItem = item;
                return;
            }
            swappedItem = item;

            var before = ItemsData();
            var touchedKey = IndexOf(touchedItem.node);
            var swappedKey = IndexOf(swappedItem.node);
            Swap(touchedItem, swappedItem);
            ClearSimulationData();

            var data = engine.PrepareData(before, ItemsData(), WafflesData(), string.Empty,
                touchedKey, swappedKey, target1Left, target2Left);
            engine.PlayerMove(data);
            engine.SetGameState(EngineState.OPPONENT_TURN);
        }

        private bool IsNeighbour(Node a, Node b)
        {
            return Mathf.Abs(a.i - b.i) + Mathf.Abs(a.j - b.j) == 1;
        }

        private int IndexOf(Node node)
        {
            return node.i * width + node.j;
        }

        private void Swap(Item a, Item b)
        {
            var nodeA = a.node;
            var nodeB = b.node;
            Place(a, nodeB);
            Place(b, nodeA);
        }

        private void Place(Item item, Node node)
        {
            item.node = node;
            node.item = item;
            item.transform.SetParent(node.transform, false);
            item.transform.localPosition = Vector3.zero;
        }

        private string ItemsData()
        {
            return string.Join(",", nodes.Select(n => ((int)n.item.type).ToString()));
        }

        private string WafflesData()
        {
            return string.Join(",", nodes.Select(n => (n.waffle != null ? (int)n.waffle.type : 0).ToString()));
        }
    }
}
