/*
 * Holds the pages of one deck and keeps exactly one of them active. GoToPage clamps any index into
 * range, while GoToNextPage steps from the current page and stops at either end. InitializePages
 * refreshes every page's sticker slots before the root is shown. SetPagesElementsOrder shifts all
 * sprite sorting orders by a base and pins question marks above them.
 */
using UnityEngine;

namespace StrawberryShortcake.Stickers
{
    public class UIDeckPagesRoot : MonoBehaviour
    {
        public UIDeckPage[] pages { get; internal set; }

        protected int currentPageIndex;

        public int CurrentPageIndex()
        {
            return currentPageIndex;
        }

        public void InitializePages()
        {
            foreach (UIDeckPage p in pages)
            {
                p.Initialize();
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets the order of the pages elements
        /// </summary>
        /// <param name="sortingOrderBase">Sorting order base.</param>
        public void SetPagesElementsOrder(int sortingOrderBase)
        {
            // Passing true includes inactive pages, so hidden pages are shifted too. Each call
            // adds the base again, so calling it twice doubles the shift.
            SpriteRenderer[] componentsInChildren = transform.GetComponentsInChildren<SpriteRenderer>(true);

            foreach (SpriteRenderer component in componentsInChildren)
            {
                component.sortingOrder += sortingOrderBase;

                if (component.name.Equals("question_mark"))
                {
                    // Question marks get a fixed order of 35 whatever the base, keeping them above
                    // shifted stickers.
                    component.sortingOrder = 35;
                }
            }
        }

        /// <summary>
        /// Goes to a given page
        /// </summary>
        /// <param name="pageNumber">Page index</param>
        public void GoToPage(int pageNumber)
        {
            foreach (UIDeckPage p in pages)
            {
                p.gameObject.SetActive(false);
            }

            // Example: with 4 pages, a request for page 7 opens page 3.
            currentPageIndex = Mathf.Clamp(pageNumber, 0, pages.Length - 1);
            pages[currentPageIndex].gameObject.SetActive(true);
        }

        /// <summary>
        /// Goes to the next adjacent page
        /// </summary>
        /// <param name="direction">Direction if >0 goes right, if <0 goes left</param>
        public void GoToNextPage(int direction)
        {
            //Don't go beyond the bounds
            if (direction > 0 && currentPageIndex == pages.Length - 1)
            {
                return;
            }

            if (direction < 0 && currentPageIndex == 0)
            {
                return;
            }

            // Only the current page is switched off, since every other page is already inactive.
            pages[currentPageIndex].gameObject.SetActive(false);
            currentPageIndex += direction;
            pages[currentPageIndex].gameObject.SetActive(true);
        }
    }
}
