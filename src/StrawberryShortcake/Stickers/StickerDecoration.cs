/*
 * A decoration the player can own several times and drag onto any deck's pages. Each placed copy
 * remembers the deck, page, sorting offset and position it was dropped at; numOwn minus the
 * placed copies is what the book's scroller offers. Counts and placements live in
 * EncryptedPlayerPrefs and are mirrored into the synced data under the same keys.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DALTETEC.Core;

namespace StrawberryShortcake.Stickers
{
    public class StickerDecoration
    {
        public class Placement
        {
            public string deckId;
            public int page;
            public int order;          //sorting order offset inside the page
            public Vector3 position;   //local position in the page
        }

        public string id;
        public string resourcePath;
        public int numOwn;
        public Sprite sprite;          //set by Deck.LoadDecorations, dropped by UnloadDecorations
        public List<Placement> placements = new List<Placement>();

        protected string key;

        public StickerDecoration(string deckId, string decorationId)
        {
            id = decorationId;
            key = deckId + "_" + decorationId;
            resourcePath = "Stickers/" + deckId + "/decorations/" + decorationId;
        }

        public void Load()
        {
            numOwn = EncryptedPlayerPrefs.GetInt("dn_" + key, 0);
            placements.Clear();

            foreach (string entry in EncryptedPlayerPrefs.GetString("dp_" + key, "").Split(';'))
            {
                string[] f = entry.Split(',');
                if (f.Length < 5)
                    continue;

                placements.Add(new Placement
                {
                    deckId = f[0],
                    page = int.Parse(f[1], CultureInfo.InvariantCulture),
                    order = int.Parse(f[2], CultureInfo.InvariantCulture),
                    position = new Vector3(float.Parse(f[3], CultureInfo.InvariantCulture), float.Parse(f[4], CultureInfo.InvariantCulture), 0f)
                });
            }
        }

        public void Save(StreamedPersistentData data)
        {
            List<string> entries = new List<string>();

            foreach (Placement p in placements)
            {
                entries.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", p.deckId, p.page, p.order, p.position.x, p.position.y));
            }

            string placed = string.Join(";", entries.ToArray());
            EncryptedPlayerPrefs.SetInt("dn_" + key, numOwn);
            EncryptedPlayerPrefs.SetString("dp_" + key, placed);
            data.SetInt("dn_" + key, numOwn);
            data.SetString("dp_" + key, placed);
        }
    }
}
