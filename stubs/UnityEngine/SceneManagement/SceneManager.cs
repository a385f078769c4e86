// Stand-in for UnityEngine.SceneManagement: LoadScene(index) loads the scene the host registered under that
// index at the end of the frame, destroying the roots not kept by DontDestroyOnLoad.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
