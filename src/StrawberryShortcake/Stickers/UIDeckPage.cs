/*
 * Holds one book page's sticker slots, reports whether every sticker on it is owned, and refreshes
 * each slot's look, treating stickers still waiting to be attached as missing.
 */
using UnityEngine;

namespace StrawberryShortcake.Stickers
{
    public class UIDeckPage : MonoBehaviour
    {
        public UIDeckSticker[] stickers { get; internal set; }

        public bool IsCompletedPage() {
            int counter = 0;

            for (int i = 0; i < stickers.Length; ++i) {
                if (stickers [i].sticker.owned)
                    ++counter;
            }

            return counter == stickers.Length;
        }

        public void Initialize()
        {
            foreach (UIDeckSticker s in stickers)
            {
                s.SetMissing(!s.sticker.owned || s.sticker.toBeAttached);
            }
        }
    }
}
