// Stand-in for the engine's scene management: scenes are not stored, so loading any name gives an empty scene.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public struct Scene
    {
        readonly string m_name;

        internal Scene(string name)
        {
            m_name = name;
        }

        public string name
        {
            get { return m_name ?? string.Empty; }
        }
    }

    public static class SceneManager
    {
        static Scene s_active;

        static SceneManager()
        {
            EngineHost.Resetting += () => s_active = default(Scene);
        }

        public static event Action<Scene, Scene> activeSceneChanged;

        // Loading unloads the objects not kept by DontDestroyOnLoad and makes the empty scene active.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Activate(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new SceneLoadOperation(sceneName);
        }

        internal static void Activate(string sceneName)
        {
            EngineHost.UnloadSceneObjects();
            var previous = s_active;
            s_active = new Scene(sceneName);
            if (activeSceneChanged != null)
                activeSceneChanged(previous, s_active);
        }

        // Progress rises to 0.9 over two frames and holds there while allowSceneActivation is false;
        // the next frame with activation allowed activates the scene and completes.
        sealed class SceneLoadOperation : AsyncOperation
        {
            readonly string m_name;

            internal SceneLoadOperation(string name)
            {
                m_name = name;
            }

            internal override void Advance()
            {
                if (progress < 0.9f)
                    progress = Math.Min(0.9f, progress + 0.45f);
                else if (allowSceneActivation)
                {
                    Activate(m_name);
                    Finish();
                }
            }
        }
    }
}
