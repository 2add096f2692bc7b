/*
 * The sticker book page. On entering it loads every deck's decorations and, once every deck is
 * done loading, shows the first deck's pages: stickers won since the last visit are attached one
 * by one, decorations placed on the page are shown, and the scroller offers the decorations owned
 * but not yet placed. A decoration is dragged with the finger from the scroller or the page;
 * dropped near the scroller it goes back, elsewhere it is placed on top of the page and the book
 * is saved. Page turns play pageAnimated first; past a deck's last page they go on to the first
 * page of the next deck in the chain, and back before its first page to the previous deck's last.
 * Decoration objects come from a pool made from decorationPrototype.
 */
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Pool;
using StrawberryShortcake.Stickers;

public class UIStickerBookPage : UIPage
{
    public Animation pageAnimated;                 //page-turn animation, active while a page turns
    public UIScroller scroller;
    public UIStickerDecoration decorationPrototype;
    public float scrollerSpacing = 1.2f;
    public float dropDistance = 1f;                //drops this close to the scroller put it back
    public float attachTime = 0.5f;                //seconds per sticker attached
    public float unitsPerPixel = 0.01f;            //world units a dragging finger moves per screen pixel

    protected Deck currentDeck;
    protected UIDeckPagesRoot pagesRoot;
    protected bool decorationsLoaded;
    protected List<StickerDecoration> decorations = new List<StickerDecoration>();
    protected PoolCollection<UIStickerDecoration> pool = new PoolCollection<UIStickerDecoration>();
    protected List<UIStickerDecoration> inScroller = new List<UIStickerDecoration>();
    protected List<UIStickerDecoration> placed = new List<UIStickerDecoration>();
    protected List<StickerDecoration.Placement> placedData = new List<StickerDecoration.Placement>();
    protected UIStickerDecoration dragged;
    protected List<UIDeckSticker> toAttach = new List<UIDeckSticker>();
    protected float attachTimer;
    protected int turnDirection;
    protected string turnClip;
    protected bool touching;
    protected Vector2 lastTouch;

    public Deck GetCurrentDeck()
    {
        return currentDeck;
    }

    public StickerDecoration GetDecorationByIndex(int index)
    {
        return decorations[index];
    }

    public bool IsAttachingSticker()
    {
        return toAttach.Count > 0;
    }

    public bool IsDraggingDecoration()
    {
        return null != dragged;
    }

    void OnEnable()
    {
        StrawberryStickersManager manager = StrawberryStickersManager.Instance;
        List<Deck> decks = new List<Deck>();
        manager.GetAllDecks(decks);

        currentDeck = decks[0];
        decorationsLoaded = false;
        manager.OnEnterStickersBook(OnDecorationsLoaded);
    }

    void OnDecorationsLoaded()
    {
        decorationsLoaded = true;
    }

    void OnDisable()
    {
        if (null != pagesRoot)
        {
            ClearPage();
            FreeAll(inScroller);
            pagesRoot.gameObject.SetActive(false);
            pagesRoot = null;
        }

        if (null != dragged)
        {
            pool.Free(dragged);
            dragged = null;
        }
        StrawberryStickersManager.Instance.OnExitFromStickersBook();
    }

    void Update()
    {
        if (null == pagesRoot)
        {
            // The pages are shown once the decorations and every deck of the chain have loaded;
            // the decorations of all the decks are collected then.
            if (!decorationsLoaded)
                return;

            decorations.Clear();
            for (Deck deck = currentDeck; null != deck; deck = deck.next)
            {
                if (!deck.isDone)
                    return;
                deck.GetAllDecorations(decorations);
            }

            ShowDeck(currentDeck, 0);
            ShowPage();
            FillScroller();
        }

        if (toAttach.Count > 0 && TimeManager.time >= attachTimer)
        {
            toAttach[0].sticker.Attach();
            toAttach[0].SetMissing(false);
            toAttach.RemoveAt(0);
            attachTimer = TimeManager.time + attachTime;

            if (toAttach.Count == 0)
                StrawberryDataLoader.Instance.SaveData();
        }

        // The dragged decoration follows the finger's movement since the last frame.
        if (null != dragged && Input.touchCount > 0)
        {
            Vector2 touch = Input.GetTouch(0).position;
            if (touching)
                dragged.transform.position += new Vector3(touch.x - lastTouch.x, touch.y - lastTouch.y, 0f) * unitsPerPixel;
            lastTouch = touch;
            touching = true;
        }
        else
        {
            touching = false;
        }

        if (pageAnimated.gameObject.activeSelf && !pageAnimated.IsPlaying(turnClip))
        {
            pageAnimated.gameObject.SetActive(false);
            ClearPage();
            int edge = turnDirection > 0 ? pagesRoot.pages.Length - 1 : 0;
            Deck other = turnDirection > 0 ? currentDeck.next : currentDeck.prev;
            if (pagesRoot.CurrentPageIndex() == edge && null != other)
                ShowDeck(other, turnDirection > 0 ? 0 : other.GetPagesRoot().pages.Length - 1);
            else
                pagesRoot.GoToNextPage(turnDirection);
            ShowPage();
        }
    }

    /// <summary>
    /// Shows the deck's pages under the book, opened at the page, in place of the deck shown before.
    /// </summary>
    protected void ShowDeck(Deck deck, int pageIndex)
    {
        if (null != pagesRoot)
            pagesRoot.gameObject.SetActive(false);

        currentDeck = deck;
        pagesRoot = deck.GetPagesRoot();
        pagesRoot.transform.parent = transform;
        pagesRoot.InitializePages();
        pagesRoot.GoToPage(pageIndex);
    }

    void Signal_OnNextPageRelease(UIButton button)
    {
        TurnPage(1);
    }

