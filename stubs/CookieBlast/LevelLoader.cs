// Stand-in for the bought match-3 kit's LevelLoader: the one level that the scene sets, its board
// size and its two targets; target1Amount and target2Amount are what is left to collect.
using UnityEngine;

namespace Assets.CookieBlast.Scripts
{
    public class LevelLoader : MonoBehaviour
    {
        public static LevelLoader instance;

        public int width;
        public int height;
        public int target1;
        public int target2;

        public int target1Amount;
        public int target2Amount;

        void Awake()
        {
            instance = this;
            LoadLevel(false);
        }

        /// <summary>
        /// Sets the amounts left to the level's targets. The kit reads the level from its files
        /// here; the stand-in's level is the scene's, so reloading it is the same.
        /// </summary>
        public void LoadLevel(bool reload)
        {
            target1Amount = target1;
            target2Amount = target2;
        }
    }
}
