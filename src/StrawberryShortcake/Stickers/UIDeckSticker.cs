/*
 * Shows one sticker slot as owned or missing. The missing state swaps in the manager's shared
 * missing material, applies missingColor and shows the question mark. The normal state restores
 * the material cached at Awake with white tint and hides the question mark.
 */
using UnityEngine;

namespace StrawberryShortcake.Stickers
{
	public class UIDeckSticker : MonoBehaviour
	{
		public Sticker sticker { get; internal set; }
		
		public Color missingColor { get; internal set; }

		public GameObject questionMark { get; internal set; }

		protected Material startMaterial;

		private void Awake()
		{
			//Cache the starting material
			if(null == startMaterial)
			{
				// Caches the renderer's shared material at wake so SetMissing can restore it after
				// the missing material was applied.
				startMaterial = gameObject.renderer.sharedMaterial;
			}
		}

		/// <summary>
		/// Sets the missing sticker status
		/// </summary>
		/// <param name="missing">If set to <c>true</c> shows a non-owned sticker, question mark, etc</param>
		public void SetMissing(bool missing)
		{
            if (null == startMaterial)
            {
                // SetMissing can run before the component wakes, so the starting material is
                // cached on demand.
                Awake();
            }

            SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();

            if (missing)
            {
                sr.sharedMaterial = StrawberryStickersManager.Instance.stickerMissingMaterial;
                sr.color = missingColor;
            }
            else
            {
                sr.sharedMaterial = startMaterial;
                sr.color = Color.white;
            }

            // questionMark must be assigned before SetMissing is called.
            questionMark.SetActive(missing);
		}
	}
}
