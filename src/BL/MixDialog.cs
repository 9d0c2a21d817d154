/*
 * A confirmation pop-up that totals the need_coin cost of a list of master item ids and compares
 * it with the user's gold. If the gold would go below zero, both amounts are highlighted, the
 * after amount shows "-" and yes is disabled. Each button plays a sound, shrinks the panel and
 * runs its callback before the dialog is destroyed.
 */
using System;
using System.Collections.Generic;
using BL.MD;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class MixDialog:MonoBehaviour
	{
		[SerializeField]
		private Image baseImage;

		[SerializeField]
		private Text mTextRequireCp;
		[SerializeField]
		private Text mTextBeforeCp;
		[SerializeField]
		private Text mTextAfterCp;
		[SerializeField]
		private Button yesButton;
		[SerializeField]
		private Button noButton;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Transform mContents;
		[SerializeField]
		private Image mBaseItemIcon;

		public void SetUp(List<int> listId,System.Action yesAction,System.Action noAction)
		{
			SoundManager.instance.playSe (SE.WINDOW_OPEN);
			var nedcoin= 0;
			// dateil pop up cost number
			foreach (var id in listId) {
				var item = Singleton<MasterData>.instance.GetItemById (id);
				nedcoin += item.need_coin ;
			}
			mTextRequireCp.text = string.Format ("必要マニー:<color=#59B7A7>{0}</color>マニー", nedcoin);
			mTextBeforeCp.text = string.Format ("{0}",Singleton<UserData>.instance.UpperLimit_Money(Singleton<UserData>.instance.gold,ColorType.YELLOW));
			mTextAfterCp.text = string.Format ("{0}",Singleton<UserData>.instance.UpperLimit_Money(Singleton<UserData>.instance.gold - nedcoin,ColorType.YELLOW));
			// Example: gold 1000 and cost 1200 give -200, so the mix cannot be confirmed.
			if (Singleton<UserData>.instance.gold - nedcoin < 0)
			{
				mTextBeforeCp.color=Utility.GetRgbColor ("#f80784");
				mTextAfterCp.color=Utility.GetRgbColor ("#f80784");
				mTextAfterCp.text=string.Format("-");
				yesButton.interactable = false;
			}
			yesButton.onClick.AddListener (()=>{
				SoundManager.instance.playSe (SE.ENTER);
				closeAction (yesAction);
			});
			noButton.onClick.AddListener (()=>{
				SoundManager.instance.playSe (SE.CANCEL);
				closeAction (noAction);
			});
			// Cancel takes the same path as no, so the caller cannot tell the two apart.
			cancelButton.onClick.AddListener (()=>{
				SoundManager.instance.playSe (SE.CANCEL);
				closeAction (noAction);
			});
			// The tween is created first and the scale set to zero right after, so the panel grows
			// from zero over 0.2 seconds.
			var rt = baseImage.GetComponent<RectTransform> ();
			rt.DOScale (Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			rt.localScale = Vector3.zero;
		}
		private void closeAction(System.Action action)
		{
			var rt = baseImage.GetComponent<RectTransform> ();
			rt.DOScale (Vector3.zero, 0.2f).SetEase (Define.EASE_IN).OnComplete (() => {
				// The callback runs after the shrink and before the dialog is destroyed.
				if (action != null) {
					action ();
				}
				Destroy(gameObject);
			});
		}

	}

}
