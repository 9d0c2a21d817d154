/*
 * Builds a popup listing every card whose bonus targets one battle area. Set looks up the area,
 * adds one row from the template for each matching card, wires the two buttons and scales the
 * panel in from zero. Both buttons go through closeAction, which shrinks the panel and only after
 * the shrink runs the follow-up and destroys the dialog. The confirm path therefore switches to
 * the Gacha screen from inside that completion.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL
{
	public class DialogTokkou : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private RectTransform BaseRectTransform = null;
		[SerializeField]
		private Text mTextTitle = null;
		[SerializeField]
		private Transform mContent = null;
		[SerializeField]
		private GameObject mTemplate = null;
		[SerializeField]
		private Button yesButton = null;
		[SerializeField]
		private Button noButton = null;
		[SerializeField]
		private GameObject mNoReport = null;
		#endregion
		#region method
		public void Set(int eventId)
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			BattleArea battleArea = MasterData.instance.GetBattleAreaById(eventId);

			// An unknown id destroys the dialog before any listener or row exists.
			if (battleArea == null)
			{
				Destroy(gameObject);
				return;
			}

			mTextTitle.text = string.Format("「{0}」 特効レポート", battleArea.name);
			string tokkouType;
			// The label shown on every row depends only on the area type: raid areas get one
			// label, all other types share the other.
			if (battleArea.areaType == AreaType.RAID)
			{
				tokkouType = "戦闘力&討伐ポイント";
			}
			else
			{
				tokkouType = "イベントポイント";
			}

			//確認を押された時
			yesButton.onClick.AddListener(() => 
			{
				SoundManager.instance.playSe(SE.ENTER);
				closeAction(() =>
				{
					ScreenManager.instance.Next(ScreenName.Gacha);
				});
			});

			//キャンセルボタンを押された時
			noButton.onClick.AddListener(() => 
			{

				SoundManager.instance.playSe(SE.CANCEL);
				closeAction(null);
			});

			int tokkouCount = 0;
			foreach (Card card in MasterData.instance.cards)
			{
				// The first event id is tested first, so a card whose both ids equal eventId gives
				// only one row, using tokkou_percent.
				if (card.tokkou_event_id == eventId)
				{
					GameObject tokkouTemplate = Utility.Instantiate(mTemplate, mContent , true, string.Empty);
					tokkouTemplate.GetComponent<DialogTokkouTemplate>().Set(card.id, card.tokkou_percent, tokkouType);
					tokkouCount++;
				}
				else if (card.tokkou_event_id2 == eventId)
				{
					Debug.Log("NewTokkouNewTokkouNewTokkouNewTokkouNewTokkouNewTokkouNewTokkouNewTokkouNewTokkou");
					GameObject tokkouTemplate = Utility.Instantiate(mTemplate, mContent , true, string.Empty);
					tokkouTemplate.GetComponent<DialogTokkouTemplate>().Set(card.id, card.tokkou_percent2, tokkouType);
					tokkouCount++;
				}
			}

			// With no rows the empty notice appears and confirm is disabled, leaving only cancel.
			if (tokkouCount == 0)
			{
				mNoReport.SetActive(true);
				yesButton.interactable = false;
			}

			//フェードイン
			BaseRectTransform.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			BaseRectTransform.localScale = Vector3.zero;

		}
		/// <summary>
		/// 閉じるアクション
		/// </summary>
		/// <param name="action"></param>
		private void closeAction(Action action)
		{
			BaseRectTransform.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() => 
			{
				if (action != null) 
				{
					action();
				}
				Destroy(gameObject);
			});
		}
		#endregion
	}
}
