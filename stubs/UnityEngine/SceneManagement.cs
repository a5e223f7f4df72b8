// Stand-in for the Unity engine: UnityEngine.SceneManagement. A scene is built by the builder that the
// host registered for its name (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Inside a frame the load happens at the end of the frame, else at once: the
        /// scene's objects but DontDestroyOnLoad ones are destroyed and the named builder runs.</summary>
        public static void LoadScene(string sceneName) => Core.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Core.ActiveScene };
    }
}
