// Stand-in for the Unity engine's UnityEngine.SceneManagement (SceneManager, Scene). LoadScene and
// LoadSceneAsync load at the start of the next frame (Engine.Step): the current scene's objects end
// (except DontDestroyOnLoad ones) and the scene is built by the builder the host registered.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name => m_Name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { m_Name = Engine.s_ActiveScene };
        public static void LoadScene(string sceneName) => Engine.RequestSceneLoad(sceneName, false);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestSceneLoad(sceneName, true);
    }
}
