// Stand-in for UnityEngine.SceneManagement: engine scenes are not written; the active scene is the
// name the host sets (StandIn.Engine.ActiveSceneName).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = StandIn.Engine.ActiveSceneName };
    }
}
