/*
 * Routes the game to the tutorial chapter that the player's saved progress points at.
 * StartTutorial reads the integer tutorialStep from the shared UserData singleton and casts it to
 * Type. For that chapter it resets ScreenManager to the screen the chapter needs, fills in any
 * selection ids that screen reads, and then either calls the matching chapter method at step 0 or
 * starts the tutorial battle coroutine. The chapter methods in the other parts of this partial
 * class move tutorialStep forward and save it, so the next call here resumes at the new chapter.
 * The serialized fields are the overlay layers, arrow and movie prefabs those chapters show.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using BL;

namespace BL
{
	/// <summary>
	/// チュートリアル管理クラス
	/// </summary>
	public partial class TutorialManager : SingletonMonoBehaviour<TutorialManager>
	{
		/// <summary>
		/// チュートリアルの種類のIDはDBに登録しているので注意
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// Values are compared as numbers against UserData.tutorialStep. A chapter counts as
			/// finished once the stored step is greater than its value, so the numbers must keep
			/// rising in play order. END at 99 is above every chapter, so it marks all of them
			/// finished.
			/// </summary>
			ADVENTURE1 = 0,
			BATTLE1 = 1,
			STORY1 = 2,
			BATTLE2 = 3,
			STORY2 = 4,
			HOME1 = 5,
			BATTLE3 = 6,
			BATTLE_RESULT = 7,
			SHOP_TOP = 8,
			GACHA = 9,
			HOME2 = 10,
			TRAINING_CHARA = 11,
			TREE1 = 12,
			TREE2 = 13,
			MEMBER_TOP = 14,
			DECK1 = 15,
			HOME4 = 16,
			STAGESELECT1 = 17,
			HOME5 = 18,
			END = 99,
		};

		/// <summary>
		/// Parent of every tutorial overlay; CloseAll deactivates each of its direct children
		/// before a chapter step shows its own layer.
		/// </summary>
		[SerializeField] Transform mTutorialCanvas;
		[SerializeField] Button mButtonSkip;
		/// <summary>
		/// Pointer placed by ArrowMove in local coordinates; battle steps then set its z to 1000
		/// after ArrowMove has set it to 0.
		/// </summary>
		[SerializeField] Transform mArrow;
		/// <summary>
		/// Instantiated under ScreenManager's DialogBase at Adventure1 step 1, after the prologue
		/// movie.
		/// </summary>
		[SerializeField] GameObject mMoviePlayer; // OPムービー
		/// <summary>
		/// Instantiated under DialogBase at Adventure1 step 0, the first thing a new player sees in
		/// the tutorial.
		/// </summary>
		[SerializeField] GameObject movieUrlDirect; // プロローグムービー
		[SerializeField] GameObject mTutorialCardSelect;
		/// <summary>
		/// Battle overlays are reparented here so they sit in the battle screen's hierarchy; the
		/// Transform.parent setter keeps their world position.
		/// </summary>
		[SerializeField] Transform mBattleTransform;

		// レイヤー
		[SerializeField] GameObject mLayerStory1;
		[SerializeField] GameObject mLayerBattle2_1;
		[SerializeField] GameObject mLayerBattle2_2;
		[SerializeField] GameObject mLayerStory2;
		[SerializeField] GameObject mLayerHome1;
		[SerializeField] GameObject mLayerBattle3_1;
		[SerializeField] GameObject mLayerBattle3_2;
		[SerializeField] GameObject mLayerStageSelect1_1;
		[SerializeField] GameObject mLayerStageSelect1_2;
		[SerializeField] GameObject mLayerStageSelect1_3;
		[SerializeField] GameObject mDeck1_1;
		[SerializeField] GameObject mDeck1_2;
		[SerializeField] GameObject mDeck1_3;
		[SerializeField] GameObject mDeck1_4;
		[SerializeField] GameObject mDeck1_5;
		[SerializeField] GameObject mLayerHome2;
		[SerializeField] GameObject mLayerHome3;
		[SerializeField] GameObject mLayerMix_1;
		[SerializeField] GameObject mLayerMix_2;
		[SerializeField] GameObject mLayerMix_3;
		[SerializeField] GameObject mLayerMix_4;
		[SerializeField] GameObject mLayerMix_5;
		[SerializeField] GameObject mLayerTree_1;
		[SerializeField] GameObject mLayerTree_2;
		[SerializeField] GameObject mLayerTree_3;
		[SerializeField] GameObject mLayerTree_4;
		[SerializeField] GameObject mLayerTree_5;
		[SerializeField] GameObject mLayerTree_6;
		[SerializeField] GameObject mLayerHome4;
		[SerializeField] GameObject mLayerDeck2_1;
		[SerializeField] GameObject mLayerDeck2_2;
		[SerializeField] GameObject mLayerDeck2_3;
		[SerializeField] GameObject mLayerDeck2_4;
		[SerializeField] GameObject mShopTop_1;
		[SerializeField] GameObject mTrainingChara_1;
		[SerializeField] GameObject mTrainingChara_2;
		[SerializeField] GameObject mTrainingChara_3;
		[SerializeField] GameObject mTrainingChara_4;
		[SerializeField] GameObject mTrainingChara_5;
		[SerializeField] GameObject mLayerMemberTop1;
		[SerializeField] GameObject mLayerBattle4_1;
		[SerializeField] GameObject mLayerBattle4_2;

		/// <summary>
		/// True while certain battle, result and home scenario steps run; set and cleared only in
		/// the state methods and read through IsPlaying.
		/// </summary>
		bool isPlaying;
		/// <summary>
		/// 再生中かどうかを見る
		/// </summary>
		public bool IsPlaying { get { return isPlaying; } }
		public bool IsSkip { get { return isSkip; } set { isSkip = value; } }
		/// <summary>
		/// When true, every chapter method returns false right after CloseAll, so no overlay or
		/// scenario starts.
		/// </summary>
		bool isSkip;

		/// <summary>
		/// デッキを2つ目を作成する
		/// </summary>
		bool isDeck2Start;
		public bool IsDeck2Start
		{
			get
			{
				return isDeck2Start;
			}

		}

		Tween arrowTween;

		/// <summary>
		/// 現在進行中のチュートリアルを開始する
		/// </summary>
		/// <returns>チュートリアルを開始した場合はtrue</returns>
		public bool StartTutorial()
		{
			Debug.Log("TutorialStep:" + (Type)Singleton<UserData>.instance.tutorialStep);

			// A stored value with no case here, END included, falls to default and returns false,
			// telling the caller that no tutorial started.
			switch ((Type)Singleton<UserData>.instance.tutorialStep)
			{
				case Type.ADVENTURE1:
					Adventure1(0);
					return true;
				case Type.BATTLE1:
					// Battle chapters start the download-then-battle coroutine instead of a
					// chapter method; the empty lambda behaves the same as passing no callback.
					StartCoroutine(coTutorialBattle(() =>
					{
					}));
					return true;
				case Type.STORY1:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.HomeScenarioMainChapterSelect);
					Story1(0);
					return true;
				case Type.BATTLE2:
					StartCoroutine(coTutorialBattle(() =>
					{
					}));
					return true;
				case Type.STORY2:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.HomeScenarioMainChapterSelect);
					Story2(0);
					return true;
				// HOME1, HOME2, MEMBER_TOP, HOME4 and HOME5 only reset to Home here and call no
				// chapter method.
				case Type.HOME1:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					return true;
				case Type.BATTLE3:
					StartCoroutine(coTutorialBattle(() =>
					{
					}));
					return true;
				// BATTLE_RESULT resumes at ShopTop(0) rather than BattleResult; with a stored step
				// of 7, TutorialClear(SHOP_TOP) is 7 > 8, which is false, so the shop chapter
				// runs.
				case Type.BATTLE_RESULT:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					ShopTop(0);
					return true;
				case Type.SHOP_TOP:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					ShopTop(0);
					return true;
				case Type.GACHA:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Gacha);
					Gacha(0);
					return true;
				case Type.HOME2:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					return true;
				case Type.TRAINING_CHARA:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowCharaSelect);
					TrainingChara(0);
					return true;
				case Type.TREE1:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowChara);
					// Selects the partner of the last card in userCards; LINQ Last throws on an
					// empty sequence, so at least one card must exist by this chapter.
					Singleton<UserData>.instance.selectpartnerId = Singleton<UserData>.instance.userCards.Last().partnerId;
					Tree1(0);
					return true;
				case Type.TREE2:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowTree);
					Singleton<UserData>.instance.selectpartnerId = Singleton<UserData>.instance.userCards.Last().partnerId;
					// TREE2 also stores that same card's uniqueId as selectTrainingCardId
					// alongside the partner id.
					Singleton<UserData>.instance.selectTrainingCardId = Singleton<UserData>.instance.userCards.Last().uniqueId;
					Tree2(0);
					return true;
				case Type.MEMBER_TOP:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					return true;
				case Type.DECK1:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaDeckSelect);
					Deck1(0);
					return true;
				case Type.HOME4:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					return true;
				case Type.STAGESELECT1:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleSelect);
					StageSelect1(0);
					return true;
				case Type.HOME5:
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
					return true;
				default:
					break;
			}
			return false;
		}
	}
}
