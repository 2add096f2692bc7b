/*
 * Starts the game as the engine would: builds the scene, wakes it, loads the data and runs frames until the game
 * quits or the frame count given as the first argument (default 300) has run.
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        GameScene.Build(Path.Combine(AppContext.BaseDirectory, "Data"));
        // Asking the loader for its instance loads the data, as the game's first reader of it does.
        StrawberryDataLoader loader = StrawberryDataLoader.Instance;
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.RunFrame();
        }
        Application.Quit();
        return 0;
    }
}
