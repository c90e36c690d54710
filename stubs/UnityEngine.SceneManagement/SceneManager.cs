// Stand-in for Unity's scene management (UnityEngine.SceneManagement): a load takes effect at the
// end of the frame, when EngineHost runs the host's builder for that scene.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };

        internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);

        internal static void Clear() => sceneLoaded = null;
    }
}
