using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Gives the scene's one instance of T, looked up on first use (and again once that object is
    /// destroyed, e.g. after a scene load).
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = (T)FindObjectOfType(typeof(T));

                return _instance;
            }
        }
    }
}
