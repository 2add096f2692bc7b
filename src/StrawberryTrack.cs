/*
 * The run track. Sticker pack pickups are placed on it once the first-time tutorial is over.
 */
using UnityEngine;

public class StrawberryTrack : Manager<StrawberryTrack>
{
    public static StrawberryTrack Instance { get { return Get(); } }

    public bool ShouldShowStickerPack()
    {
        return !StrawberryTutorialManager.Get().firstTimeTutorial;
    }
}
