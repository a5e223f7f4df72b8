// Stand-in for the bought match-3 kit's Node: one cell of the Board, row i and column j, with
// the item on it and its waffle layer (Cage and Waffle point back to it).
using Assets.CookieBlast.Scripts.Layers;
using UnityEngine;

namespace Assets.CookieBlast.Scripts
{
    public class Node : MonoBehaviour
    {
        public Board board;
        public int i;
        public int j;
        public Item item;
        public Waffle waffle;
    }
}
