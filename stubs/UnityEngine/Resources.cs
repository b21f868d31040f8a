// Stand-in for UnityEngine.Resources: loads prefabs and ScriptableObject assets from the JSON files
// under each content root's Resources/ folder (StandIn.AssetLoader); a loaded asset is cached.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => StandIn.AssetLoader.Load(path);

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
