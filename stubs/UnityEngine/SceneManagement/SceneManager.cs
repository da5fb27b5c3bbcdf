// Stand-in for UnityEngine.SceneManagement: no scene files exist here, so loading a scene records its name
// and, as a single-mode load does, destroys the scene's root objects not marked DontDestroyOnLoad (end of frame).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Stand-in API: the scene most recently asked for (null if none).
        public static string LastLoadedScene { get; private set; }

        public static void LoadScene(string sceneName)
        {
            LastLoadedScene = sceneName;
            FrameRunner.RequestSceneUnload();
        }

        internal static void Reset() => LastLoadedScene = null;
    }
}
