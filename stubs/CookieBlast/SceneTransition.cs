// Stand-in for the bought match-3 kit's SceneTransition: PerformTransition loads its scene (the
// kit fades out first; the stand-in loads it at once).
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.CookieBlast.Scripts.Utils
{
    public class SceneTransition : MonoBehaviour
    {
        public string scene;

        public void PerformTransition()
        {
            SceneManager.LoadScene(scene);
        }
    }
}
