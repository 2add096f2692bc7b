// Stand-in for the Google Play games services: the player signs in on this machine and saved games are files under Application.persistentDataPath;
// after sign-in the saved game "save", when there is one, is opened and handed to the loader to restore.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class GooglePlayServicesManager : Manager<GooglePlayServicesManager>
{
    public bool IsLoggedIn { get; private set; }

    public static GooglePlayServicesManager Instance
    {
        get { return Get(); }
    }

    public void SignIn()
    {
        IsLoggedIn = true;
        Debug.Log("Play services: signed in as the local player");
        StartCoroutine(OpenSavedGame("save"));
    }

    // The service answers on a later frame, after the loading that signed in has finished.
    IEnumerator OpenSavedGame(string snapshotName)
    {
        yield return null;
        string path = SavedGamePath(snapshotName);
        if (File.Exists(path))
        {
            StrawberryDataLoader.Instance.ReloadData(File.ReadAllText(path));
        }
    }

    static string SavedGamePath(string snapshotName)
    {
        return Path.Combine(Application.persistentDataPath, "savedgame_" + snapshotName);
    }

    /// <summary>
    /// Writes the snapshot over the earlier one and reports success once.
    /// </summary>
    public void SaveOnSavedGames_UseUnmerged(string snapshotName, byte[] data, Action<bool> onDone)
    {
        File.WriteAllBytes(SavedGamePath(snapshotName), data);
        onDone(true);
    }
}
