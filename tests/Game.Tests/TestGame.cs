/*
 * Starts the game for a test as the host does: a fresh engine, a fresh persistent data folder,
 * the scene built and woken, and the loader's data loaded. The engine is one static world, so
 * tests run one at a time.
 */
using System;
using System.IO;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    public static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

    // A new empty persistent data folder, with the engine cleared.
    public static string FreshWorld()
    {
        EngineHost.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
        Application.internetReachability = NetworkReachability.NotReachable;
        // The wallet is a plain object that outlives the engine's world: read the new folder.
        StrawberryPersistentData.Instance.ReloadData();
        return folder;
    }

    // Builds and wakes the scene in the current world, loads the data and runs the first frame.
    public static GameScene Start()
    {
        GameScene scene = GameScene.Build(DataFolder);
        StrawberryDataLoader loader = StrawberryDataLoader.Instance;
        EngineHost.RunFrame();
        return scene;
    }

    public static GameScene StartFresh()
    {
        FreshWorld();
        return Start();
    }
}
