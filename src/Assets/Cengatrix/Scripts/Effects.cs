using System.Collections.Generic;
using UnityEngine;

namespace Assets.Cengatrix.Scripts
{
    /// <summary>
    /// Holds the prefabs used for collision effects.
    /// </summary>
    public class Effects : Singleton<Effects>
    {
        [Header("Collision Effects")]
        public List<GameObject> CollisionEffects;

        // Use this for initialization
        void Start()
        {
        
        }
    
        // Update is called once per frame
        void Update()
        {
        
        }
    }
}
