/*
 * One sticker slot of a deck page. The player owns it once count > 0; a sticker won but not yet
 * stuck into the book is toBeAttached until the book page attaches it. Both values are kept in
 * EncryptedPlayerPrefs and mirrored into the synced data under the same keys.
 */
using UnityEngine;
using DALTETEC.Core;

namespace StrawberryShortcake.Stickers
{
    public class Sticker
    {
        public string id;
        public bool special;
        public Vector3 position;      //place on its page
        public Sticker[] page;        //every sticker of the same page
        public int count;             //how many the player has won
        public bool toBeAttached;     //won but not yet stuck into the book

        protected string key;

        public Sticker(string deckId, string stickerId)
        {
            id = stickerId;
            key = "st_" + deckId + "_" + stickerId;
        }

        public bool owned { get { return count > 0; } }

        public int ownedStickersInPage
        {
            get
            {
                int n = 0;
                foreach (Sticker s in page)
                {
                    if (s.owned)
                        n++;
                }
                return n;
            }
        }

        /// <summary>
        /// Sticks a won sticker into the book.
        /// </summary>
        public void Attach()
        {
            toBeAttached = false;
            EncryptedPlayerPrefs.SetInt(key + "_a", 0);
        }

        public void Load()
        {
            count = EncryptedPlayerPrefs.GetInt(key, 0);
            toBeAttached = EncryptedPlayerPrefs.GetInt(key + "_a", 0) == 1;
        }

        public void Save(StreamedPersistentData data)
        {
            int attach = toBeAttached ? 1 : 0;
            EncryptedPlayerPrefs.SetInt(key, count);
            EncryptedPlayerPrefs.SetInt(key + "_a", attach);
            data.SetInt(key, count);
            data.SetInt(key + "_a", attach);
        }
    }
}
