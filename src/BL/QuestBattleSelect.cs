/*
 * Drives the quest map screen as three nested lists: areas, the blocks of the selected area, and
 * the stages of the selected block, each read from master data and filtered by what the user may
 * see. The selection lives in UserData.selectAreaId and selectBlockId; ViewBlockList and
 * ViewStageList read them, and the back handlers reset them to zero before redrawing the level
 * above. Every list method points the side menu back action at the handler for its level and
 * clears the child containers before rebuilding. ScreenStart restores the last position, and a
 * separate coroutine loads the sticky-note image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL
{
    /// <summary>
    /// QUESTシーンのスクリーンベース
    /// </summary>
    public class QuestBattleSelect : ScreenBase
    {
		#region プロパティ

		/// <summary>
		/// エリアを表示するスクロールビュー
		/// </summary>
		[SerializeField]
		private ScrollRect mAreaScrollRect;

		/// <summary>
		/// エリアを表示するプレハブ
		/// </summary>
		[SerializeField]
		private GameObject	mAreaSelect;

		/// <summary>
		/// エリアのスクロールビュー
		/// </summary>
		[SerializeField]
		private Transform mAreaContents;

		/// <summary>
		/// ブロックを表示するプレハブ
		/// </summary>
		[SerializeField]
		private GameObject	mBlock;

		/// <summary>
		/// ブロックを作成するスクロールビュー
		/// </summary>
		[SerializeField]
		private GameObject	mBlockContents;

		/// <summary>
		/// ステージを表示するプレハブ
		/// </summary>
		[SerializeField]
		private GameObject	mStageSelect;

		/// <summary>
		/// ステージを作成するスクロールビュー
		/// </summary>
		[SerializeField]
		private GameObject mStageContents;

		/// <summary>
		/// マップページのピン
		/// </summary>
		[SerializeField]
		private GameObject	mImagePin;

		/// <summary>
		/// マップページのタイトル
		/// </summary>
		[SerializeField]
		private GameObject mImageAreaName;

		/// <summary>
		/// マップのタイトルのテキスト
		/// </summary>
		[SerializeField]
		private Text mTextAreaName;

		/// <summary>
		/// マップのタイトル画像
		/// </summary>
		[SerializeField]
		private Image mImageMemo;

		/// <summary>
		/// マップページの付箋
		/// </summary>
		[SerializeField]
		private Image mPostIt;

		/// <summary>
		/// マップページの表示ボタン
		/// </summary>
		[SerializeField]
		private GameObject mViewButton;

		/// <summary>
		/// マップをタップして戻すボタン
		/// </summary>
		[SerializeField]
		private GameObject mViewEndButton;

		/// <summary>
		/// マップページを表示
		/// </summary>
		GameObject view;
		/// <summary>
		/// 縦方向のレイアウトグループコンポーネント
		/// </summary>
		[SerializeField]
		UnityEngine.UI.VerticalLayoutGroup	mStageVerticalLayoutGroup;

		#endregion

		#region メソッド

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator ScreenStart()
        {
			ScreenManager.instance.IsTokkouView();
			string hederName = "戦闘";
			ScreenManager.instance.GetSideMenu()
				.SetSideMenuType(
				SideMenu.SideMenuType.QUEST,
				hederName,
				() =>
				{
					ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
				},
				true
			);
			SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_ready_for_battle"));

			ScreenManager.instance.SetHeaderMenu(true);

			UserData.instance.IsDialog = false;
			//最後に開いたページから入る
			int areaId = 0;
			string image3 = string.Empty;
			// The loop keeps overwriting, so the last area in list order that has stages, is
			// viewable and is not new wins; if none qualifies, areaId stays 0.
			foreach (BattleArea battleArea in MasterData.instance.GetBattleAreaListByAreaType(AreaType.NORMAL))
			{
				//遊べるステージがあるエリアなら
				if (MasterData.instance.GetBattleStageByAreaId(battleArea.id).Count > 0 && UserData.instance.IsAreaView(battleArea.id, AreaType.NORMAL) && !UserData.instance.IsAreaNew(battleArea.id, battleArea.areaType))
				{
					areaId = battleArea.id;
					image3 = battleArea.image3;
				}
			}
			// Started without waiting, so the lists below are built while the note image may still
			// be downloading.
			StartCoroutine(PostItResource(areaId, image3));

			//場所の名称欄を非表示
			mImageAreaName.gameObject.SetActive(false);

			ViewAreaList();
			Debug.Log("UserData.instance.selectAreaId:"+UserData.instance.selectAreaId);
			// Area id 0 means nothing is selected; it is replaced by 2 because ViewBlockList needs
			// a real area to read the pin position and name.
			if (UserData.instance.selectAreaId == 0)
			{
				UserData.instance.selectAreaId = 2;
			}

			ViewBlockList();

			// A remembered block reopens its stage list straight away.
			if (UserData.instance.selectBlockId != 0)
			{
				ViewStageList();
			}
			yield break;
        }

		/// <summary>
		/// エリアリストの表示
		/// </summary>
		private void ViewAreaList()
		{
			// Area level: no pin and no back action; all three containers are emptied, so block
			// and stage rows from earlier views vanish.
			mImagePin.SetActive(false);
			ScreenManager.instance.GetSideMenu().SetBackAction(null);

			mAreaContents.DestroyChildren();

			mBlockContents.transform.DestroyChildren();

			mStageContents.transform.DestroyChildren();

			// エリアテーブルから情報をひとつずつ取得して作成
			foreach (BattleArea battleArea in MasterData.instance.GetBattleAreaListByAreaType(AreaType.NORMAL))
			{
				Debug.Log("MasterData.instance.GetBattleStageByAreaId(battleArea.id).Count:" + MasterData.instance.GetBattleStageByAreaId(battleArea.id).Count);
				// Areas without stages get no entry; areas the user cannot view yet are still
				// listed, but their button is not clickable.
				if (MasterData.instance.GetBattleStageByAreaId(battleArea.id).Count > 0)
				{
					GameObject areaSelectObject = Utility.Instantiate(mAreaSelect, mAreaContents, true, string.Empty);
					areaSelectObject.name = string.Format("{0}", battleArea.id);

					areaSelectObject.GetComponent<BattleAreaSelect>().SetBattleAreaSelect(battleArea.id, battleArea.name, battleArea.banner, ViewBlockList, UserData.instance.IsAreaView(battleArea.id, battleArea.areaType),false);
					areaSelectObject.GetComponent<UnityEngine.UI.Button>().interactable= UserData.instance.IsAreaView(battleArea.id, battleArea.areaType);
				}
			}
		}

		//ポストイット付箋表示
		IEnumerator PostItResource(int areaId, string image3)
		{
			// With no qualifying area, the first default note is used.
			if (areaId == 0)
			{
				image3 = "battle_postit/battle_postit_01";
			}

			// If this lookup finds nothing, the path is queued, downloaded and looked up once more
			// below; the note stays hidden when even that retry fails.
			mPostIt.sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(image3);

			//初期の付箋のイメージがダウンロードされていなかったら
			if (mPostIt.sprite == null)
			{
				//ポストイットのリソースを初期の付箋を追加
				yield return StartCoroutine(AssetBundleManger.instance.PostItResourceAdd(image3));
				//リソースをダウンロードする
				yield return StartCoroutine(AssetBundleManger.instance.ResourceDownLoad());
				//もう一回チェック
				mPostIt.sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(image3);
			}
			//ダウンロード完了してたら表示
			if (mPostIt.sprite != null)
			{
				mPostIt.gameObject.SetActive(true);
			}
			else
			{
				mPostIt.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// エリアリストに戻る
		/// </summary>
		private void BuckAreaList()
		{
			SoundManager.instance.playSe(SE.CANCEL);

			// Clearing both ids means a later ScreenStart lands on area 2 with no stage list open.
			UserData.instance.selectAreaId = 0;
			UserData.instance.selectBlockId = 0;
			mImageAreaName.gameObject.SetActive(false);
			ViewAreaList();
		}
			
		/// <summary>
		/// 右ページめくる
		/// </summary>
		public void AreaRightButton()
		{
			SoundManager.instance.playSe(SE.ENTER);
			// Each press moves a tenth of the scroll range and the result is clamped, e.g. 0.95
			// becomes 1.05 and is set back to 1.0.
			mAreaScrollRect.horizontalNormalizedPosition += 0.1f;
			if (mAreaScrollRect.horizontalNormalizedPosition > 1.0f)
			{
				mAreaScrollRect.horizontalNormalizedPosition = 1.0f;
			}
		}
		/// <summary>
		/// 左ページめくる
		/// </summary>
		public void AreaLeftButton()
		{
			SoundManager.instance.playSe(SE.ENTER);
			// Mirror of the right button, clamped at 0.0.
			mAreaScrollRect.horizontalNormalizedPosition -= 0.1f;
			if (mAreaScrollRect.horizontalNormalizedPosition < 0.0f)
			{
				mAreaScrollRect.horizontalNormalizedPosition = 0.0f;
			}
		}

		/// <summary>
		/// ブロックリストの表示
		/// </summary>
		private void ViewBlockList()
		{
			mImagePin.SetActive(true);
			//獲得ピンの座標
			RectTransform rectTransform = mImagePin.GetComponent<RectTransform>();
			// Expects selectAreaId to name an existing area; the pin slides to its pinPosX and
			// pinPosY over half a second.
			BattleArea battleArea = MasterData.instance.GetBattleAreaById(UserData.instance.selectAreaId);
			Vector2 pos = new Vector2(battleArea.pinPosX, battleArea.pinPosY);
			rectTransform.DOAnchorPos(pos, 0.5f).SetEase(Ease.OutExpo);
			//場所の名称欄を表示
			mImageAreaName.gameObject.SetActive(true);
			//場所の名前を変更
			mTextAreaName.text = battleArea.name;
			ScreenManager.instance.GetSideMenu().SetBackAction(BuckAreaList);

			mBlockContents.transform.DestroyChildren();

			mStageContents.transform.DestroyChildren();
			// ブロックテーブルから情報をひとつずつ取得して作成
			foreach (BattleBlock battleBlock in MasterData.instance.GetBattleBlocksByAreaId(UserData.instance.selectAreaId).OrderByDescending(elem => elem.id))
			{
				// Blocks are listed by descending id, and only when the user may see them; each
				// row's callback opens the stage list.
				if (UserData.instance.IsBlockView(battleBlock.areaId, battleBlock.id, AreaType.NORMAL))
				{
					GameObject blockSelectObject = Utility.Instantiate(mBlock, mBlockContents.transform, true, string.Empty);
					blockSelectObject.name = string.Format("{0}", battleBlock.id);
					blockSelectObject.GetComponent<BattleBlockSelect>().SetBattleBlockSelect(battleBlock, "▶ " + battleBlock.name, ViewStageList, 0, 0);
				}
			}
			// The tutorial step index is 0 for the block list and 2 for the stage list.
			TutorialManager.instance.StageSelect1(0);
		}

		/// <summary>
		/// ブロックリストに戻る
		/// </summary>
		private void BuckBlockList()
		{
			SoundManager.instance.playSe(SE.CANCEL);
			UserData.instance.selectBlockId = 0;
			ViewBlockList();
		}

		/// <summary>
		/// タップでマップ見る
		/// </summary>
		public void OnClickAreaMap()
		{
			// The close button is created under the ScreenRoot object and kept in view so
			// OnClickMapClose can destroy it after restoring the hidden panels.
			var canvas = GameObject.Find ("ScreenRoot");
			mBlockContents.SetActive(false);
			mStageContents.SetActive(false);
			mImageAreaName.SetActive(false);
			mViewButton.SetActive(false);
			GameObject viewEnd = Utility.Instantiate (mViewEndButton, canvas.transform, true, string.Empty);
			view = viewEnd;
		}
		/// <summary>
		/// ブロックとステージを表示する
		/// </summary>
		public void OnClickMapClose()
		{
			mBlockContents.SetActive(true);
			mStageContents.SetActive(true);
			mImageAreaName.SetActive(true);
			mViewButton.SetActive(true);
			Destroy (view);
		}
		/// <summary>
		/// ステージリストの表示
		/// </summary>
		private void ViewStageList()
		{
			ScreenManager.instance.GetSideMenu().SetBackAction(BuckBlockList);

			mBlockContents.transform.DestroyChildren();

			mStageContents.transform.DestroyChildren();

			BattleBlock battleBlock = MasterData.instance.GetBattleBlockById(UserData.instance.selectBlockId);
			// The chosen block is drawn again as a single row with a ▼ prefix whose callback
			// returns to the full block list, and its stages are listed beneath it.
			GameObject blockSelectObject = Utility.Instantiate(mBlock, mBlockContents.transform, true, string.Empty);
			blockSelectObject.name = string.Format("{0}", battleBlock.id);
			blockSelectObject.GetComponent<BattleBlockSelect>().SetBattleBlockSelect(battleBlock, "▼ " + battleBlock.name, ViewBlockList, 0, 0);

			// ステージテーブルから情報をひとつずつ取得して作成
			foreach (BattleStage battleStage in MasterData.instance.GetBattleStagesByBlockId(battleBlock.id).OrderByDescending(elem => elem.id))
			{
				// Stages too are ordered by descending id and filtered by what the user may see.
				if (UserData.instance.IsStageView(battleStage.areaId, battleStage.blockId, battleStage.id, battleStage.type))
				{
					blockSelectObject = Utility.Instantiate(mStageSelect, mStageContents.transform, true, string.Empty);
					blockSelectObject.name = string.Format("{0}", battleStage.name);
					blockSelectObject.GetComponent<BattleStageSelect>().SetStageSelect(battleStage);
				}
			}
			// Spacing snaps to -80 so the rows overlap, then tweens to 7 over 0.25 seconds,
			// spreading the stages out.
			mStageVerticalLayoutGroup.spacing = -80;
			DOTween.To(() => mStageVerticalLayoutGroup.spacing,(float spacing) => mStageVerticalLayoutGroup.spacing = spacing  , 7f,0.25f);
			TutorialManager.instance.StageSelect1(2);
		}
		#endregion
	}
}
