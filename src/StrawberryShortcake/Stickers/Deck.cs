/*
 * A sticker deck read from a <deck> element of the configuration: pages of stickers and a set of
 * decorations. LoadResources builds the book pages (a UIDeckPagesRoot with one UIDeckPage per page
 * and one UIDeckSticker per sticker), LoadDecorations loads the decoration sprites and
 * UnloadDecorations drops them again. Art missing from Resources gets a blank placeholder sprite.
 * Owned counts and placed decorations are restored by ReloadData and written by SaveData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;
using DALTETEC.XML;

namespace StrawberryShortcake.Stickers
{
    public class Deck
    {
        /// <summary>
        /// Bit flags meant to be combined: Special and NonSpecial pick the kinds of sticker, and
        /// NotOwned narrows either kind to stickers with a count of 0. For example,
        /// Special|NotOwned (5) matches only special stickers nobody has won yet.
        /// </summary>
        [Flags]
        public enum GetStickersFlags
        {
            Special = 1,
            NonSpecial = 2,
            NotOwned = 4
        }

        public string id;
        /// <summary>
        /// True only while LoadResources is running. Once it finishes, isDone is set, and nothing
        /// in this class clears isDone again.
        /// </summary>
        public bool isLoading;
        public bool isDone;
        /// <summary>
        /// Create leaves prev and next null; they are never assigned in this class.
        /// </summary>
        public Deck prev;
        public Deck next;

        /// <summary>
        /// Each array is one book page. Every Sticker on that page holds this same array in its
        /// page field.
        /// </summary>
        protected List<Sticker[]> pages = new List<Sticker[]>();
        protected List<StickerDecoration> decorations = new List<StickerDecoration>();
        protected UIDeckPagesRoot pagesRoot;

        /// <summary>
        /// Reads <deck id=".."><page><sticker id=".." special="true" x=".." y=".."/></page>
        /// <decoration id=".."/></deck>.
        /// </summary>
        public static Deck Create(XMLNode deckNode)
        {
            Deck deck = new Deck();
            deck.id = deckNode.GetAttributeAsString("id");

            foreach (XMLNode child in deckNode.children)
            {
                if (child.tagName.Equals("page"))
                {
                    // The stickers are collected in a list and then turned into one array. That
                    // array is shared through every sticker's page field, so ownedStickersInPage
                    // counts over the whole page. Every child of a page is read as a sticker,
                    // whatever its tag.
                    List<Sticker> page = new List<Sticker>();

                    foreach (XMLNode stickerNode in child.children)
                    {
                        // The sticker's storage key joins the deck id and the sticker id, so the
                        // same sticker id in two decks is stored separately.
                        Sticker s = new Sticker(deck.id, stickerNode.GetAttributeAsString("id"));
                        s.special = stickerNode.GetAttributeAsBool("special", false);
                        // A missing x or y attribute places the sticker at 0 on that axis.
                        s.position = new Vector3(stickerNode.GetAttributeAsFloat("x", 0), stickerNode.GetAttributeAsFloat("y", 0), 0f);
                        page.Add(s);
                    }

                    Sticker[] stickers = page.ToArray();
                    foreach (Sticker s in stickers)
                    {
                        s.page = stickers;
                    }
                    deck.pages.Add(stickers);
                }
                else if (child.tagName.Equals("decoration"))
                {
                    deck.decorations.Add(new StickerDecoration(deck.id, child.GetAttributeAsString("id")));
                }
            }

            // Loads the stored counts, attach flags and placements right away, so a new Deck
            // already carries the player's state.
            deck.ReloadData();
            return deck;
        }

        protected static Sprite LoadSprite(string path)
        {
            // Resources.Load returns null when nothing exists at the path. The placeholder is
            // named after that path, so the missing asset can be identified.
            Sprite sprite = Resources.Load<Sprite>(path);

            if (null == sprite)
            {
                sprite = new Sprite();
                sprite.name = path;
            }
            return sprite;
        }

        /// <summary>
        /// Builds the book pages, one page per frame. Stickers take sorting orders 0..19 and the
        /// question marks are pinned above them.
        /// </summary>
        public IEnumerator LoadResources()
        {
            isLoading = true;

            GameObject root = new GameObject(id + "_pages");
            // The root stays inactive while pages are built across several frames, so a half-built
            // book is never shown.
            root.SetActive(false);
            pagesRoot = root.AddComponent<UIDeckPagesRoot>();
            UIDeckPage[] uiPages = new UIDeckPage[pages.Count];
            // Loaded once and shared by every question mark in the deck.
            Sprite questionSprite = LoadSprite("Stickers/question_mark");

            for (int p = 0; p < pages.Count; p++)
            {
                GameObject pageObj = new GameObject("page" + p);
                pageObj.transform.parent = root.transform;
                pageObj.SetActive(false);
                uiPages[p] = pageObj.AddComponent<UIDeckPage>();
                UIDeckSticker[] uiStickers = new UIDeckSticker[pages[p].Length];

                for (int i = 0; i < uiStickers.Length; i++)
                {
                    Sticker s = pages[p][i];
                    GameObject stickerObj = new GameObject(s.id);
                    stickerObj.transform.parent = pageObj.transform;
                    stickerObj.transform.localPosition = s.position;
                    SpriteRenderer sr = stickerObj.AddComponent<SpriteRenderer>();
                    sr.sprite = LoadSprite("Stickers/" + id + "/" + s.id);
                    // Each sticker's index is its sorting order, capped at 19. On a 25-sticker
                    // page, stickers 19 to 24 all share order 19.
                    sr.sortingOrder = Mathf.Min(i, 19);

                    GameObject question = new GameObject("question_mark");
                    question.transform.parent = stickerObj.transform;
                    question.AddComponent<SpriteRenderer>().sprite = questionSprite;

                    uiStickers[i] = stickerObj.AddComponent<UIDeckSticker>();
                    uiStickers[i].sticker = s;
                    uiStickers[i].missingColor = new Color(0.4f, 0.4f, 0.4f, 1f);
                    uiStickers[i].questionMark = question;
                }

                uiPages[p].stickers = uiStickers;
                // Yields once per page, spreading the build over frames. This only works when the
                // method runs as a coroutine.
                yield return null;
            }

            // The page array is handed over only after every page is built. pagesRoot itself
            // exists from the first step.
            pagesRoot.pages = uiPages;
            pagesRoot.SetPagesElementsOrder(0);

            isLoading = false;
            isDone = true;
        }

        /// <summary>
        /// Returns null until LoadResources has started. Until it has finished, the root has no
        /// pages assigned.
        /// </summary>
        public UIDeckPagesRoot GetPagesRoot()
        {
            return pagesRoot;
        }

        public IEnumerator LoadDecorations()
        {
            foreach (StickerDecoration d in decorations)
            {
                // Sprites already loaded are skipped, so a second call loads only what is missing
                // and yields only after real loads.
                if (null != d.sprite)
                    continue;

                d.sprite = LoadSprite(d.resourcePath);
                yield return null;
            }
        }

        public void UnloadDecorations()
        {
            foreach (StickerDecoration d in decorations)
            {
                // Only drops the references, so the next LoadDecorations loads every sprite again.
                d.sprite = null;
            }
        }

        public void GetAllDecorations(List<StickerDecoration> output)
        {
            // Appends to output without clearing it. The list gets the same decoration objects,
            // not copies.
            output.AddRange(decorations);
        }

        /// <summary>
        /// Appends the stickers matching the flags (Special and/or NonSpecial, optionally only
        /// NotOwned ones) to output when it is not null, and returns how many matched.
        /// </summary>
        public int GetAllStickers(List<Sticker> output, GetStickersFlags flags)
        {
            int count = 0;

            foreach (Sticker[] page in pages)
            {
                foreach (Sticker s in page)
                {
                    // Each sticker falls into exactly one kind. Flags of only NotOwned (4)
                    // therefore match nothing.
                    GetStickersFlags kind = s.special ? GetStickersFlags.Special : GetStickersFlags.NonSpecial;

                    // Skips stickers of a kind not asked for, and owned ones when NotOwned is set.
                    // With NonSpecial|NotOwned (6), a special sticker fails 6&1, a non-special one
                    // with count 2 is skipped as owned, and one with count 0 is counted.
                    if ((flags & kind) == 0 || ((flags & GetStickersFlags.NotOwned) != 0 && s.owned))
                        continue;

                    // A null output only counts the matches.
                    if (null != output)
                        output.Add(s);
                    count++;
                }
            }
            return count;
        }

        public void SaveData(StreamedPersistentData syncData)
        {
            foreach (Sticker[] page in pages)
            {
                foreach (Sticker s in page)
                {
                    s.Save(syncData);
                }
            }

            foreach (StickerDecoration d in decorations)
            {
                d.Save(syncData);
            }
        }

        /// <summary>
        /// Overwrites the in-memory counts and rebuilds each decoration's placement list from
        /// EncryptedPlayerPrefs, discarding unsaved changes.
        /// </summary>
        public void ReloadData()
        {
            foreach (Sticker[] page in pages)
            {
                foreach (Sticker s in page)
                {
                    s.Load();
                }
            }

            foreach (StickerDecoration d in decorations)
            {
                d.Load();
            }
        }

        /// <summary>
        /// Highest sorting offset among this deck's decorations placed on that page, -1 if none.
        /// </summary>
        public int GetMaxSortingOrderOffset(string deckId, int pageIndex)
        {
            int max = -1;

            foreach (StickerDecoration d in decorations)
            {
                // A placement can name any deck, so both the deck id and the page are matched.
                foreach (StickerDecoration.Placement p in d.placements)
                {
                    if (p.deckId == deckId && p.page == pageIndex)
                        max = Mathf.Max(max, p.order);
                }
            }
            // Starting from -1 lets a caller use the result plus one as the next offset: 0 on an
            // empty page, and 3 when offsets 0 and 2 are placed.
            return max;
        }

        /// <summary>
        /// Closes the gap a removed decoration leaves in the page's sorting offsets.
        /// </summary>
        public void OnDecorationRemoved(string deckId, int pageIndex, int sortingOrderOffset)
        {
            foreach (StickerDecoration d in decorations)
            {
                foreach (StickerDecoration.Placement p in d.placements)
                {
                    // Only offsets above the removed one move down. With offsets 0, 1, 2, 3 and 1
                    // removed, 2 and 3 become 1 and 2. Only placements held by this deck's
                    // decorations are shifted.
                    if (p.deckId == deckId && p.page == pageIndex && p.order > sortingOrderOffset)
                        p.order--;
                }
            }
        }
    }
}
