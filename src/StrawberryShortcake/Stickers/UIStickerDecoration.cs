/*
 * Drives one pooled decoration sprite in the sticker book. OnInstantiation binds it to its
 * StickerDecoration and to the button's press and release signals. Those signals go to the owning
 * UIStickerBookPage, with presses routed differently for the scroller and the page. A static flag
 * set at a scroller press lets a later CheckForNewDecorationPlaced(false) report the placement
 * through the tracking manager. ScaleTo starts a timed scale animation that Update advances each
 * frame, optionally drifting the sprite and returning it to its pool at the end, and OnFreed
 * resets placement and scale for reuse.
 */
using UnityEngine;
using System;
using DALTETEC.Pool;

namespace StrawberryShortcake.Stickers
{
    /// <summary>
    /// Represents a decoration in a deck. This script can be attached to any gameObject WITH A COLLIDER. A trigger collider is better because the original Sprite Collider did some weird scaling after attaching.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class UIStickerDecoration : PoolCollectionObject_WP8<UIStickerDecoration>
    {
        /// <summary>
        /// Decoration sorting orders start at 20, above the -1 to 19 range that stickers use.
        /// </summary>
        private const int kSortingOrderBase = 20;
        protected const float kDefaultScalingSpeed = 0.25f;

        /// <summary>
        /// Static, so it is shared by every decoration: set when a drag starts in the scroller and
        /// cleared at the next drop check.
        /// </summary>
        public static bool isFromTheScroller = false;

        public UIStickerBookPage bookPage;
        public int decorationIndex;
        [NonSerialized] public StickerDecoration decoration;

        protected UIButton decorationButton;          //button that responds to the drag	
        protected SpriteRenderer decorationSprRndr;	  //sprite renderer for this deco	
        protected BoxCollider2D decCollider;                  //collider for this deco

        /// <summary>
        /// -1 means the decoration is not placed on a page; OnFreed resets it.
        /// </summary>
        protected int placedIndex = -1;               //index of this decoration inside the page's decoration array
        public int PlacedIndex{ get { return placedIndex; } set { placedIndex = value; } }

        public bool IsInScroller{
            // Searches the parent and its ancestors, so a decoration nested anywhere under a
            // UIScroller counts as in the scroller.
            get { return null != transform.parent && null != transform.parent.GetComponentInParent<UIScroller>(); }
        }

        protected Pool_WP8<UIStickerDecoration> pool;
        protected bool isUsed;
        public override Pool_WP8<UIStickerDecoration> Pool { get { return pool; } set { pool = value; } }
        public bool IsUsed { get { return isUsed; } set { isUsed = value; } }

        protected uint instanceID;
        public override uint InstanceID { get { return instanceID; } set { instanceID = value; } }

        /// <summary>
        /// bookPage and decorationIndex must be set beforehand. Each handler is removed before it
        /// is added, so a repeated instantiation never registers it twice.
        /// </summary>
        public override void OnInstantiation()
        {
            decoration = bookPage.GetDecorationByIndex(decorationIndex);

            decorationButton = gameObject.GetComponent<UIButton>();
            decorationButton.onPressedEvent.RemoveTarget(gameObject, "Signal_OnDecorationPressed");
            decorationButton.onPressedEvent.AddTarget(gameObject, "Signal_OnDecorationPressed");
            decorationButton.onReleaseEvent.RemoveTarget(gameObject, "Signal_OnDecorationRelease");
            decorationButton.onReleaseEvent.AddTarget(gameObject, "Signal_OnDecorationRelease");

            decorationSprRndr = gameObject.GetComponent<SpriteRenderer>();
        }

        public override void OnRequested()
        {

        }

        public override void OnFreed()
        {
            // Reset so a reused instance starts unplaced, at unit scale and without a running
            // animation.
            placedIndex = -1;
            transform.localScale = Vector3.one;
            scaling = false;
        }

        protected uint originalID;
        public override uint OriginalID { get { return originalID; } set { originalID = value; } }

        protected PoolCollection<UIStickerDecoration> poolCollection;
        public override PoolCollection<UIStickerDecoration> PoolCollection { get { return poolCollection; } set { poolCollection = value; } }

        public SpriteRenderer spriteRenderer { get { return decorationSprRndr; } }

		public void CheckForNewDecorationPlaced(bool pickedUp)
		{
			if (pickedUp)
			{
				// A press in the scroller only marks the drag; nothing is tracked until the drop.
				isFromTheScroller = true;
			}
			else
			{
				if (isFromTheScroller && null != StrawberryOmniataManager.Instance)
				{
                    // Reports whether the deck's current page is complete, along with the
                    // decoration id, and the flag is cleared whether or not anything was reported.
                    UIDeckPagesRoot pagesRoot = bookPage.GetCurrentDeck().GetPagesRoot();

                    StrawberryOmniataManager.Instance.TrackSticker(pagesRoot.pages [pagesRoot.CurrentPageIndex ()].IsCompletedPage (), decoration.id, "decoration");
				}
				isFromTheScroller = false;
			}
		}

        /// <summary>
        /// Called when the decoration starts a drag inside the scroller
        /// </summary>
        /// <param name="button">Button.</param>
        private void Signal_OnDecorationPressed(UIButton button)
        {
            // don't allow dragging decorations when page is animating or we are pressing a sticker in order to attach it
            UIPage page = UIManager.Instance.ActivePage;
            // The active page may be missing or may not be a sticker book page; both cases count
            // as not attaching a sticker.
            UIStickerBookPage bpage = null == page ? null : page.gameObject.GetComponent<UIStickerBookPage>();

            bool attachingSticker = null == bpage ? false : bpage.IsAttachingSticker();

            // A press is ignored while another decoration is being dragged, while the page
            // animation is showing, or while a sticker is being attached.
            if (bookPage.IsDraggingDecoration() ||
                bookPage.pageAnimated.gameObject.activeInHierarchy || attachingSticker)
            {
                return;
            }

            if (IsInScroller)
            {
				CheckForNewDecorationPlaced(true);
                bookPage.OnScrollerDecorationPressed(button, this);
            }
            else
            {
                bookPage.OnPageDecorationPressed(button, this);
            }
        }

        /// <summary>
        /// This is called when a drag is successfully stopped (either canceled or placed)
        /// </summary>
        /// <param name="button">The button</param>
        private void Signal_OnDecorationRelease( UIButton button )
        {
            // Every release goes to the scroller release handler, whether the drag began in the
            // scroller or on the page.
            bookPage.OnScrollerDecorationReleased(button);
        }	

        /// <summary>
        /// Unity callback for removing this from the pool collection
        /// </summary>
        private void OnDestroy()
        {
            // Unregisters the instance from both its pool collection and its pool so that neither
            // keeps a destroyed object.
            poolCollection.OnDestroyed(this);
            pool.OnDestroyed(this);
        }
	
        /// <summary>
        /// Sets the sorting oder offset for this decoration.
        /// </summary>
        /// <param name="sortingOderOffset">Sorting oder offset.</param>
		public void SetSortingOderOffset(int sortingOderOffset)
		{
			// Example: offset 3 gives sorting order 23 and input layer 3.
			decorationSprRndr.sortingOrder = kSortingOrderBase + sortingOderOffset;
			decorationButton.inputLayer = sortingOderOffset;
		}

		protected bool scaling;
        protected bool scalingFreeAtEnd;
		protected float startScale;
		protected float endScale;
		protected float startTime;
		protected float endTime;
        protected Vector3 scalingLinVelocity = Vector3.zero;

		/// <summary>
		/// Scales to a value. 
		/// 
		/// NOTE: Use this for simple visual effects, unlike scroller scales which should use UIObjects and their callbacks for finer grain control.
		/// </summary>
		/// <param name="s">The target scale, relative to 1.</param>
		/// <param name="scalingSpeed">The time it takes to scale 1 unit.</param>
		public void ScaleTo(float s, float scalingSpeed, Vector3 linVelocity, bool freeAtEnd)
		{
			scaling = true;
            scalingFreeAtEnd = freeAtEnd;
            scalingLinVelocity = linVelocity;
			startScale = transform.localScale.x;
			endScale = s;
			startTime = TimeManager.time;
			// The duration scales with the size change: going from 1 to 0.5 at 0.25 takes 0.125
			// time units. Equal start and end scales give zero duration, so Update snaps on the
			// next frame without a division by zero.
			endTime = startTime + Mathf.Abs(endScale - startScale) * scalingSpeed;
		}

        public void ScaleTo(float s, float scalingSpeed, Vector3 linVelocity)
        {
            ScaleTo(s, scalingSpeed, linVelocity, false);
        }

        public void ScaleTo(float s, float scalingSpeed)
        {
            ScaleTo(s, scalingSpeed, Vector3.zero, false);
        }

        public void ScaleTo(float s)
        {
            ScaleTo(s, kDefaultScalingSpeed, Vector3.zero, false);
        }

		/// <summary>
		/// Updates this instance.
		/// </summary>
		private void Update()
		{
			if(scaling)
			{
				float t = TimeManager.time;

				if( t >= endTime )
				{
					// Snaps to the exact target scale so interpolation error never remains.
					transform.localScale = endScale * Vector3.one;
					scaling = false;

                    // With freeAtEnd the decoration returns to its pool once the scale finishes.
                    if(scalingFreeAtEnd)
                        PoolCollection.Free(this);
				}
				else
				{
					// The sprite scales uniformly, and the position drifts by the linear velocity
					// only while the animation runs.
					transform.localScale = Mathf.Lerp(startScale, endScale, (t - startTime)/(endTime - startTime))  * Vector3.one;
                    transform.position += scalingLinVelocity * TimeManager.deltaTime;
				}
			}
		}
    }
}
