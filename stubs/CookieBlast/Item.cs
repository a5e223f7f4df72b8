// Stand-in for the bought match-3 kit's Item: a cookie of an ITEM_TYPE on a Node, which hands the
// player's touch to the Board.
using UnityEngine;

namespace Assets.CookieBlast.Scripts
{
    public class Item : MonoBehaviour
    {
        public ITEM_TYPE type;
        public Node node;

        void OnMouseDown()
        {
            node.board.Touch(this);
        }
    }
}
