// Stand-in for the engine's Resources: no art or assets ship, so every load finds nothing.
namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => null;

        // Nothing is loaded, so nothing is left to unload: the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }
}
