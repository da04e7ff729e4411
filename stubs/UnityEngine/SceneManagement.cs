// Stands in for UnityEngine.SceneManagement: loading a scene from the start's scene table.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Player.LoadScene(sceneName);
    }
}
