/*
 * Two-page horizontal pager built on SwipeDetector. Start fixes the page range to 0..1 and the
 * page width to 920 units. Each arrow moves selectimg one step within that range and tweens
 * scrollBase to x = -selectimg * interval.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace BL
{
	public class ShopBuyItemRotation : SwipeDetector
	{	
		void Start()
		{
			Min = 0;
			Max = 1;
			// Page width in local units: page 1 sits at x = -920.
			interval = 920;
		}		
		
		public override void RightArrowButton()
		{
			if (dontTouch) return;

			dontTouch = true;
			// At the last page (selectimg == Max) the right arrow moves nothing.
			if (selectimg < Max)
			{
				this.selectimg++;
				scrollBase.DOLocalMoveX(-selectimg * interval, 0.5f).SetEase(Ease.InOutExpo).SetDelay(0f).OnComplete(() =>
				{
					// Snaps to the exact page position once the tween ends; for selectimg 1 that
					// is x = -920.
					scrollBase.localPosition = Vector3.left * interval * selectimg;
				});
			}
			dontTouch = false;
		}

		public override void LeftArrowButton()
		{
			if (dontTouch) return;

			dontTouch = true;

			// At page 0 the left arrow moves nothing.
			if (0 < selectimg)
			{
				selectimg--;
				scrollBase.DOLocalMoveX(-selectimg * interval, 0.5f).SetEase(Ease.InOutExpo).SetDelay(0f).OnComplete(() =>
				{
					scrollBase.localPosition = Vector3.left * interval * selectimg;
				});
			}
			dontTouch = false;
		}
	}
}
