/*
 * Builds and runs a card's ability-release tree screen. ScreenStart snapshots the selected card
 * into baseUserCard and starts coViewUpdate, which fetches tree and user data before ViewUpdate
 * lays out every master tree node as an icon with up to two connector lines, each given a state
 * from the card's released nodes, level, rebirth count, evolution, items and gold. Tapping an icon
 * opens a TreeOpenDialog whose confirm callbacks run OpenTree. OpenTree calls the open API,
 * refreshes the view, then shows a scenario prompt, an evolution animation or a status-up panel
 * that compares the snapshot with the refreshed card. Pinch gestures and zoom buttons scale
 * TreeObject.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
	/// <summary>
	/// 能力解放メニュー
	/// </summary>
	public class CharaGrowTree : ScreenBase
	{
		/// <summary>
		/// Disabled in ScreenStart while a tree tutorial step is active, so the tree cannot be
		/// dragged then.
		/// </summary>
		[SerializeField]
		ScrollRectExtention mScrollRectExtention;

		/// <summary>
		/// レアリティステータス
		/// </summary>
		[SerializeField]
		GameObject[] mStars;
		/// <summary>
		/// The mStatus texts below show the live card's current values and are filled by
		/// SetCardStatus(UserCard, Card).
		/// </summary>
		[SerializeField]
		Text mStatusLevel;
		[SerializeField]
		Text mStatusHp;
		[SerializeField]
		Text mStatusAtk;
		[SerializeField]
		Text mStatusDef;
		[SerializeField]
		Text mStatusSkillLv;
		/// <summary>
		/// Needs at least four entries, because SetCardStatus indexes 0 to 3 without checking
		/// Count.
		/// </summary>
		[SerializeField]
		List<GameObject> mListLimitBreak;
		[SerializeField]
		Image mImageCharacterIcon;

		/// <summary>
		/// ツリー
		/// </summary>
		[SerializeField]
		RectTransform mTreeContent;
		/// <summary>
		/// Parent for the node icons; ViewUpdate clears its children before rebuilding.
		/// </summary>
		[SerializeField]
		Transform mIconTransform;
		/// <summary>
		/// Icon prefab; it must carry a TreeMapIcon component, since ViewUpdate calls GetComponent
		/// on each copy and uses the result without a null check.
		/// </summary>
		[SerializeField]
		GameObject mIcon;
		/// <summary>
		/// Parent for connector lines, also cleared on every ViewUpdate.
		/// </summary>
		[SerializeField]
		Transform mLineTransform;

		[SerializeField]
		GameObject mLine;
		/// <summary>
		/// Only LineStatus.ON picks an "On" prefab; POSSIBLE and IMPOSSIBLE both draw the matching
		/// "Off" prefab.
		/// </summary>
		[SerializeField]
		GameObject mLineStraightOn;
		/// <summary>
		/// Curve prefabs serve all four corner directions by being rotated 180 degrees about x
		/// and/or y in ViewUpdate.
		/// </summary>
		[SerializeField]
		GameObject mLineCurveOn;
		[SerializeField]
		GameObject mLineStraightOff;
		[SerializeField]
		GameObject mLineCurveOff;

		/// <summary>
		/// Instantiated fresh under the ScreenManager front object on every icon tap.
		/// </summary>
		[SerializeField]
		GameObject mTreeOpenDialog;
		[SerializeField]
		GameObject mTreeCharImage;
		/// <summary>
		/// Status-up panel; ScreenStart moves it under the front object, OpenTree and the
		/// stone/item paths show it, and CloseStatusUpAnimation hides it.
		/// </summary>
		[SerializeField]
		GameObject mStatusUpAnimation;

		/// <summary>
		/// Filled by Localize with the material-check text.
		/// </summary>
		[SerializeField]
		private  Text matetialchack;

		[SerializeField]
		private  Image mCharaImage;
		/// <summary>
		/// Prefab holding an ImageBaseCard; a copy is placed inside each card slot of the evolution
		/// and status-up displays.
		/// </summary>
		[SerializeField]
		GameObject imageBase;

		/// <summary>
		/// Prefab spawned under DialogBase by OpenItemDialog.
		/// </summary>
		[SerializeField]
		private GameObject mItemDialog;
		

		/// <summary>
		/// 育成用
		/// </summary>
		UserCard baseUserCard;
		/// <summary>
		/// TextLv to TextSkillLevel show the "before" values, read from the baseUserCard snapshot
		/// in SetResultStatus.
		/// </summary>
		[SerializeField]
		Text TextLv;
		[SerializeField]
		Text TextHp;
		[SerializeField]
		Text TextAtk;
		[SerializeField]
		Text TextDef;
		[SerializeField]
		Text TextSkillLevel;
		[SerializeField]
		Text TextCardName;
		/// <summary>
		/// Icon inside the status-up panel, set to the node just released with START state.
		/// </summary>
		[SerializeField]
		TreeMapIcon mTreeMapIcon;
		/// <summary>
		/// Passed to TreeMapIcon.SetIcon so the panel's icon can write its status text.
		/// </summary>
		[SerializeField]
		Text TextUpStatus;
		/// <summary>
		/// TextNew fields show the "after" values from the refreshed card; the HP, ATK, DEF and
		/// skill ones are hidden unless the value rose.
		/// </summary>
		[SerializeField]
		Text TextNewLv;
		[SerializeField]
		Text TextNewHp;
		[SerializeField]
		Text TextNewAtk;
		[SerializeField]
		Text TextNewDef;
		[SerializeField]
		Text TextNewSkillLevel;

		/// <summary>
		/// 進化アニメ
		/// </summary>
		[SerializeField]
		GameObject mAnimationEvolution;

		/// <summary>
		/// 進化石進化に使用するスプライトリソース
		/// </summary>
		[SerializeField]
		Sprite mSpriteEvolution_item_01;
		[SerializeField]
		Sprite mSpriteEvolution_item_02;

		/// <summary>
		/// State of one connector: ON when both the node and its parent are released, POSSIBLE when
		/// the parent is released and the node's requirements pass, IMPOSSIBLE otherwise.
		/// </summary>
		public enum LineStatus{
			ON = 0,
			POSSIBLE,
			IMPOSSIBLE
		}

		/// <summary>
		/// マップ描画　基準
		/// </summary>
		public const float MAP_BASE_X = 100f;

		/// <summary>
		/// Horizontal grid step: a node at pos_x 3 sits at x = 100 + 3 * 150 = 550. It also sets
		/// the content width and height.
		/// </summary>
		public const float MAP_BASE_WIDTH = 150f;

		/// <summary>
		/// Vertical grid step; line offsets of 75 are half of this, placing each line midway
		/// between two cells.
		/// </summary>
		public const float MAP_BASE_HEIGHT = 150f;

		/// <summary>
		/// The object whose localScale the zoom buttons and pinch gesture change.
		/// </summary>
		public GameObject TreeObject;

		/// <summary>
		/// Container of the zoom buttons, hidden by PlatformJudg.
		/// </summary>
		public GameObject scalings;

		//初期表示位置の設定を一度だけ行うフラグ
		private bool isFirst = true;
		
		/// <summary>
		/// Tree scale captured when a pinch begins; the pinch result is this value times the
		/// finger-distance ratio.
		/// </summary>
		float defScale = 1;

		/// <summary>
		/// Finger distance in pixels when the pinch began; it is the divisor of the ratio in
		/// ScreenUpdate.
		/// </summary>
		float interval;
		/// <summary>
		/// 拡大縮小OBjを動かすときの値
		/// 
		/// </summary>
		public const float MAP_SCALE_SIZE = 0.2f;
		/// <summary>
		/// Scale bounds: the buttons test the current scale against them before stepping, and the
		/// pinch clamps its result to them.
		/// </summary>
		public const float SCALE_MAX = 1.2f;
		public const float SCALE_MIN = 0.5f;

		/// <summary>
		/// True while either tree tutorial step applies; it disables both dragging and pinch zoom.
		/// </summary>
		bool isTutorial;

		protected override IEnumerator ScreenStart()
		{
			// Required for the two-finger pinch read in ScreenUpdate.
			Input.multiTouchEnabled = true;
			Singleton<UserData>.instance.IsDialog = false;
			ScreenManager sm = SingletonMonoBehaviour<ScreenManager>.instance;
			sm.SetHeaderMenu(true);

			//バックボタンを押した時の画面遷移を設定
			var sms = sm.GetSideMenu();
			string scenename = "能力解放";
			// Side menu back action returns to the card selection screen for training.
			sms.SetSideMenuType(SideMenu.SideMenuType.TRAINING, scenename, () => {
				sm.ReplaceByScreenName(ScreenName.CharaGrowChara);
			});

			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_mixed"));

			//チュートリアルフラグがオンにあるのならツリーをドラッグ不可にする
			bool isTree1 = SingletonMonoBehaviour<TutorialManager>.instance.Tree1(2);
			bool isTree2 = false;
			if (!isTree1)
			{
				isTree2 = SingletonMonoBehaviour<TutorialManager>.instance.Tree2(0);
			}
			isTutorial = (isTree1 || isTree2) == true ? true : false;
			mScrollRectExtention.enabled = !isTutorial;
			// Moving the panel under the front object keeps it out of the scroll content that
			// ViewUpdate rebuilds.
			mStatusUpAnimation.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);

			// Clone of the card as it is before any release this visit; SetResultStatus compares
			// it to the live card and the release paths re-clone it afterwards.
			baseUserCard = (UserCard)Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId).Clone();

			mImageCharacterIcon.sprite = Utility.AssetBundle.GetSprite(baseUserCard.cardId, Utility.ItemType.CARD, Utility.CardType.SMALL, baseUserCard.evolution);

			// Started without waiting, so the tree build and the voice resource downloads below
			// run side by side.
			StartCoroutine(coViewUpdate(true));

			// ボイスよみこみ
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.GrowVoiceResourceList(baseUserCard.partnerId));
			// Downloads run after the voice list is prepared for the card's partnerId.
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
		}


		/// <summary>
		/// On the first call, fetches the tree map for the card's tree id before the user's tree;
		/// on later calls (after a release), also reloads card data. ViewUpdate runs last because
		/// it reads treeuserInfo, treeData and the card these calls refresh.
		/// </summary>
		IEnumerator coViewUpdate(bool isStart = false)
		{
			UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
			if(isStart)
			{
				yield return SingletonMonoBehaviour<APIManager>.instance.APITreeMapGet(uc.GetTreeId(),uc.cardId);
			}

			yield return SingletonMonoBehaviour<APIManager>.instance.APIUserTree(uc.uniqueId);

			if (!isStart)
			{
				yield return SingletonMonoBehaviour<APIManager>.instance.APIGetCardData();
			}

			ViewUpdate();
		}

		/// <summary>
		/// Rebuilds the whole tree from scratch: status panel, content size, one icon per master
		/// node and its connectors, and on the first build only, the initial scroll position.
		/// </summary>
		private void ViewUpdate()
		{
			UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
			Card cd = Singleton<MasterData>.instance.GetCardById(uc.cardId);

			SetCardStatus(uc, cd);

			// 解放されている項目
			List<int> alreadyIdList = new List<int>(uc.releaseTreeIds);
			foreach(TreeUserInfo info in Singleton<UserData>.instance.treeuserInfo)
			{
				alreadyIdList.Add(info.order);
			}

			// First throws InvalidOperationException if both sources are empty.
			int firstPosition = alreadyIdList.First();
			// The second released entry is preferred as the scroll target: for [1, 5, 7] the
			// screen centers on node 5, for [1] on node 1.
			if (alreadyIdList.Count > 1)
			{
				firstPosition = alreadyIdList[1];
			}

			int topPosition = Singleton<MasterData>.instance.treeData.Max(elem => elem.pos_y);
			int lastPosition = Singleton<MasterData>.instance.treeData.Min(elem => elem.pos_y); 
			// Midpoint of the y range; icons use 150 * center - 150 * pos_y, so with pos_y 0 to 10
			// the center is 5 and rows run from y 750 down to -750.
			float centerPosition = (topPosition + lastPosition) / 2f; 

			// Content width is (rightmost column + 1) * 150, e.g. 750 when the largest pos_x is 4.
			int mostRightPosition = Singleton<MasterData>.instance.treeData.Max(elem => elem.pos_x);

            mTreeContent.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Horizontal, (mostRightPosition + 1) * MAP_BASE_WIDTH );

            /// 行数を計算
            int lineCont =  topPosition - lastPosition;
            // Content height is (row span + 2) * 150: pos_y 0 to 10 gives 12 * 150 = 1800, while a
            // span of 2 gives 600, raised to 720 below.
            float resizeScroll = ((lineCont +2) * MAP_BASE_WIDTH);

			/// Scrollサイズの設定
            if (resizeScroll < 720f)
            {
                 resizeScroll = 720f ; 
            }
			mTreeContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, resizeScroll);

			// Both containers are emptied so a repeated ViewUpdate does not stack copies of icons
			// and lines.
			mIconTransform.DestroyChildren();
			mLineTransform.DestroyChildren();

			foreach(int id in alreadyIdList){
				Debug.Log ("alreadyIdList:" + id);
			}
			/// 最初に表示する値
			var maxIdx = Singleton<MasterData>.instance.treeData.Max(elem => elem.pos_y);
			// Each node yields one icon and zero, one or two lines; all of them are named with
			// td.order.
			foreach (TreeData td in Singleton<MasterData>.instance.treeData)
			{

				// Icon at x = 100 + pos_x * 150 and y = 150 * center - 150 * pos_y, so higher
				// pos_y values sit lower on screen.
				GameObject obj = Utility.Instantiate(
                    mIcon, 
                    new Vector3(MAP_BASE_X + td.pos_x * MAP_BASE_WIDTH, MAP_BASE_HEIGHT * centerPosition - td.pos_y * MAP_BASE_HEIGHT, 0), 
                    Vector3.zero, 
                    Vector3.one,
                    mIconTransform, 
                    true,
                    td.order.ToString()
                );



				// 現在の実力から初期位置を設定
				if (firstPosition == td.order && isFirst)
				{
                    // 初めは1回
                    isFirst = false;

					/// ターゲットがTop部分で画面サイズ以下の場合は画面サイズ分を表示する
					float width =  -150 * (td.pos_x -1);
					// Horizontal offset -150 * (pos_x - 1) scrolls the target column into view; it
					// is capped at 0 so nodes in columns 0 and 1 leave the content unshifted.
					// Example: pos_x 4 gives -450.
					if(width > 0)
					{
						width = 0f;
					}
					/// 表示位置に移動
					/// td.pos_y*150 ・・　初期に表示する位置
					float height = 150 *td.pos_y;
					// Vertical offset is 150 * pos_y, at least 360: pos_y 1 gives 360, pos_y 6
					// gives 900.
					if( height < 360f)
					{
						height = 360f;
					}
					// On the topmost row the offset drops to 360 + (pos_y - 3) * 150; for pos_y 10
					// that is 1410 instead of 1500.
					if (maxIdx == td.pos_y)
					{
						height = 360f + ((td.pos_y - 3) * 150f );
					}

					// isFirst is cleared above, so only the first build moves the content and
					// later refreshes keep the player's scroll position.
					mTreeContent.anchoredPosition = new Vector2(
						width,
						/// Heightのサイズが最小値だった時には位置を動かさない。
                        resizeScroll != 720f ? height : 360f
					);
				}
				
				#region アイコンのステータスを見て、左右に移動可能かを調べる

				// Every branch below overwrites this starting value.
				TreeMapIcon.IconState iconState = TreeMapIcon.IconState.IMPOSSIBLE;

				// START nodes keep their state no matter what has been released.
				if(td.type == TreeMapIcon.IconType.START)
				{
					iconState = TreeMapIcon.IconState.START;
				} else if(alreadyIdList.Contains(td.order)){
					iconState = TreeMapIcon.IconState.END;
				} else if(alreadyIdList.Contains(td.parent_id) || alreadyIdList.Contains(td.parent_id2))
				{
					// Checks run in a fixed order and the first failure wins: a card at level 20
					// facing a node with lv 30 and rebith 1 gets NO_LV even with 0 rebirths.
					if(td.lv > 0 && uc.GetLevel() < td.lv)
					{
						iconState = TreeMapIcon.IconState.NO_LV;
					}
					else if(td.rebith > 0 && uc.rebirthCount < td.rebith)
					{
						iconState = TreeMapIcon.IconState.NO_REBITH;
					}
					else if(td.type == TreeMapIcon.IconType.UKE && uc.evolution == EVOLUTION.SEME || td.type == TreeMapIcon.IconType.UKE && uc.evolution == EVOLUTION.SEME_BEFORE)
					{
						iconState = TreeMapIcon.IconState.NO_UKE;
					}
					else if(td.type == TreeMapIcon.IconType.SEME && uc.evolution == EVOLUTION.UKE || td.type == TreeMapIcon.IconType.SEME && uc.evolution == EVOLUTION.UKE_BEFORE)
					{
						iconState = TreeMapIcon.IconState.NO_SEME;
					}
					else if(td.type == TreeMapIcon.IconType.UKE_ADVENTURE && uc.evolution == EVOLUTION.SEME || td.type == TreeMapIcon.IconType.UKE_ADVENTURE && uc.evolution == EVOLUTION.SEME_BEFORE)
					{
						iconState = TreeMapIcon.IconState.NO_UKE;
					}
					else if(td.type == TreeMapIcon.IconType.SEME_ADVENTURE && uc.evolution == EVOLUTION.UKE || td.type == TreeMapIcon.IconType.SEME_ADVENTURE && uc.evolution == EVOLUTION.UKE_BEFORE)
					{
						iconState = TreeMapIcon.IconState.NO_SEME;
					}
					else if(td.type == TreeMapIcon.IconType.ADVENTURE)
					{
						// ADVENTURE nodes and all other passing types both end as POSSIBLE.
						iconState = TreeMapIcon.IconState.POSSIBLE;
                    }
					else
					{
						iconState = TreeMapIcon.IconState.POSSIBLE;
					}
				} else{
					// Neither parent_id nor parent_id2 is released.
					iconState = TreeMapIcon.IconState.NO_PARENT;
				}

				/// TreeMaterial 消費アイテムクラス
				List<TreeMaterial> listTreeMaterial = new List<TreeMaterial>();
				/// 現在所持しているアイテムをチェックする。
				foreach(TreeItem info in td.item)
				{
					// Materials are built for every node and captured by its tap callback, so the
					// dialog sees held counts from the last ViewUpdate.
					listTreeMaterial.Add(
						new TreeMaterial(
							Singleton<MasterData>.instance.GetItemById(info.item_id).name, 
							info.count, 
							Singleton<UserData>.instance.GetCountByItemId(info.item_id), 
							info.item_id
						)
					);
				}
							
				// Only nodes that passed the tree checks are tested against items and gold.
				if (iconState == TreeMapIcon.IconState.POSSIBLE)
				{
					bool isItemPossible = true;
					/// アイテム数のチェック
					foreach(TreeMaterial tm in listTreeMaterial)
					{
						if(tm.requireNum > tm.havingNum)
						{
							isItemPossible = false;
						}
					}
					/// コインの数のチェック
					if (Singleton<UserData>.instance.gold < td.coin)
					{
						iconState = TreeMapIcon.IconState.NO_MONEY;
					}
					/// アイテムのチェックがfalseであれば遷移
					if(!isItemPossible){
						// Items are checked after gold, so a node short of both ends as NO_ITEM.
						iconState = TreeMapIcon.IconState.NO_ITEM;
					}

				}
				

				#endregion

				TreeMapIcon treeMapIcon = obj.GetComponent<TreeMapIcon>();
				treeMapIcon.SetIcon(td, iconState);
				// The callback keeps uc, listTreeMaterial and iconState from this pass; the dialog
				// receives AfterOpenDialog and AfterOpenDialogUseTicket as confirm actions and
				// null in between.
				treeMapIcon.Setup((_treeData) => {

					GameObject treeOpenDialog = Utility.Instantiate(mTreeOpenDialog, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);
					TreeOpenDialog dialog = treeOpenDialog.GetComponent<TreeOpenDialog>();
					dialog.SetOpenDialog(_treeData, listTreeMaterial, uc, iconState, AfterOpenDialog, null, AfterOpenDialogUseTicket);

					dialog.SetSelectPanel(treeMapIcon.gameObject);

					// スロットまで解放したら、メニューの扉
					bool istuto = SingletonMonoBehaviour<TutorialManager>.instance.Tree1(3);
					if (!istuto)
					{
						SingletonMonoBehaviour<TutorialManager>.instance.Tree2(1);
					}
				});

				#region ラインの表示
				
				// Reset per node; the switches fill them for the chosen direction.
				Vector3 rotation = Vector3.zero;
				Vector3 position = Vector3.zero;

				// The first connector belongs to parent_id, so its state comes from GetLineStatus.
				if(td.cursor != TreeData.LineType.NONE)
				{
					
					LineStatus lineStatus = GetLineStatus(uc, alreadyIdList, td);

					// A LineType not listed below falls to default and keeps this straight "On"
					// prefab with zero offset and rotation.
					GameObject lineObj = mLineStraightOn;
					switch(td.cursor)
					{
						// Vertical straight pieces are the horizontal prefab rotated 90 degrees
						// about z; each offset is ±75, half a cell.
						case TreeData.LineType.UP:
							rotation = new Vector3(0, 0, 90);
							position = new Vector3(0, 75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.DOWN:
							rotation = new Vector3(0, 0, 90);
							position = new Vector3(0, -75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.RIGHT:
							rotation = new Vector3(0, 0, 0);
							position = new Vector3(75, 0, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.LEFT:
							rotation = new Vector3(0, 0, 0);
							position = new Vector3(-75, 0, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.UP_RIGHT:
							rotation = new Vector3(180, 180, 0);
							position = new Vector3(75, 75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						case TreeData.LineType.DOWN_RIGHT:
							rotation = new Vector3(0, 180, 0);
							position = new Vector3(75, -75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						case TreeData.LineType.DOWN_LEFT:
							rotation = new Vector3(0, 0, 0);
							position = new Vector3(-75, -75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						case TreeData.LineType.UP_LEFT:
							rotation = new Vector3(180, 0, 0);
							position = new Vector3(-75, 75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						default:
							break;
					}

					// Line position is the icon's grid position plus the half-cell offset chosen
					// above.
					Utility.Instantiate(lineObj,
						new Vector3( 
							MAP_BASE_X + td.pos_x * MAP_BASE_WIDTH + position.x, 
							MAP_BASE_HEIGHT * centerPosition - td.pos_y * MAP_BASE_HEIGHT + position.y,
							0
						),
						rotation,
						Vector3.one,
						mLineTransform,
						true,
						td.order.ToString()
					);
				}







				// The second connector belongs to parent_id2, so it uses GetLineStatus2 with the
				// same direction table.
				if(td.cursor2 != TreeData.LineType.NONE)
				{
					
					LineStatus lineStatus = GetLineStatus2(uc, alreadyIdList, td);

					GameObject lineObj = mLineStraightOn;
					switch(td.cursor2)
					{
						case TreeData.LineType.UP:
							rotation = new Vector3(0, 0, 90);
							position = new Vector3(0, 75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.DOWN:
							rotation = new Vector3(0, 0, 90);
							position = new Vector3(0, -75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.RIGHT:
							rotation = new Vector3(0, 0, 0);
							position = new Vector3(75, 0, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.LEFT:
							rotation = new Vector3(0, 0, 0);
							position = new Vector3(-75, 0, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineStraightOn : mLineStraightOff;
							break;
						case TreeData.LineType.UP_RIGHT:
							rotation = new Vector3(180, 180, 0);
							position = new Vector3(75, 75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						case TreeData.LineType.DOWN_RIGHT:
							rotation = new Vector3(0, 180, 0);
							position = new Vector3(75, -75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						case TreeData.LineType.DOWN_LEFT:
							rotation = new Vector3(0, 0, 0);
							position = new Vector3(-75, -75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						case TreeData.LineType.UP_LEFT:
							rotation = new Vector3(180, 0, 0);
							position = new Vector3(-75, 75, 0);
							lineObj = (lineStatus == LineStatus.ON) ? mLineCurveOn : mLineCurveOff;
							break;
						default:
							break;
					}

					Utility.Instantiate(lineObj,
						new Vector3( 
							MAP_BASE_X + td.pos_x * MAP_BASE_WIDTH + position.x, 
							MAP_BASE_HEIGHT * centerPosition - td.pos_y * MAP_BASE_HEIGHT + position.y,
							0
						),
						rotation,
						Vector3.one,
						mLineTransform,
						true,
						td.order.ToString()
					);
				}


				#endregion
			}

		}



		/// <summary>
		/// Lineの状態を判別する
		/// </summary>
		/// <param name="uc"></param>
		/// <param name="alreadyIdList"></param>
		/// <param name="treeData"></param>
		/// <returns></returns>
		LineStatus GetLineStatus(UserCard uc, List<int> alreadyIdList, TreeData treeData)
		{
			/// 終了地点
			/// すでに解放されている項目
			if (alreadyIdList.Contains(treeData.order) && alreadyIdList.Contains(treeData.parent_id))
			{
				// ON needs both this node and its parent_id released, whatever the requirements
				// say.
				return LineStatus.ON;
			}
			/// 途中の地点
			/// 進行できる
			if (alreadyIdList.Contains(treeData.parent_id))
			{
				/// レベル判定
				if(treeData.lv > 0 && uc.GetLevel() < treeData.lv)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// 転生回数判定
				if(treeData.rebith > 0 && uc.rebirthCount < treeData.rebith)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// 受けでなければ受けだけのツリーには進めない
				if(treeData.type == TreeMapIcon.IconType.UKE && uc.evolution == EVOLUTION.SEME)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// 攻めでなければ攻めだけのツリーには進めない
				if(treeData.type == TreeMapIcon.IconType.SEME && uc.evolution  == EVOLUTION.UKE)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// フレンド進化済みならフレンドのツリーには進めない
				if(treeData.type == TreeMapIcon.IconType.FRIEND && uc.evolution  == EVOLUTION.FRIEND)
				{
					// FRIEND nodes are blocked once the card already has FRIEND evolution.
					return LineStatus.IMPOSSIBLE;
				}
				if(treeData.type == TreeMapIcon.IconType.ADVENTURE)
				{
					return LineStatus.IMPOSSIBLE;
				}


				// These checks differ from the icon-state checks in ViewUpdate (only exact SEME or
				// UKE block, and ADVENTURE is never POSSIBLE), but since only ON changes the drawn
				// prefab, lines look the same either way.
				return LineStatus.POSSIBLE;
			}

			// The parent is not released, so the connector is off.
			return LineStatus.IMPOSSIBLE;
		}

		/// <summary>
		/// Same rules as GetLineStatus, tested against parent_id2 for the second connector.
		/// </summary>
		LineStatus GetLineStatus2(UserCard uc, List<int> alreadyIdList, TreeData treeData)
		{
			/// 終了地点
			/// すでに解放されている項目
			if (alreadyIdList.Contains(treeData.order) && alreadyIdList.Contains(treeData.parent_id2))
			{
				return LineStatus.ON;
			}
			/// 途中の地点
			/// 進行できる
			if (alreadyIdList.Contains(treeData.parent_id2))
			{
				/// レベル判定
				if(treeData.lv > 0 && uc.GetLevel() < treeData.lv)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// 転生回数判定
				if(treeData.rebith > 0 && uc.rebirthCount < treeData.rebith)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// 受けでなければ受けだけのツリーには進めない
				if(treeData.type == TreeMapIcon.IconType.UKE && uc.evolution == EVOLUTION.SEME)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// 攻めでなければ攻めだけのツリーには進めない
				if(treeData.type == TreeMapIcon.IconType.SEME && uc.evolution  == EVOLUTION.UKE)
				{
					return LineStatus.IMPOSSIBLE;
				}
				/// フレンド進化済みならフレンドのツリーには進めない
				if(treeData.type == TreeMapIcon.IconType.FRIEND && uc.evolution  == EVOLUTION.FRIEND)
				{
					return LineStatus.IMPOSSIBLE;
				}
				if(treeData.type == TreeMapIcon.IconType.ADVENTURE)
				{
					return LineStatus.IMPOSSIBLE;
				}


				return LineStatus.POSSIBLE;
			}

			return LineStatus.IMPOSSIBLE;
		}

		/// <summary>
		/// カードステータスセット
		/// </summary>
		void SetCardStatus(UserCard uc, Card cd)
		{
			//星
			for (int i = 0; i < mStars.Length; i++)
			{
				// Star i is lit when rarity >= i, so rarity 2 lights indices 0, 1 and 2.
				mStars[i].SetActive(cd.rarity >= i);
			}

			// Current level in a size-27 rich-text tag, followed by the maximum level.
			mStatusLevel.text = string.Format("<size=27>{0}</size>/ {1}", uc.GetLevel(), uc.GetMaxLevel());
			mStatusHp.text = uc.GetHp().ToString();
			mStatusAtk.text = uc.GetAtk().ToString();
			mStatusDef.text = uc.GetDef().ToString();
			mStatusSkillLv.text = uc.skillLevel.ToString();
			// One marker per rebirth: rebirthCount 2 shows markers 0 and 1, and 4 or more shows
			// all four.
			for(int i = 0; i < 4 ; i ++)
			{
				mListLimitBreak[i].SetActive(i < uc.rebirthCount );
			}

			mImageCharacterIcon.sprite = Utility.AssetBundle.GetSprite(uc.cardId, Utility.ItemType.CARD, Utility.CardType.SMALL, uc.evolution);

		}

		/// <summary>
		/// ダイアログを開く
		/// 消費アイテム用
		/// </summary>		
		public void AfterOpenDialog(TreeData _treeData)
		{
			// 0 is passed to APIOpenTree as the item type; the ticket path passes 1.
			StartCoroutine(OpenTree(_treeData, 0));
		}	

		/// <summary>
		/// ダイアログを開く
		/// チケット消費用
		/// </summary>		
		public void AfterOpenDialogUseTicket(TreeData _treeData)
		{
			StartCoroutine(OpenTree(_treeData, 1));
		}


		/// <summary>
		/// The order matters: the API call, then coViewUpdate(false) so the card and tree reflect
		/// the release, then a branch on node type.
		/// </summary>
		IEnumerator OpenTree(TreeData _treeData, int _item_type)
		{
			yield return SingletonMonoBehaviour<APIManager>.instance.APIOpenTree(Singleton<UserData>.instance.selectTrainingCardId, _treeData.order, _item_type);
			yield return coViewUpdate();
			/// ダイアログを非表示にしてBuild
			mTreeOpenDialog.SetActive(false);

			// Any of the four scenario types ends in the read-now or read-later prompt.
			if (_treeData.type == TreeMapIcon.IconType.ADVENTURE || _treeData.type == TreeMapIcon.IconType.SEME_ADVENTURE || _treeData.type == TreeMapIcon.IconType.UKE_ADVENTURE || _treeData.type == TreeMapIcon.IconType.FRIEND_ADVENTURE)
			{
				SingletonMonoBehaviour<TutorialManager>.instance.Tree2(3);
				Singleton<UserData>.instance.IsDialog = false;
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("能力解放",
				string.Format("シナリオが解放されました。", Define.USE_TREE_STONE_NUM),
				"今すぐ読む",
				() =>
				{
					// Read now stores the card's character type id and unique id for the story
					// select screen, then moves there.
					UserCard cd = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
					var ccd = cd.GetCharaTypeId();
					Singleton<UserData>.instance.scenarioCharacterId = ccd;
					Singleton<UserData>.instance.scenarioCardUniqueId = cd.uniqueId;
					SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomeScenarioCharacterStorySelect);
				},
				"後で読む",
				() =>
				{
					// Read later only refreshes the user's scenario data and advances the
					// tutorial.
					StartCoroutine(UserScenarioUpdata());
					SingletonMonoBehaviour<TutorialManager>.instance.Tree2(4);
				}
				, IXVEBEXManager.ModalDialogType.BROWSER);
			}
			else if (_treeData.type == TreeMapIcon.IconType.UKE || _treeData.type == TreeMapIcon.IconType.SEME || _treeData.type == TreeMapIcon.IconType.FRIEND)
			{


				// 使用アセットバンドルを記録
				UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
				// Evolution assets are listed and downloaded before the animation is built.
				yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.EvolutionResourceList(uc.partnerId));
				yield return  StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());


				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_LEVELUP);
				GameObject go = Utility.Instantiate(mAnimationEvolution, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);

				Animator animator = go.GetComponent<Animator>();
				// The animator is frozen (speed 0, then disabled) while card images load, so the
				// animation does not play over empty slots.
				animator.speed = 0f;


				// UKE maps to UKE, SEME to SEME, and FRIEND (the only other type on this branch)
				// to FRIEND.
				EVOLUTION evo =  _treeData.type == TreeMapIcon.IconType.UKE ?  EVOLUTION.UKE :  _treeData.type == TreeMapIcon.IconType.SEME ?  EVOLUTION.SEME : EVOLUTION.FRIEND;


				go.GetComponent<Animator>().enabled = false; 	
				// baseUserCard is not re-cloned on this branch, so the "before" slot shows the
				// card as it was before the release.
				var Cbc = go.transform.Find("CardBefore/Card_01").gameObject;	
				GameObject cb = Utility.Instantiate(imageBase, Cbc.gameObject.transform);
				cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(baseUserCard,Cbc);
				cb.GetComponent<ImageBaseCard>().SetImageBaseScale(Cbc.gameObject);
				// The light overlay always uses the NORMAL evolution sprite.
				StartCoroutine(Utility.AssetBundle.coSetSprite(go.transform.Find("CardBefore/Card_01_Light").GetComponent<UnityEngine.UI.Image>(), baseUserCard.cardId, Utility.CardType.LARGE, EVOLUTION.NORMAL));

				go.transform.Find("CardAfter").gameObject.SetActive(true);	
				// Awaited so the "after" sprite is set before the animator is re-enabled at normal
				// speed.
				yield return StartCoroutine(Utility.AssetBundle.coSetSprite(go.transform.Find("CardAfter/Card_02").GetComponent<UnityEngine.UI.Image>(), baseUserCard.cardId, Utility.CardType.LARGE, evo));

				go.GetComponent<Animator>().enabled = true; 	
				animator.speed = 1f;

				var Cac  = go.transform.Find("CardAfter/Card_02").gameObject;
				GameObject cb3 = Utility.Instantiate(imageBase, Cac.gameObject.transform);
				EVOLUTION ev =  _treeData.type == TreeMapIcon.IconType.UKE ?  EVOLUTION.UKE :  _treeData.type == TreeMapIcon.IconType.SEME ?  EVOLUTION.SEME : EVOLUTION.FRIEND;
				// The snapshot's evolution is switched so the "after" ImageBaseCard renders the
				// new form.
				baseUserCard.evolution = ev;
				cb3.GetComponent<ImageBaseCard>().SetCardGraphic_User(baseUserCard,Cac);
				cb3.GetComponent<ImageBaseCard>().SetImageBaseScale(Cac.gameObject);
				// ボイス再生
				bool isVoice = false;
				// Waits one frame at a time until layer 0 reaches normalizedTime 1, playing the
				// voice once when the Text image's alpha first reaches 0.25.
				while (true)
				{
					AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
					var mColor = go.transform.Find("Text").GetComponent<UnityEngine.UI.Image>().color;
					if (0.25f <= mColor.a && !isVoice)
					{
						// 音声再生
						isVoice = true;
						SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.EVOLUTION, uc.partnerId, 0);
					}	
					if (animInfo.normalizedTime < 1)
					{
						yield return null;
						continue;
					}
					break;
				}
			



				Singleton<UserData>.instance.IsDialog = false;
				// The animation object is destroyed once playback finishes.
				Destroy(go);
			}
			else{
				// Any other node type shows the status-up panel.
				SingletonMonoBehaviour<TutorialManager>.instance.Tree1(4);
				mStatusUpAnimation.SetActive(true);

				mTreeMapIcon.SetIcon(_treeData,  TreeMapIcon.IconState.START, TextUpStatus);

				// Must run before baseUserCard is re-cloned below, since it compares the old
				// snapshot with the refreshed card.
				SetResultStatus();
				// The new snapshot becomes the "before" side for the next release.
				baseUserCard = (UserCard)Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId).Clone();
				TextCardName.text = baseUserCard.GetName();

				// A new ImageBaseCard copy is added under CharImage on every release.
				var gameobje =mStatusUpAnimation.transform.Find("CharImage").gameObject;
				GameObject cb = Utility.Instantiate(imageBase, gameobje.transform);
				
				cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(baseUserCard,gameobje);
				cb.GetComponent<ImageBaseCard>().SetImageBaseScale(gameobje.gameObject);


				Singleton<UserData>.instance.IsDialog = false;
			}
		}


		/// <summary>
		/// ダイアログを開く
		/// 宝石用
		/// </summary>		
		public void AfterOpenDialogStone(TreeData _treeData)
		{
			// Asks for confirmation; yes lowers the local stone count by USE_TREE_STONE_NUM and
			// redraws with ViewUpdate directly, without the API call and reload used by OpenTree.
			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("能力解放",
				string.Format("ルビーを{0}個消費して能力解放しますか？", Define.USE_TREE_STONE_NUM),
				"はい",
				() => {
					Singleton<UserData>.instance.stone -= Define.USE_TREE_STONE_NUM;

					/// ダイアログを非表示にしてBuild
					mTreeOpenDialog.SetActive(false);
					ViewUpdate();

					// シナリオの時は処理分ける
					if (_treeData.type == TreeMapIcon.IconType.ADVENTURE || _treeData.type == TreeMapIcon.IconType.SEME_ADVENTURE || _treeData.type == TreeMapIcon.IconType.UKE_ADVENTURE || _treeData.type == TreeMapIcon.IconType.FRIEND_ADVENTURE)
					{
						// Unlike OpenTree, read now here sets only scenarioCharacterId.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("能力解放",
						string.Format("シナリオが解放されました。", Define.USE_TREE_STONE_NUM),
						"今すぐ読む",
						() =>
						{
							UserCard cd = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
							var ccd = cd.GetCharaTypeId(); 
							 Singleton<UserData>.instance.scenarioCharacterId = ccd;
								SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomeScenarioCharacterStorySelect);
						},
						"後で読む",
						() =>
						{
						}
						, IXVEBEXManager.ModalDialogType.BROWSER);
					}
					else if (_treeData.type == TreeMapIcon.IconType.UKE || _treeData.type == TreeMapIcon.IconType.SEME || _treeData.type == TreeMapIcon.IconType.FRIEND)
					{
						// Evolution on this path is only an OK dialog plus the evolution voice
						// keyed by the card's character type id, with no animation.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("能力解放",
						string.Format("進化しました。", Define.USE_TREE_STONE_NUM),
						"OK",
						null
						, IXVEBEXManager.ModalDialogType.BROWSER);
						var myCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
						var UsercharaID = myCard.GetCharaTypeId();
						SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.EVOLUTION, UsercharaID, 0);
					}
					else{
						mStatusUpAnimation.SetActive(true);
							
						mTreeMapIcon.SetIcon(_treeData,  TreeMapIcon.IconState.START, TextUpStatus);

						// Same ordering as in OpenTree: compare first, then re-clone.
						SetResultStatus();
						baseUserCard = (UserCard)Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId).Clone();
						TextCardName.text = baseUserCard.GetName();

						var gameobje =mStatusUpAnimation.transform.Find("CharImage").gameObject;
						GameObject cb = Utility.Instantiate(imageBase, gameobje.transform);
						
						cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(baseUserCard,gameobje);
						cb.GetComponent<ImageBaseCard>().SetImageBaseScale(gameobje.gameObject);
					}

		 		},
		 		"いいえ", () => { }, IXVEBEXManager.ModalDialogType.BROWSER);
		}


		/// <summary>
		/// Reloads the user's scenario data; started when the player chooses read later.
		/// </summary>
		IEnumerator UserScenarioUpdata()
		{
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();
		}

		/// <summary>
		/// ダイアログを開く
		/// アイテム用
		/// </summary>		
		public void AfterOpenDialogItem(TreeData _treeData)
		{
			int itemId;

			bool isEvolution = false;
			// Evolution node types need an evolution item; everything else uses a TREE item.
			if(_treeData.type == TreeMapIcon.IconType.UKE || _treeData.type == TreeMapIcon.IconType.SEME || _treeData.type == TreeMapIcon.IconType.FRIEND)
			{
				isEvolution = true;
			}

			if(isEvolution){
				// UKE asks for TREE_EVO_UKE; SEME and FRIEND both ask for TREE_EVO_SEME.
				itemId = Singleton<UserData>.instance.checkHaveItem(_treeData.type == TreeMapIcon.IconType.UKE ? BL.MD.Item.Type.TREE_EVO_UKE : BL.MD.Item.Type.TREE_EVO_SEME);
			}else{
				itemId = Singleton<UserData>.instance.checkHaveItem(BL.MD.Item.Type.TREE);
			}


			// The prompt shows the name of the item id returned by checkHaveItem.
			string require_contents = "【"+ Singleton<MasterData>.instance.GetItemById(itemId).name +"】を使用して\n能力解放しますか？";

			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("能力解放",
				string.Format( require_contents, Define.USE_TREE_STONE_NUM),
				"はい",
				() => {
						/// アイテム消費
						List<UserItem> userItem = Singleton<UserData>.instance.userItems;
						// Only the first UserItem with a matching id loses one unit, and only in
						// local data.
						foreach (UserItem userItems in userItem) {
							if (userItems.itemId == itemId) {
								userItems.num -=1;
								break;
							}
						}
					/// ダイアログを非表示にしてBuild
					mTreeOpenDialog.SetActive(false);
					mStatusUpAnimation.SetActive(true);
							
					mTreeMapIcon.SetIcon(_treeData,  TreeMapIcon.IconState.START, TextUpStatus);

					SetResultStatus();
					baseUserCard = (UserCard)Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId).Clone();
					TextCardName.text = baseUserCard.GetName();
						

					var gameobje =mStatusUpAnimation.transform.Find("CharImage").gameObject;
					// The CharImage sprite is set to the large card art, and an ImageBaseCard copy
					// is added on top.
					StartCoroutine(Utility.AssetBundle.coSetSprite(mStatusUpAnimation.transform.Find("CharImage").GetComponent<UnityEngine.UI.Image>(), baseUserCard.cardId, Utility.CardType.LARGE, baseUserCard.evolution));
					GameObject cb = Utility.Instantiate(imageBase, gameobje.transform);
						
					cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(baseUserCard,gameobje);
					cb.GetComponent<ImageBaseCard>().SetImageBaseScale(gameobje.gameObject);
		 		},
		 		"いいえ", () => { }, IXVEBEXManager.ModalDialogType.BROWSER);
		}


		/// <summary>
		/// 成功時のカードステータスセット
		/// </summary>
		void SetCardStatus(TreeTypeTable _treeTypeTable)
		{
			// Applies a node's effect to the live card locally: stat types add point, SKILL adds
			// to skill level, LEADERSKILL changes nothing, evolution types set evolution.
			UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
			var cardC = Singleton<UserData>.instance.GetUserCardCollectionsByCardId(uc.cardId);

			switch (_treeTypeTable.iconType)
			{
				case TreeMapIcon.IconType.HP:
					uc.addTreeHp += _treeTypeTable.point;
					break;
				case TreeMapIcon.IconType.ATK:
					uc.addTreeAtk += _treeTypeTable.point;
					break;
				case TreeMapIcon.IconType.DEF:
					uc.addTreeDef += _treeTypeTable.point;
					break;
				case TreeMapIcon.IconType.LEADERSKILL:
					break;
				case TreeMapIcon.IconType.SKILL:
					uc.skillLevel += _treeTypeTable.point;
					break;
				/// シナリオ
				case TreeMapIcon.IconType.ADVENTURE:
					// Scenario count only rises: with 3 already released, a point of 2 leaves it
					// at 3.
					if(cardC.releaceScenarioNum < _treeTypeTable.point)
					{
						cardC.releaceScenarioNum = _treeTypeTable.point;
					}
					break;
				case TreeMapIcon.IconType.UKE:
					uc.evolution = EVOLUTION.UKE;
					break;
				case TreeMapIcon.IconType.SEME:
					uc.evolution = EVOLUTION.SEME;
					break;
				case TreeMapIcon.IconType.FRIEND:
					uc.evolution = EVOLUTION.FRIEND;
					break;
				default:
					break;
			}

			/// 解放した行を追加
			List<int> tmpReleaceIndex = new List<int>(uc.releaseTreeIds);
			tmpReleaceIndex.Add(_treeTypeTable.id);
			uc.releaseTreeIds = tmpReleaceIndex.ToArray();
		}

		public void CloseOpenDialog()
		{
			mTreeOpenDialog.SetActive(false);
		}

		public void OpenItemDialog()
		{
			// The item dialog is placed under DialogBase rather than the front object.
			GameObject go = Utility.Instantiate(mItemDialog, SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);

			// Only the three tree item types and SCENARIO are listed.
			List<Item.Type> tmpList = new List<Item.Type>
			{
				Item.Type.TREE,
				Item.Type.TREE_EVO_SEME,
				Item.Type.TREE_EVO_UKE,
				Item.Type.SCENARIO
			};

			go.GetComponent<ItemDialog>().SetUp(tmpList, null);
		}

		/// <summary>
		/// Plays the enter sound, hides the status-up panel and advances tree tutorial step 5.
		/// </summary>
		public void CloseStatusUpAnimation()
		{
			SoundManager.instance.playSe(SE.ENTER);
			mStatusUpAnimation.SetActive(false);
			SingletonMonoBehaviour<TutorialManager>.instance.Tree1(5);
		}


		public void OnBuyStone()
		{
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone);
		}

		private void Localize()
		{
			Utility.setText (matetialchack, TEXT.GROW_MATERIAL_CHECK);
		}


		/// <summary>
		/// Left column comes from the snapshot, right column from the refreshed card; the new level
		/// shows the max level for the current rebirth count.
		/// </summary>
		void SetResultStatus()
		{
			TextLv.text =		string.Format("{0}",baseUserCard.GetLevel());
			TextHp.text =		string.Format("{0}",baseUserCard.GetHp());
			TextAtk.text =		string.Format("{0}",baseUserCard.GetAtk());
			TextDef.text =		string.Format("{0}",baseUserCard.GetDef());
			TextSkillLevel.text =		string.Format("{0}",baseUserCard.skillLevel);

			
			UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
			TextNewLv.text =	string.Format("{0}",uc.GetMaxLevelByRebirthCount(uc.rebirthCount));

			// An "after" stat is written and colored #F80784 only when it rose; an equal or lower
			// value leaves the text hidden.
			if (baseUserCard.GetHp() < uc.GetHp())
            {
				TextNewHp.text =	string.Format("{0}",uc.GetHp());
				TextNewHp.color = Utility.GetRgbColor("#F80784");
            }
			TextNewHp.gameObject.SetActive(baseUserCard.GetHp() < uc.GetHp());

			if (baseUserCard.GetAtk() < uc.GetAtk())
			{
				TextNewAtk.text =	string.Format("{0}",uc.GetAtk());
			    TextNewAtk.color = Utility.GetRgbColor("#F80784");
			}
			TextNewAtk.gameObject.SetActive(baseUserCard.GetAtk() < uc.GetAtk());


			if (baseUserCard.GetDef() < uc.GetDef())
            {
				TextNewDef.text =	string.Format("{0}",uc.GetDef());
			    TextNewDef.color = Utility.GetRgbColor("#F80784");
            }
			TextNewDef.gameObject.SetActive(baseUserCard.GetDef() < uc.GetDef());

			if (baseUserCard.skillLevel < uc.skillLevel)
            {
				TextNewSkillLevel.text =	string.Format("{0}",uc.skillLevel);
			    TextNewSkillLevel.color = Utility.GetRgbColor("#F80784");
            }
			TextNewSkillLevel.gameObject.SetActive(baseUserCard.skillLevel < uc.skillLevel);

		}

		/// <summary>
		/// ツリー拡大縮小ボタンを非表示にする
		/// </summary>
		public void PlatformJudg(){
			// Hides the zoom buttons; the log line is the only other effect.
			scalings.SetActive (false);
			Debug.Log("Google用処理を記述してください:");
		}

		/// <summary>
		/// 拡大ボタンを押した時の処理
		/// 
		/// </summary>
		public void OnExpansion()
		{
			// Uses the x scale as the uniform scale; 1.0 tweens to 1.2 over 0.2 seconds, and a
			// press at 1.2 or more only logs.
			float nowScale = TreeObject.transform.localScale.x;
			if (nowScale >= SCALE_MAX)
			{
				Debug.Log("これ以上拡大できません");
			}
			else
			{
				nowScale += MAP_SCALE_SIZE;

                // DOScale with one float sets all three axes, while the pinch keeps z at 1.
                TreeObject.transform.DOScale(
                    nowScale,
                    MAP_SCALE_SIZE
                );
			}
		}

		public void OnShinking()
		{
			// Mirrors OnExpansion: 1.0 tweens to 0.8 over 0.2 seconds, and a press at 0.5 or less
			// only logs.
			float nowScale = TreeObject.transform.localScale.x;
			if (nowScale <= SCALE_MIN)
			{
				Debug.Log("これ以上縮小できません");
			}
			else
			{
                nowScale -= MAP_SCALE_SIZE;

                TreeObject.transform.DOScale(
                    nowScale,
                    MAP_SCALE_SIZE
                );
			}
		}


		protected override void ScreenUpdate()
		{
			// Pinch zoom runs only outside the tutorial and with exactly two touches.
			if(!isTutorial && Input.touchCount == 2){
				//触った最初だけ距離を取る
                if(Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began)
				{
					// When either finger has just touched down, the current scale and finger
					// distance become the baseline.
					defScale = TreeObject.transform.localScale.x;

					//最初の2点の距離を取ります
					interval = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
				}
				//二本指のどっちかが動いたとき
				else if(Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
				{
					//指と指の現在の距離
					float len = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

					//最初の時より何倍になったか
					len = defScale * (len / interval);


					// Scale is baseline times distance ratio: baseline 1.0, start 200 px and now
					// 300 px gives 1.5, clamped to 1.2.
					if (len >= SCALE_MAX)
					{
						len = SCALE_MAX;
					}
					if (len <= SCALE_MIN)
					{
						len = SCALE_MIN;
					}

					// Sets the scale directly with no tween, so the tree follows the fingers frame
					// by frame.
					TreeObject.transform.localScale = new Vector3(len,len,1.0f);

				}
			}
		}
	}
}