    void Signal_OnPrevPageRelease(UIButton button)
    {
        TurnPage(-1);
    }

    protected void TurnPage(int direction)
    {
        if (null == pagesRoot || null != dragged || toAttach.Count > 0 || pageAnimated.gameObject.activeSelf)
            return;

        turnDirection = direction;
        turnClip = direction > 0 ? "pageTurnNext" : "pageTurnPrev";
        pageAnimated.gameObject.SetActive(true);
        pageAnimated.Play(turnClip);
    }

    protected Transform CurrentPage()
    {
        return pagesRoot.pages[pagesRoot.CurrentPageIndex()].transform;
    }

    /// <summary>
    /// Queues the page's stickers waiting to be attached and shows the decorations placed on it.
    /// </summary>
    protected void ShowPage()
    {
        int pageIndex = pagesRoot.CurrentPageIndex();

        foreach (UIDeckSticker s in pagesRoot.pages[pageIndex].stickers)
        {
            if (s.sticker.toBeAttached)
                toAttach.Add(s);
        }
        attachTimer = TimeManager.time + attachTime;

        for (int i = 0; i < decorations.Count; i++)
        {
            foreach (StickerDecoration.Placement p in decorations[i].placements)
            {
                if (p.deckId == currentDeck.id && p.page == pageIndex)
                {
                    UIStickerDecoration d = Request(i, CurrentPage());
                    d.transform.localPosition = p.position;
                    AddPlaced(d, p);
                }
            }
        }
    }

    protected void ClearPage()
    {
        FreeAll(placed);
        placedData.Clear();
        toAttach.Clear();
    }

    /// <summary>
    /// Offers one copy of every decoration that has copies owned but not placed.
    /// </summary>
    protected void FillScroller()
    {
        FreeAll(inScroller);

        for (int i = 0; i < decorations.Count; i++)
        {
            if (decorations[i].numOwn > decorations[i].placements.Count)
            {
                UIStickerDecoration d = Request(i, scroller.transform);
                d.transform.localPosition = new Vector3(scrollerSpacing * inScroller.Count, 0f, 0f);
                d.SetSortingOderOffset(0);
                inScroller.Add(d);
            }
        }
    }

    protected UIStickerDecoration Request(int index, Transform parent)
    {
        decorationPrototype.bookPage = this;
        decorationPrototype.decorationIndex = index;

        UIStickerDecoration d = pool.Request(decorationPrototype);
        d.decorationIndex = index;
        d.decoration = decorations[index];
        d.transform.parent = parent;
        d.transform.localScale = Vector3.one;
        d.spriteRenderer.sprite = decorations[index].sprite;
        return d;
    }

    protected void FreeAll(List<UIStickerDecoration> list)
    {
        foreach (UIStickerDecoration d in list)
        {
            pool.Free(d);
        }
        list.Clear();
    }

    protected void AddPlaced(UIStickerDecoration d, StickerDecoration.Placement p)
    {
        d.PlacedIndex = placed.Count;
        placed.Add(d);
        placedData.Add(p);
        d.SetSortingOderOffset(p.order);
    }

    protected void StartDrag(UIStickerDecoration d)
    {
        int pageIndex = pagesRoot.CurrentPageIndex();
        dragged = d;
        touching = false;
        d.transform.parent = CurrentPage();
        d.SetSortingOderOffset(StrawberryStickersManager.Instance.GetNextSortingOrderOffset(currentDeck.id, pageIndex));
        d.ScaleTo(1.2f);
    }

    public void OnScrollerDecorationPressed(UIButton button, UIStickerDecoration decoration)
    {
        inScroller.Remove(decoration);
        StartDrag(decoration);
    }

    /// <summary>
    /// Lifts a placed decoration off the page; the ones above it move down one sorting offset.
    /// </summary>
    public void OnPageDecorationPressed(UIButton button, UIStickerDecoration decoration)
    {
        int index = decoration.PlacedIndex;
        StickerDecoration.Placement p = placedData[index];

        decoration.decoration.placements.Remove(p);
        placed.RemoveAt(index);
        placedData.RemoveAt(index);
        StrawberryStickersManager.Instance.OnDecorationRemoved(p.deckId, p.page, p.order);

        for (int i = 0; i < placed.Count; i++)
        {
            placed[i].PlacedIndex = i;
            placed[i].SetSortingOderOffset(placedData[i].order);
        }

        decoration.PlacedIndex = -1;
        StartDrag(decoration);
    }

    /// <summary>
    /// Ends a drag: near the scroller the decoration shrinks away back into it, elsewhere it is
    /// placed on top of the current page.
    /// </summary>
    public void OnScrollerDecorationReleased(UIButton button)
    {
        if (null == dragged)
            return;

        UIStickerDecoration d = dragged;
        dragged = null;

        if (Mathf.Abs(d.transform.position.y - scroller.transform.position.y) < dropDistance)
        {
            UIStickerDecoration.isFromTheScroller = false;
            d.ScaleTo(0f, 0.25f, Vector3.zero, true);
        }
        else
        {
            int pageIndex = pagesRoot.CurrentPageIndex();
            StickerDecoration.Placement p = new StickerDecoration.Placement
            {
                deckId = currentDeck.id,
                page = pageIndex,
                order = StrawberryStickersManager.Instance.GetNextSortingOrderOffset(currentDeck.id, pageIndex),
                position = d.transform.localPosition
            };

            d.decoration.placements.Add(p);
            AddPlaced(d, p);
            d.ScaleTo(1f);
            d.CheckForNewDecorationPlaced(false);
        }

        StrawberryDataLoader.Instance.SaveData();
        FillScroller();
    }
}
