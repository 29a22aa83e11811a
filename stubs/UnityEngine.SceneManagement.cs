// Stand-in for the engine's SceneManagement: LoadScene takes effect at the end of the frame, through
// the builder the host registered for that name (see Engine.cs).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }

    public struct Scene
    {
        public string name { get; set; }
    }
}
