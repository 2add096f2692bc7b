/*
 * The player's sound settings: sound effects and music on or off, kept in PlayerPrefs (on by
 * default).
 */
using UnityEngine;

public class SoundsManager
{
    const string kSoundsKey = "sounds_on";
    const string kMusicKey = "music_on";

    public static readonly SoundsManager Instance = new SoundsManager();

    public bool SoundsActive
    {
        get { return PlayerPrefs.GetInt(kSoundsKey, 1) == 1; }
        set { PlayerPrefs.SetInt(kSoundsKey, value ? 1 : 0); }
    }

    public bool MusicActive
    {
        get { return PlayerPrefs.GetInt(kMusicKey, 1) == 1; }
        set { PlayerPrefs.SetInt(kMusicKey, value ? 1 : 0); }
    }
}
