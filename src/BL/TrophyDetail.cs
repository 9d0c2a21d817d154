/*
 * Fills a stage's trophy detail panel with up to three trophy slots and closes it with a shrink
 * animation. SetTrophyDetail reads the stage's three trophy types and the user's record for that
 * stage. CloseDetail clears UserData.IsDialog only once the panel has finished shrinking, and then
 * destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL
{
	public class TrophyDetail : MonoBehaviour
	{
		#region SerializeField

		/// <summary>
		/// トロフィー1
		/// </summary>
		[SerializeField]
		GameObject	mBaseTrophy1;

		/// <summary>
		/// トロフィー2
		/// </summary>
		[SerializeField]
		GameObject	mBaseTrophy2;

		/// <summary>
		/// トロフィー3
		/// </summary>
		[SerializeField]
		GameObject	mBaseTrophy3;

		/// <summary>
		/// 条件テキスト1
		/// </summary>
		[SerializeField]
		Text mCondition1;

		/// <summary>
		/// 条件テキスト2
		/// </summary>
		[SerializeField]
		Text mCondition2;

		/// <summary>
		/// 条件テキスト3
		/// </summary>
		[SerializeField]
		Text mCondition3;

		/// <summary>
		/// オープントロフィー1
		/// </summary>
		[SerializeField]
		GameObject	mTrophy1;

		/// <summary>
		/// オープントロフィー2
		/// </summary>
		[SerializeField]
		GameObject	mTrophy2;

		/// <summary>
		/// オープントロフィー3
		/// </summary>
		[SerializeField]
		GameObject	mTrophy3;

		/// <summary>
		/// チェック1
		/// </summary>
		[SerializeField]
		GameObject	mCheck1;

		/// <summary>
		/// チェック2
		/// </summary>
		[SerializeField]
		GameObject	mCheck2;

		/// <summary>
		/// チェック3
		/// </summary>
		[SerializeField]
		GameObject	mCheck3;

		/// <summary>
		/// 報酬1
		/// </summary>
		[SerializeField]
		GameObject	remuneration1;

		/// <summary>
		/// 報酬2
		/// </summary>
		[SerializeField]
		GameObject	remuneration2;

		/// <summary>
		/// 報酬3
		/// </summary>
		[SerializeField]
		GameObject	remuneration3;

		/// <summary>
		/// アイテムの詳細
		/// </summary>
		[SerializeField]
		ItemDetail itemdetail = null;
		#endregion

		#region method

		/// <summary>
		/// 情報をセットする
		/// </summary>
		public void SetTrophyDetail( BattleStage battleStage )
		{
			SoundManager.instance.playSe( SE.WINDOW_OPEN );
			// Expects a user record for this stage; its three status fields drive the opened and
			// checked marks below.
			var	userStageList = UserData.instance.GetUserStageListByStageId( battleStage.areaId, battleStage.blockId, battleStage.id, battleStage.type );

			// A trophy type of -1 marks an unused slot: its base is hidden and its condition text
			// is empty, so no localized lookup is made for it.
			mBaseTrophy1.SetActive( battleStage.trophyType1 != -1 );
			mBaseTrophy2.SetActive( battleStage.trophyType2 != -1 );
			mBaseTrophy3.SetActive( battleStage.trophyType3 != -1 );
			mCondition1.text = ( battleStage.trophyType1 == -1 ? string.Empty : OtherData.instance.GetLocalizeBattleTrophyById( battleStage.trophyType1 ).info );
			mCondition2.text = ( battleStage.trophyType2 == -1 ? string.Empty : OtherData.instance.GetLocalizeBattleTrophyById( battleStage.trophyType2 ).info );
			mCondition3.text = ( battleStage.trophyType3 == -1 ? string.Empty : OtherData.instance.GetLocalizeBattleTrophyById( battleStage.trophyType3 ).info );

			// Any status above 0 counts as earned and shows both the opened trophy and its check
			// mark; 0 or below hides them.
			mTrophy1.SetActive( userStageList.trophy1_status > 0 );
			mTrophy2.SetActive( userStageList.trophy2_status > 0 );
			mTrophy3.SetActive( userStageList.trophy3_status > 0 );
			mCheck1.SetActive( userStageList.trophy1_status > 0 );
			mCheck2.SetActive( userStageList.trophy2_status > 0 );
			mCheck3.SetActive( userStageList.trophy3_status > 0 );
			// The check images are set not to take pointer events, so taps pass through them.
			mCheck1.GetComponent<Image>().raycastTarget = false;
			mCheck2.GetComponent<Image>().raycastTarget = false;
			mCheck3.GetComponent<Image>().raycastTarget = false;
			// The reward icons get the trophy type even when it is -1; how an unused slot is drawn
			// is left to ItemIcon.
			remuneration1.GetComponent<ItemIcon>().SetInformation( battleStage, battleStage.trophyType1,ItemDetail.DialogType.OS );
			remuneration2.GetComponent<ItemIcon>().SetInformation( battleStage, battleStage.trophyType2,ItemDetail.DialogType.OS );
			remuneration3.GetComponent<ItemIcon>().SetInformation( battleStage, battleStage.trophyType3,ItemDetail.DialogType.OS );
		}

		/// <summary>
		/// 詳細を閉じる
		/// </summary>
		public void CloseDetail()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
			RectTransform rectTransform = GetComponent<RectTransform>();
			// IsDialog is reset only after the 0.2 second linear shrink finishes, just before the
			// panel is destroyed.
			rectTransform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear).OnComplete(() => 
			{
				UserData.instance.IsDialog = false;
				Destroy(gameObject);
			});
		}

		#endregion
	}
}
