// Stand-in for the engine's Application: data folder, network state, quitting and additive scene loads.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string data;

        // GAME_DATA_PATH, else a folder under the system temp dir; a caller may set it.
        public static string persistentDataPath
        {
            get
            {
                data = data ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(data);
                return data;
            }
            set => data = value;
        }

        // Reachable only when GAME_INTERNET=1; a caller may set it.
        public static NetworkReachability internetReachability { get; set; } =
            Environment.GetEnvironmentVariable("GAME_INTERNET") == "1" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        // Tells live scripts, then leaves EngineHost.QuitRequested set for the frame runner.
        public static void Quit()
        {
            if (!EngineHost.QuitRequested)
            {
                EngineHost.QuitRequested = true;
                EngineHost.Send("OnApplicationQuit", null);
            }
        }

        // The host's builder for that scene runs at the start of the next frame; then the operation is done.
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            var op = new AsyncOperation();
            Action build;
            if (!EngineHost.scenes.TryGetValue(levelName, out build))
            {
                Debug.LogError("Level '" + levelName + "' couldn't be loaded: no such scene was registered");
            }
            EngineHost.loads.Add(() =>
            {
                build?.Invoke();
                op.isDone = true;
            });
            return op;
        }
    }
}
