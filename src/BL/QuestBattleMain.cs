/*
 * Runs a turn-based quest battle screen. ScreenStart loads the wave table and party, from bundled
 * tutorial JSON or from user data, builds one QuestBattleCharacter per team card and plays an
 * opening animation; after that, ScreenUpdate advances a BattleState machine once per frame. A
 * turn passes through TURN_START (wave and replacement handling), the two player slots, an
 * optional follow-up attack, the two enemy slots and TURN_END, and nextBattleState adds to
 * battleWaitTime to hold the machine for a delay. Cut-ins, popups, camera zooms, menus and
 * tutorial scripts halt the machine through flags such as isPopup, isAnimation or isSkillCutin,
 * which the finishing DOTween callbacks clear, usually together with PlayAll. Swaps, mutations and
 * HP-danger prompts share a one-slot queue, actionNextCutin, that whichever of those sequences
 * ends next replays. The battle ends in Win, which reports the result and opens the result screen,
 * or in ContinueNo, which reports a defeat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BL.MD;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using BL;
namespace BL
{
	/// <summary>
	/// All battle state lives in this one component; party cards and enemies reach back to it
	/// through their questBattleMain field, which NewCard, TutorialNewCard and SetEnemy assign.
	/// </summary>
	public class QuestBattleMain : ScreenBase
	{
		#region Inspector

		/// <summary>
		/// Receives the stage background sprite in ScreenStart: the stage's battle_bg from master
		/// data, a fixed fallback path when the stage lookup returns null, or the tutorial's own bg
		/// once its asset bundle has downloaded.
		/// </summary>
		[SerializeField] private Image mImageBG;

		/// <summary>
		/// Hidden during tutorials by SetTutorial and shown again in coMutationCutinTutorial. Its
		/// child named BattleTalk holds the player's heckle bubble, and SetPlayerGaya skips while
		/// that child already has one.
		/// </summary>
		[SerializeField] private Transform mPlayerTransform;

		/// <summary>
		/// Prefab cloned once per team member by NewCard and TutorialNewCard under mMainGroup; it
		/// must carry a QuestBattleCharacter and a PushView/PlayerInfo child, which is moved under
		/// mDetailPlayer.
		/// </summary>
		[SerializeField] private GameObject mCards;

		[SerializeField] private RectTransform mCutinStageStart;

		[SerializeField] private RectTransform mCutinWaveStart;

		[SerializeField] private RectTransform mCutinBossAlert;

		/// <summary>
		/// Indexed by the BattleEffect ordinal in CreateEffect, so the array order must match the
		/// enum order; a null entry makes that effect do nothing.
		/// </summary>
		[SerializeField] private GameObject[] mEffect;

		[SerializeField] private GameObject[] mFukidashis;

		[SerializeField] private GameObject mDropAnimation;

		[SerializeField] private QuestBattleMenu mQuestBattleMenu;

		[SerializeField] private QuestBattleTalk mQuestBattleTalk;

		[SerializeField] private GameObject mGameClearAnimation;

		[SerializeField] private GameObject mGameOverAnimation;

		[SerializeField] private GameObject mSkillCutin;

		[SerializeField] private GameObject mPlayerSkillCutin;

		[SerializeField] private GameObject mMutationCutin;

		[SerializeField] private GameObject mSkillCutinAnimation;

		[SerializeField] private GameObject mChangeCutin;

		[SerializeField] private GameObject mDeadCutin;

		[SerializeField] private GameObject mDangerCutin;

		[SerializeField] private GameObject mLinkAttackCutinAnimation;

		/// <summary>
		/// At the end of ScreenStart this layer and mTopTransform are re-parented under
		/// ScreenRoot's battle transforms, with their scale reset to one.
		/// </summary>
		[SerializeField] private Transform mMiddleTransform;

		/// <summary>
		/// Parent for the start, boss-alert, win and failure animations and for the player-skill
		/// dialog.
		/// </summary>
		[SerializeField] private Transform mTopTransform;

		[SerializeField] private Transform mUnderTransform;

		/// <summary>
		/// Scaled to 1.25 while SetCameraZoom moves in, and back to 1 on the return move.
		/// </summary>
		[SerializeField] private Transform mBgTransform;

		[SerializeField] private GameObject[] mEnemyInfos;

		/// <summary>
		/// Moved by SetCameraZoom between the preset positions that GetCameraPos maps from
		/// CameraType.
		/// </summary>
		[SerializeField] private Camera mUnderCamera;

		/// <summary>
		/// Parent for the HEAL2 effect of the player skill; the effect stays under it because
		/// CreateEffect is called there with isChangeParent false.
		/// </summary>
		[SerializeField] private Transform mTestShadow;

		[SerializeField] private GameObject mBattleTalkNew;

		/// <summary>
		/// Holds the current battle talk bubble. SetText replaces or skips a line based on its
		/// child count, and PlayAll and PauseAll resume or pause every BattleTalk under it.
		/// </summary>
		[SerializeField] private Transform mTransformBattleTalk;

		[SerializeField] private GameObject mTalkGayaPlayer;

		[SerializeField] private GameObject mAnimationBattleStart;

		[SerializeField] private GameObject mAnimationBattleBossAlert;

		[SerializeField] private GameObject mAnimationBattleEnd;

		[SerializeField] private GameObject mAnimationBattleFailure;

		[SerializeField] private GameObject mEffectBossMist;

		/// <summary>
		/// Enabled at each turn start only once turnCount has reached changeTurn, so a manual swap
		/// locks it for the rest of that turn.
		/// </summary>
		[SerializeField] private ButtonExtention mButtonChange;

		/// <summary>
		/// Manual swap dialog; OnClickChangeButton fills its PlayerInfo1 and PlayerInfo2 children
		/// from main slots 0 and 1.
		/// </summary>
		[SerializeField] private GameObject mChangeDialog;

		// 敵のステータスのウィンドウ
		[SerializeField] private GameObject mEnemyInfo;

		[SerializeField] private GameObject mDetail;

		/// <summary>
		/// Receives the PlayerInfo panel detached from every card instance that NewCard and
		/// TutorialNewCard create.
		/// </summary>
		[SerializeField] private Transform mDetailPlayer;

		[SerializeField] private GameObject mLoading;

		/// <summary>
		/// Made interactable in ScreenStart and disabled in PlayerSkillPopup once playerSkillNum
		/// reaches zero.
		/// </summary>
		[SerializeField] private Button mButtonPlayerSkill;

		/// <summary>
		/// Spun one full turn every two seconds, looping without end from ScreenStart; hidden
		/// together with the skill button when no player-skill uses remain.
		/// </summary>
		[SerializeField] private RectTransform mPlayerLight;

		[SerializeField] private List<GameObject> mPlayerSkillGameObject;

		[SerializeField] private List<Image> mPlayerSkillImage;

		/// <summary>
		/// Input block shown while the swap sequence in ChangeAnimation or the mutation cut-in
		/// runs, and hidden in their final callbacks.
		/// </summary>
		[SerializeField] private GameObject mGameObjectBlock;
		#endregion

		#region Private vars

		/// <summary>
		/// Two fixed enemy slots reused across waves. SetEnemy refills a slot whose state is
		/// CHAR_DEAD or CHAR_INIT with the next unspawned wave entry, and the enemy checks index
		/// this array by slot number.
		/// </summary>
		public QuestBattleCharacter[] enemyObject = new QuestBattleCharacter[2];
		public BattleResourceList mResourceList;
		/// <summary>
		/// The two on-field Spine views for player slots 0 and 1. A character holds one only while
		/// it occupies that slot, and Change hands the view to the incoming character.
		/// </summary>
		public GameObject[] mainViewObject = new GameObject[2];
		public GameObject mMainGroup;
		public LeaderSkill leaderSkill;

		private Vector3 BASE_ENEMY1_POS = new Vector3(250, 75, 0);
		private Vector3 BASE_ENEMY2_POS = new Vector3(450, 75, 0);
		private BattleState battleState;
		private List<BattleTeam> battleTeamList;
		GameObject[,] charObject = new GameObject[2, 2];
		/// <summary>
		/// Every party member, on the field and on the bench. A slotID of 0 or 1 marks the two
		/// fighting members and -1 a benched one; GetMainObject, swaps and turn counters all search
		/// this list by that field.
		/// </summary>
		private List<QuestBattleCharacter> cardsObject = new List<QuestBattleCharacter>();
		private int maxEnemy = 1; // 敵の総数
		private int currentEnemy = 1; // 現在のチームの敵
		private int maxWave = 1; // WAVE数
		/// <summary>
		/// Wave data is read at totalWave[currentWave - 1], and a value above maxWave means every
		/// wave has been cleared.
		/// </summary>
		private int currentWave = 1; // 現在のWAVE
		private BattleWave otherStage; // 戦闘STAGEの情報

		// 所持金
		private int maxGold = 0; // 1ステージの
		/// <summary>
		/// Coin share per enemy: the stage reward_coin divided by maxEnemy. maxGold then tracks
		/// what is left for SetEnemy to hand out.
		/// </summary>
		private int oneDropMoney = 0; // 1日1体のお金

		/// <summary>
		/// Set by InitPlayerCharacter once all cards exist; ScreenStart polls it every frame before
		/// activating the main views.
		/// </summary>
		private bool playerInitOk = false;
		/// <summary>
		/// Seconds that ScreenUpdate stays idle. It counts down before any flag check and starts at
		/// one second; nextBattleState, AddBattleWaitTime and cut-in callbacks add to it.
		/// </summary>
		public float battleWaitTime = 1.0f;
		/// <summary>
		/// Holds BATTLE_WAVE_START until coAnimationBossAlert finishes; it is cleared at once for
		/// non-boss waves.
		/// </summary>
		private bool isWaveCutin;
		/// <summary>
		/// True while a skill or link-attack cut-in plays in DoAttack; cleared in that cut-in's
		/// callback.
		/// </summary>
		private bool isSkillCutin;
		private bool isPopup; //ポップアップ系が起動するときON
		/// <summary>
		/// Set while a scripted move or animation owns the turn, such as PlayerAction, EnemyAction,
		/// the boss skill tweens and the end animations; ScreenUpdate does nothing while it is set.
		/// </summary>
		private bool isAnimation;
		private bool isMenu;
		private bool isSkip;
		private bool isViewCutin;
		private bool isViewTalk;

		/// <summary>
		/// Camera position for CameraType.NONE and any unmapped type; SetCameraZoom always returns
		/// the camera here.
		/// </summary>
		private Vector3 posNeutral = new Vector3(3.4f, 2.3f, -8.5f);
		private Vector3 posPlayer1 = new Vector3(0, 0, 0);
		private Vector3 posPlayer2 = new Vector3(0, 0, 0);
		private Vector3 posPlayerDouble = new Vector3(0, 0, 0);
		private Vector3 scalePlayerSingle = new Vector3(1f, 1f, 1f);
		private Vector3 scalePlayerDouble = new Vector3(1f, 1f, 1f);
		private Vector3 posEnemy1 = new Vector3(0, 0, 0);
		private Vector3 posEnemy2 = new Vector3(0, 0, 0);
		private Vector3 posEnemyDouble = new Vector3(3.4f, 2.3f, 0.5f);
		private Vector3 scaleEnemySingle = new Vector3(1f, 1f, 1f);
		private Vector3 scaleEnemyDouble = new Vector3(1f, 1f, 1f);

		/// <summary>
		/// Remaining uses of the player heal skill: one, or two when the leader skill is SKILL_UP.
		/// </summary>
		private int playerSkillNum = 0;

		#region リザルトへ送る情報

		/// <summary>
		/// Running drop totals shown in the menu; SetDropTypeAnimation adds to them as drops fly
		/// in.
		/// </summary>
		private int getGold;
		private int getReward1;
		private int getReward2;
		private int getReward3;

		/// <summary>
		/// Duration of the step-back fade-out and of the step-in fade-in in ChangeAnimation.
		/// </summary>
		private const float CHARA_MOVE_TIME = 0.5f;
		private const float NEXT_TURN_TIME = 0.5f;
		/// <summary>
		/// Also the length of the boss-arrival hold in coWaitBossEffectEnd.
		/// </summary>
		private const float SKILL_CUTIN_TIME = 1.5f;
		private const float PROTECT_TIME = 0.5f;
		private const float WAVE_IN_TIME = 0.5f;
		private const float WAVE_OUT_TIME = 0.5f;
		private const float WAVE_STOP_TIME = 0.5f;
		/// <summary>
		/// Ease and time pairs for a boss skill: a wind-up to 1.3 scale and half alpha, then a
		/// release back to scale 1 and full alpha.
		/// </summary>
		private const Ease ENEMY_SKILL_START_EASE = Ease.OutQuad;
		private const Ease ENEMY_SKILL_END_EASE = Ease.InQuad;
		private const float ENEMY_SKILL_START_TIME = 0.15f;
		private const float ENEMY_SKILL_END_TIME = 0.35f;
		/// <summary>
		/// Created in InitSettting. It collects mutated card ids, swap count, dead count and
		/// player-skill use for APIBattleResult.
		/// </summary>
		public BattleResultTrophy battleResultTrophy = null;

		#endregion

		/// <summary>
		/// One-slot queue for a DangerCutin call that arrived while another was running, with its
		/// arguments kept in the two fields below. Swap, popup and mutation endings run it instead
		/// of resuming play, then clear it.
		/// </summary>
		private Action<QuestBattleCharacter, CutinTyep> actionNextCutin;
		private QuestBattleCharacter actionTargetClass;
		private CutinTyep actionCutinType;

		#endregion

		#region チュートリアル
		private int leaderCharacterId;
		private bool isTutorial;
		private List<UserCard> tutorialCards;
		/// <summary>
		/// Incremented at every TURN_START. Tutorial scripts key their actions to it, and
		/// changeTurn records the turn of the last manual swap.
		/// </summary>
		private int turnCount = 0;
		private int changeTurn = 0;
		private TutorialAction tutorialAction;
		private bool isTutorialBattle1;
		private bool isTutorialBattle2;
		private bool isTutorialBattle3;
		private bool isTutorialBattle4;
		/// <summary>
		/// Set for the follow-up attack so DoAttack takes the link-attack path; cleared at
		/// TURN_START and at BATTLE_ENEMY_1_TURN.
		/// </summary>
		private bool isAddAttack = false;
		private int addAttackCount = 0;
		/// <summary>
		/// When set, the next isCheckAddAttack returns true and clears the flag.
		/// </summary>
		public bool isDebugForceAddAttack = false;
		/// <summary>
		/// Marks a DangerCutin in progress; a second call in that window is queued in
		/// actionNextCutin. Reset at the start of each enemy slot's turn.
		/// </summary>
		private bool isAlreadyDangerCutin = false;
		#endregion

		#region 諸径は
		/// <summary>
		/// True for the whole SetCameraZoom sequence, which keeps ScreenUpdate halted.
		/// </summary>
		private bool iscameraZooming;
		#endregion

		#region Properties

		private enum EnemyTarget
		{
			RANDOM,     // ランダム
			HP_LOW,     // HP低い方優先
		}

		/// <summary>
		/// ScreenUpdate steps through TURN_START, an optional WAVE_START, PLAYER_1, PLAYER_2,
		/// ADD_ATTACK, ENEMY_1, ENEMY_2 and TURN_END, then returns to TURN_START. INIT, FIRST_STAGE
		/// and OPEN_MENU do nothing, and WIN or LOSE end the battle.
		/// </summary>
		public enum BattleState
		{
			BATTLE_INIT = 0,
			BATTLE_FIRST_STAGE,
			BATTLE_TURN_START,
			BATTLE_WAVE_START,
			BATTLE_PLAYER_1_TURN,
			BATTLE_PLAYER_2_TURN,
			BATTLE_PLAYER_ADD_ATTACK,
			BATTLE_ENEMY_1_TURN,
			BATTLE_ENEMY_2_TURN,
			BATTLE_OPEN_MENU,
			BATTLE_PLAYER_WIN,
			BATTLE_PLAYER_LOSE,
			BATTLE_TURN_END,
		}

		/// <summary>
		/// Mapped to a position by GetCameraPos and to a scale by GetCameraScale; NONE falls back
		/// to posNeutral.
		/// </summary>
		public enum CameraType
		{
			NONE,
			PLAYER_1,
			PLAYER_2,
			PLAYER_DOUBLE,
			Enemy_1,
			Enemy_2,
			Enemy_DOUBLE,
		}

		/// <summary>
		/// In DangerCutin, DANGER leads to a swap or mutation prompt, and DEAD leads to a forced
		/// swap or to a fade-out.
		/// </summary>
		public enum CutinTyep
		{
			DANGER,
			DEAD,
		}

		/// <summary>
		/// HP offers a swap or give-up against a mutation; any other value shows the high-mutation
		/// message in Popup.
		/// </summary>
		public enum PopupTyep
		{
			HP,
			MUTATION,
			PLAYERSKILL,
		}

		/// <summary>
		/// Explicit values passed to BattleTalk.SetTextNew. OUT_X, IN_OUT and IN_X are the three
		/// lines of a swap, which SetText shows even when a named character is dead.
		/// </summary>
		public enum TalkType
		{
			OUT_X = 1,
			IN_OUT = 2,
			IN_X = 3,
			ATK = 4,
			DAMAGE2 = 5,
			BATTLE_START = 6,
			BATTLE_WIN = 7,
			BATTLE_LOSE = 8,
			GAYA = 9,
		}
		public Transform TransformBattleTalk
		{
			get{ return mTransformBattleTalk; }
		}

		public Camera UnderCamera
		{
			get{ return mUnderCamera; }
		}

		public bool IsPopup
		{
			get{ return isPopup; }
			set{ isPopup = value; }
		}

		/// <summary>
		/// When true, SetPlayerChangePopup and PlayerSkillPopup return without pausing anything.
		/// </summary>
		public bool IsSkip
		{
			get{ return isSkip; }
			set{ isSkip = value; }
		}

		public bool IsViewCutin
		{
			get{ return isViewCutin; }
			set{ isViewCutin = value; }
		}

		public bool IsViewTalk
		{
			get{ return isViewTalk; }
			set{ isViewTalk = value; }
		}

		public bool IsTutorial
		{
			get{ return isTutorial; }
		}

		public bool IsTutorialBattle1
		{
			get{ return isTutorialBattle1; }
		}

		public bool IsTutorialBattle2
		{
			get{ return isTutorialBattle2; }
		}

		public bool IsTutorialBattle3
		{
			get { return isTutorialBattle3; }
		}

		public bool IsTutorialBattle4
		{
			get { return isTutorialBattle4; }
		}

		public bool IsAddAttack
		{
			get { return isAddAttack; }
		}
		#endregion

		/// <summary>
		/// Setup order matters. TutorialCheck must run before every isTutorial test, the wave table
		/// must exist before enemies and gold are counted, and the team must exist before
		/// InitPlayerCharacter. The battle reaches TURN_START only when coAnimationStart finishes,
		/// because FIRST_STAGE is idle in ScreenUpdate.
		/// </summary>
		protected override IEnumerator ScreenStart()
		{
			// 上のメニューを隠す
			ScreenManager.instance.SetHeaderMenu(false);
			Debug.Log("11111111111111");
			// チュートリアルチェック
			TutorialCheck();
			Debug.Log("22222222222");
			// Mapで仮設定されたバトル背景を貼り付ける

			if (!isTutorial) {
				// Fallback background used when the stage id has no master-data entry.
				string bg = "battle_bg/bg_0055_10";
				BattleStage stage = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.battleWave.stageId);
				if (stage != null) {
					bg = stage.battle_bg;
				}
				mImageBG.sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(bg);
			}

			Debug.Log("333333333333333");

			// キャラ用のも削除（メタセコイア時の配置用
			mainViewObject[0].SetActive(false);
			mainViewObject[1].SetActive(false);
			enemyObject[0].gameObject.SetActive(false);
			enemyObject[1].gameObject.SetActive(false);

			// バトルセットアップ
			InitSettting();


			Debug.Log("isTutorial:" + isTutorial);
			if (isTutorial) {
				Debug.Log("44444444444444");
				// Waveテーブルの決定
				TextAsset tutorialTextAssetMonsterWave;
				if (isTutorialBattle1) {
					tutorialTextAssetMonsterWave = Resources.Load("TutorialData/Battle1/Tutorial_MonsterWave") as TextAsset;
				} else if (isTutorialBattle2) {
					tutorialTextAssetMonsterWave = Resources.Load("TutorialData/Battle2/Tutorial_MonsterWave") as TextAsset;
				} else {
					tutorialTextAssetMonsterWave = Resources.Load("TutorialData/Battle3/Tutorial_MonsterWave") as TextAsset;
				}
				Debug.Log("555555555555555");
				JsonNode jsonTutorialMonsterWave = JsonNode.Parse(tutorialTextAssetMonsterWave.text);
				// Tutorial waves come from bundled JSON: battles 1 and 2 have their own files, and
				// every other tutorial uses battle 3's.
				otherStage = new BattleWave(jsonTutorialMonsterWave);

				TextAsset tutorialTextAssetAction = Resources.Load("TutorialData/Tutorial_Action") as TextAsset;
				JsonNode jsonTutorialAction = JsonNode.Parse(tutorialTextAssetAction.text);
				Debug.Log("666666666666666");
				// tutorialAction is read later by GetPartnerSlotId, OnClickChange and the
				// GetTutorial lookups, all of which are keyed to turnCount.
				if (isTutorialBattle1) {
					tutorialAction = new TutorialAction(jsonTutorialAction["tutorial_1"]);
				} else if (isTutorialBattle2) {
					tutorialAction = new TutorialAction(jsonTutorialAction["tutorial_2"]);
				} else if (isTutorialBattle3) {
					tutorialAction = new TutorialAction(jsonTutorialAction["tutorial_3"]);
				}
				Debug.Log("777777777777777777");
				SetTutorial();
				Debug.Log("88888888888888888");

				// 特定のステージに対する背景の指定があったらその指定も行う
				if (!string.IsNullOrEmpty(tutorialAction.bg)) {
					// The tutorial's own background is downloaded first and applied in the
					// completion callback, so the coroutine waits for the bundle.
					yield return StartCoroutine(AssetBundleManger.instance.coAssetBundleDownload(
						tutorialAction.bg,
						() => {
						Debug.Log("999999999999999");
						mImageBG.sprite = AssetBundleManger.instance.GetSpriteFromAssetBundle(tutorialAction.bg);
						}
					));
				}
				Debug.Log("00000000000000000000000000000");
			} else {

				otherStage = Singleton<UserData>.instance.battleWave;
			}

			Debug.Log("aaaaaaaaaaaaaaaaaaaa");
			// maxWave counts the totalWave entries and maxEnemy counts every Wave inside them;
			// each wave in the last entry is flagged as boss. Example: entries with 2, 1 and 1
			// waves give maxWave 3, maxEnemy 4 and one boss.
			maxWave = otherStage.totalWave.Count; // jsonから
			maxEnemy = 0;

			int waveCount = 1;
			foreach(TotalWave totalwave in otherStage.totalWave) {
				foreach(Wave wave in totalwave.wave) {
					// isAppear is reset here so that SetEnemy spawns each entry once.
					wave.isAppear = false;
					// ボス判定
					if (waveCount == maxWave) {
						wave.isBoss = true;
					}
					maxEnemy++;
				}
				waveCount++;
			}
			Debug.Log("bbbbbbbbbbbbbbbbbbbbbbbbbbb");

			currentEnemy = 0;
			mQuestBattleMenu.SetMaxEnemy(maxEnemy);
			mQuestBattleMenu.SetCurrentEnemy(currentEnemy);

			if (isTutorial) {
				maxGold = 0;
			} else {
				maxGold = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.battleWave.stageId).reward_coin;
				// Integer division: 1000 coins over 3 enemies gives 333 per enemy, and SetEnemy
				// adds the leftover 1 to the final enemy's drop.
				oneDropMoney = maxGold / maxEnemy;
			}

			Debug.Log("cccccccccccccccccccccccccccccc");

			// The counters are still zero here, so the menu starts at zero for every drop type.
			mQuestBattleMenu.SetDropText(DropType.DROPTYPE_GOLD, getGold);
			mQuestBattleMenu.SetDropText(DropType.DROPTYPE_RAINBOW, getReward3);
			mQuestBattleMenu.SetDropText(DropType.DROPTYPE_GOLDEN, getReward2);
			mQuestBattleMenu.SetDropText(DropType.DROPTYPE_SILVER, getReward1);

			// 自分のチーム情報を取得して座標に配置
			if (isTutorial) {
				SetTutorialBattleTeam(isTutorialBattle1);
			} else {
				SetBattleTeam();
			}

			Debug.Log("ddddddddddddddddddddddddddddd");
			// ユーザーのスキルの回数設定
			mButtonPlayerSkill.interactable = true;

			// Initが無くても動作するのでなんとなく
			Init();
			Debug.Log("eeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee");
			// InitPlayerCharacter runs as its own coroutine; the loop below waits on playerInitOk
			// before showing the two main views.
			StartCoroutine(InitPlayerCharacter());

			do {
				yield return null;
			} while (playerInitOk == false);

			mainViewObject[0].SetActive(true);
			mainViewObject[1].SetActive(true);

			Debug.Log("ffffffffffffffffffffffffffffffffffff");

			// バトルレディスタート
			nextBattleState(BattleState.BATTLE_FIRST_STAGE);

			// The middle and top layers move under ScreenRoot's battle transforms, with scale and
			// position reset so they sit at the new parent's origin.
			mMiddleTransform.SetParent(ScreenRoot.instance.battleMiddleTransform);
			mTopTransform.SetParent(ScreenRoot.instance.battleTopTransform);
			mMiddleTransform.localScale = Vector3.one;
			mTopTransform.localScale = Vector3.one;
			mTopTransform.localPosition = Vector3.zero;
			mTopTransform.localPosition = Vector3.zero;
			Debug.Log("ggggggggggggggggggggggggggggggggg");

			// Spins the player light 360 degrees every 2 seconds at a linear rate, looping without
			// end.
			mPlayerLight.DORotate(new Vector3(0,0,-360), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
			Debug.Log("hhhhhhhhhhhhhhhhhhhhhhhh");
			//チュートリアル
			if (isTutorial) {
				// During tutorials the top layer's graphic raycaster is disabled until the
				// tutorial script stops playing, so battle UI taps are ignored meanwhile.
				IXVEBEXManager.instance.battleTopGraphicRaycaster.enabled = false;
				while(TutorialManager.instance.IsPlaying) yield return null;
				IXVEBEXManager.instance.battleTopGraphicRaycaster.enabled = true;
			} else {
				// Outside tutorials, stage-select step 4 decides whether the battle-4 tutorial
				// applies; when it does, CloseMenu runs before the start animation.
				isTutorialBattle4 = TutorialManager.instance.StageSelect1(4);
				while(TutorialManager.instance.IsPlaying) yield return null;
			}
			Debug.Log("iiiiiiiiiiiiiiiiiiiiiii");

			if (isTutorialBattle4) {
				CloseMenu();
			}
			Debug.Log("jjjjjjjjjjjjjjjjjjjjjjjj");
			// The start-animation coroutine is what moves the state machine to TURN_START.
			yield return StartCoroutine(coAnimationStart());
			Debug.Log("kkkkkkkkkkkkkkkkkkkkkkkkkkkkkkkk");
		}

		/// <summary>
		/// Asks TutorialManager about battles 1, 2 and 3 in order with step 0 and stops at the
		/// first that reports true, so at most one battle flag is set. isTutorial is their OR, and
		/// battle 4 always starts false.
		/// </summary>
		private void TutorialCheck()
		{
			isTutorialBattle1 = TutorialManager.instance.Battle1(0);
			isTutorialBattle2 = false;
			isTutorialBattle3 = false;
			isTutorialBattle4 = false;
			if (isTutorialBattle1) {

			} else {
				isTutorialBattle2 = TutorialManager.instance.Battle2(0);
				if (isTutorialBattle2) {

				} else {
					isTutorialBattle3 = TutorialManager.instance.Battle3(0);
				}
			}
			isTutorial = isTutorialBattle1 || isTutorialBattle2 || isTutorialBattle3;
		}
		/// <summary>
		/// Strips the player object and menu controls for tutorials and forces the auto popup to
		/// AUTO_POPUP_CHANGE, so a DANGER cut-in swaps without asking.
		/// </summary>
		private void SetTutorial()
		{
			if (isTutorial) {
				//自機の削除
				mPlayerTransform.gameObject.SetActive(false);
				//オートポップアップボタンの削除
				mQuestBattleMenu.NoButtonAutoPopup();
				//設定ボタンの削除
				mQuestBattleMenu.NoButtonMenu();
				//速度ボタンの削除
				mQuestBattleMenu.NoButtonSpeed();
				//バグ防止のため交代ボタンの削除
				if (isTutorial) {
					mQuestBattleMenu.NoButtonChange();
				}
				//オートポップアップの退避
				mQuestBattleMenu.SetAutoPopup(QuestBattleMenu.AutoPopup.AUTO_POPUP_CHANGE);
			}
		}
		/// <summary>
		/// Plays the start animation under mTopTransform and polls layer 0's normalizedTime every
		/// frame until it reaches 1. It then destroys the animation, enters TURN_START and shows
		/// the opening talk, overwriting any earlier bubble.
		/// </summary>
		private IEnumerator coAnimationStart()
		{
			QuestBattleCharacter main0 = GetMainObject(0);
			QuestBattleCharacter main1 = GetMainObject(1);

			SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_START, main0.characterId);

			GameObject go = Utility.Instantiate(mAnimationBattleStart, mTopTransform);
			Animator animator = go.GetComponent<Animator>();
			while(true)
			{
				AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					break;
				}
			}

			GameObject.Destroy(go);
			//バトル開始
			nextBattleState(BattleState.BATTLE_TURN_START);

			mCutinStageStart.transform.parent.gameObject.SetActive(false);

			//BattleTalk
			SetText(
				main0.characterId, main1.characterId, main0.isMutation, main1.isMutation,
				TalkType.BATTLE_START, false, true, true);
		}

		/// <summary>
		/// Holds ScreenUpdate for SKILL_CUTIN_TIME (1.5 s) after the boss wave spawns.
		/// </summary>
		IEnumerator coWaitBossEffectEnd()
		{
			isAnimation = true;
			yield return new WaitForSeconds(SKILL_CUTIN_TIME);
			isAnimation = false;
		}

		/// <summary>
		/// Switches to the boss BGM and plays the alert animation, spawning the mist effect one
		/// time once the animation passes 80 percent. Clearing isWaveCutin at the end releases
		/// BATTLE_WAVE_START to spawn the boss wave.
		/// </summary>
		private IEnumerator coAnimationBossAlert()
		{

			SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_battle_boss"), null, true);
			SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("battle_se/se_boss_encounter"), 0f);
			GameObject go = Utility.Instantiate(mAnimationBattleBossAlert, mTopTransform);
			Animator animator = go.GetComponent<Animator>();
			bool isEffect = false;
			while(true)
			{
				AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(animInfo.normalizedTime < 1.0f)
				{
					if(animInfo.normalizedTime > 0.8f && isEffect == false)
					{
						GameObject effect = Utility.Instantiate(mEffectBossMist, mTopTransform);
						isEffect = true;
					}
					yield return null;
				}
				else
				{
					break;
				}
			}

			GameObject.Destroy(go);
			isWaveCutin = false;
		}

		/// <summary>
		/// 設定を初期化する(BGMやメニューの非表示など
		/// </summary>
		private void InitSettting()
		{
			// BGMのループポイントと始点を調整する。
			SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_battle_normal"), new BgmDefine(0f, 83.027f, 0f), true);

			// 下のメニュー非表示
			ScreenManager.instance.GetGlobalMenu().SetActive(false);

			// A fresh trophy per battle. ContinueYes later clears its mutations and deaths but
			// keeps the swap count and the player-skill flag.
			battleResultTrophy = new BattleResultTrophy();
		}

		/// <summary>
		/// Each frame: burn down battleWaitTime, stop while any blocking flag or tutorial script is
		/// active, then run one step of the state machine. Example: nextBattleState(X, 1.0f) with
		/// no wait pending gives about one second of early returns before X runs.
		/// </summary>
		protected override void ScreenUpdate()
		{
			// ウェイトがあったら処理を止める
			if (battleWaitTime > 0.0f)
			{
				// Subtracts the frame time and returns while time remains. Any overshoot is
				// dropped by resetting to zero, so the step runs on the frame the wait runs out.
				if ((battleWaitTime -= Time.deltaTime) > 0.0f)
				{
					return;
				}
				battleWaitTime = 0.0f;
			}

			if (isPopup || isAnimation || isMenu || iscameraZooming || isSkillCutin || TutorialManager.instance.IsPlaying) {
				return;
			}

			switch (battleState) {
			case BattleState.BATTLE_INIT:
				break;

			case BattleState.BATTLE_FIRST_STAGE:

				break;

			case BattleState.BATTLE_OPEN_MENU:

				break;

			case BattleState.BATTLE_TURN_START:
					// 終了判定
					if (currentWave > maxWave) {
						nextBattleState(BattleState.BATTLE_PLAYER_WIN);
						return;
					}
					isAddAttack = false;

					// スキルターン減少
					turnCount++;
					// One swap per turn: OnClickChange sets changeTurn to the current turnCount,
					// which disables the button for that turn. Example: a swap on turn 4 sets
					// changeTurn to 4; turn 5 gives 5 >= 4 and re-enables it.
					mButtonChange.SetInteractable(turnCount >= changeTurn);
					MinusSkillTurn();

					// Playerがいなかったらここで先に対応する
					bool playerReady = TurnStartPlayer();
					if (playerReady) {
						return;
					}

					// Enemy状態確認
					bool reEnemy = true;
					// Live enemies are those that are neither CHAR_DEAD nor CHAR_INIT.
					reEnemy = CheckExistEnemy();
					if (reEnemy == false) {
						// With no live enemy, the rest of the current wave spawns if any entry is
						// still unspawned; otherwise the wave advances. Example with 3 waves:
						// clearing wave 2 makes currentWave 3, which equals maxWave and starts the
						// boss alert; clearing wave 3 makes it 4 and wins.
						if (CheckCurrentWaveExistEnemy()) {
							// まだ沸かせてない敵がいたらwaveを増やして敵生成
							SetEnemy();
							// playerターンへ
							nextBattleState(BattleState.BATTLE_PLAYER_1_TURN);
						} else {
							// もう敵がいなかったら、次のwaveへ
							currentWave++;
							if (currentWave > maxWave) {
								// waveの最後だったら勝利
								nextBattleState(BattleState.BATTLE_PLAYER_WIN);
								return;
							}

							// 演出を挟む
							isWaveCutin = true;
							if (currentWave == maxWave) {
								nextBattleState(BattleState.BATTLE_WAVE_START);
								StartCoroutine(coAnimationBossAlert());
							}else {
								isWaveCutin = false;
								nextBattleState(BattleState.BATTLE_WAVE_START);
							}
						}
					} else {
						// 敵が残ってる場合
						bool bDeadEnemy = false;
						
						// With live enemies left, a dead slot is refilled from the current wave so
						// both slots stay occupied while entries remain.
						bDeadEnemy = CheckDeadEnemy();

						if (bDeadEnemy == true) {
							if (CheckCurrentWaveExistEnemy()) {
								// まだ沸かせてない敵がいたらwaveを増やして敵生成
								SetEnemy();
							}
						}
						nextBattleState(BattleState.BATTLE_PLAYER_1_TURN);
					}
					// Each early return above skips this line, so support durations tick only when
					// the turn goes ahead.
					MinusSupportTurn();

					// チュートリアルバトル、交代できるようになる
					if (isTutorialBattle2 && tutorialAction.changeTurn == turnCount) {
						mQuestBattleMenu.YesButtonChange();
						isTutorialBattle2 = TutorialManager.instance.Battle2(1);
					}
				break;

			case BattleState.BATTLE_WAVE_START:
				// Waits until the boss alert coroutine clears isWaveCutin.
				if (isWaveCutin) {
					return;
				}

				// Spawns the new wave into the empty slots; the boss wave also holds the machine
				// for 1.5 s.
				SetEnemy();
				// SEなど鳴らす
				if (currentWave == maxWave) {
					StartCoroutine(coWaitBossEffectEnd());
				}
				// playerターンへ
				nextBattleState(BattleState.BATTLE_PLAYER_1_TURN);
				break;

			case BattleState.BATTLE_PLAYER_1_TURN: {
					// Slot 0 acts only if it can attack and some enemy is alive. IsPlayerUseSkill
					// runs first because IsCameraZoom and DoAttack read the character's CurSkill.
					// A self-targeted skill skips the step-in and attacks directly with a 1 s
					// wait; otherwise PlayerAction animates the attack and sets the next state
					// itself.
					if (CanPlayerAttack(0) && GetTargetEnemySlot(0) >= 0) {
						// スキルを使うか判定
						IsPlayerUseSkill(0);
						// カメラズーム判定
						if (IsCameraZoom(0, true)) {
							isAnimation = true;
							PlayerAction(
								0, 1,
								BattleState.BATTLE_PLAYER_2_TURN);
						} else {
							CharAttack(0, GetTargetEnemySlot(0));
							nextBattleState(BattleState.BATTLE_PLAYER_2_TURN, 1.0f);
						}
					} else {
						// 攻撃しないので1秒待たない
						nextBattleState(BattleState.BATTLE_PLAYER_2_TURN);
					}
				}
				break;

			// Same flow for player slot 1, leading to the follow-up attack step.
			case BattleState.BATTLE_PLAYER_2_TURN: {
					if (CanPlayerAttack(1) && GetTargetEnemySlot(1) >= 0) {
						// スキルを使うか判定
						IsPlayerUseSkill(1);
						// カメラズーム判定
						if (IsCameraZoom(1, true)) {
							isAnimation = true;
							PlayerAction(
								1, 1,
								BattleState.BATTLE_PLAYER_ADD_ATTACK);
						} else {
							CharAttack(1, GetTargetEnemySlot(1));
							nextBattleState(BattleState.BATTLE_PLAYER_ADD_ATTACK, 1.0f);
						}
					} else {
						nextBattleState(BattleState.BATTLE_PLAYER_ADD_ATTACK);
					}
				}
				break;
			// A follow-up needs both main members able to act, a live enemy and no tutorial.
			// isCheckAddAttack then decides from slot 0's partner level; on success slot 0 attacks
			// again with isAddAttack set, so DoAttack uses the link cut-in.
			case BattleState.BATTLE_PLAYER_ADD_ATTACK:
				if (CanPlayerAttack(0) == false) {
					// 攻撃できるキャラがいない場合スキップ
					nextBattleState(BattleState.BATTLE_ENEMY_1_TURN);
				} else if (CanPlayerAttack(1) == false) {
					// 攻撃できるキャラがいない場合スキップ
					nextBattleState(BattleState.BATTLE_ENEMY_1_TURN);
				} else if (GetTargetEnemySlot(0) == -1) {
					// 攻撃できる敵がいない場合スキップ
					nextBattleState(BattleState.BATTLE_ENEMY_1_TURN);
				} else if (isTutorial) {
					nextBattleState(BattleState.BATTLE_ENEMY_1_TURN);
				} else {
					
					if (isCheckAddAttack(0)) {
						addAttackCount++;
						isAddAttack = true;
						CharAttack(0, GetTargetEnemySlot(0));
						nextBattleState(BattleState.BATTLE_ENEMY_1_TURN, 1f);
					} else {
						nextBattleState(BattleState.BATTLE_ENEMY_1_TURN);
						break;
					}
				}
				break;
			case BattleState.BATTLE_ENEMY_1_TURN:
				// Clearing isAddAttack here keeps later player attacks from counting as link
				// attacks. isAlreadyDangerCutin is reset so that a danger cut-in caused by this
				// enemy's attack can start.
				isAddAttack = false;
				isAlreadyDangerCutin = false;

				// The target is chosen before the skill check, so the delayed boss callback uses
				// the same target.
				int target1SlotId = GetTargetPlayerSlot(0);

				// 攻撃チェック
				if (CanEnemyAttack(0) && target1SlotId >= 0) {
					// スキルを使うか判定
					bool isSkill = IsEnemyUseSkill(0);

					// A boss using a skill first swells to 1.3 scale while fading to half alpha
					// (0.15 s, OutQuad), then returns to normal (0.35 s, InQuad), and only then
					// attacks, without the camera step-in. isAnimation stays set until
					// EnemyAction's direct path clears it.
					if (isSkill && GetEnemyObject(0).isBoss) {
						isAnimation = true;
						SkeletonAnimation attackSkeleton = GetEnemyObject(0).skeletonAnimation;

						Sequence sequence = DOTween.Sequence();
						sequence.Append(
							GetEnemyObject(0).transform.DOScale(
								1.3f,
								ENEMY_SKILL_START_TIME).SetEase(ENEMY_SKILL_START_EASE));
						sequence.Join(
							DOTween.To(
								() => attackSkeleton.skeleton.a,
								alpha => attackSkeleton.skeleton.a = alpha,
								0.5f,
								ENEMY_SKILL_START_TIME).SetEase(ENEMY_SKILL_START_EASE));
						sequence.Append(
							GetEnemyObject(0).transform.DOScale(
								1f,
								ENEMY_SKILL_END_TIME).SetEase(ENEMY_SKILL_END_EASE));
						sequence.Join(
							DOTween.To(
								() => attackSkeleton.skeleton.a,
								alpha => attackSkeleton.skeleton.a = alpha,
								1f,
								ENEMY_SKILL_END_TIME).SetEase(ENEMY_SKILL_END_EASE));
						sequence.AppendCallback(() =>{
							EnemyAction(0, target1SlotId, BattleState.BATTLE_ENEMY_2_TURN, false);
						});
					} else {
						EnemyAction(0, target1SlotId, BattleState.BATTLE_ENEMY_2_TURN);
					}
				} else {
					// 攻撃できない場合はスキップ
					nextBattleState(BattleState.BATTLE_ENEMY_2_TURN);
				}
				break;

			// Same flow as enemy slot 0, but for slot 1, and it ends the turn.
			case BattleState.BATTLE_ENEMY_2_TURN:
				isAlreadyDangerCutin = false;

				int target2SlotId = GetTargetPlayerSlot(1);

				// 攻撃チェック
				if (CanEnemyAttack(1) && target2SlotId >= 0) {
					// スキルを使うか判定
					bool isSkill = IsEnemyUseSkill(1);

					if (isSkill && GetEnemyObject(1).isBoss) {
						isAnimation = true;
						SkeletonAnimation attackSkeleton = GetEnemyObject(1).skeletonAnimation;

						Sequence sequence = DOTween.Sequence();
						sequence.Append(
							GetEnemyObject(1).transform.DOScale(
								1.3f,
								ENEMY_SKILL_START_TIME).SetEase(ENEMY_SKILL_START_EASE));
						sequence.Join(
							DOTween.To(
								() => attackSkeleton.skeleton.a,
								alpha => attackSkeleton.skeleton.a = alpha,
								0.5f,
								ENEMY_SKILL_START_TIME).SetEase(ENEMY_SKILL_START_EASE));
						sequence.Append(
							GetEnemyObject(1).transform.DOScale(
								1f,
								ENEMY_SKILL_END_TIME).SetEase(ENEMY_SKILL_END_EASE));
						sequence.Join(
							DOTween.To(
								() => attackSkeleton.skeleton.a,
								alpha => attackSkeleton.skeleton.a = alpha,
								1f,
								ENEMY_SKILL_END_TIME).SetEase(ENEMY_SKILL_END_EASE));
						sequence.AppendCallback(() =>{
							EnemyAction(1, target2SlotId, BattleState.BATTLE_TURN_END, false);
						});
					} else {
						EnemyAction(1, target2SlotId, BattleState.BATTLE_TURN_END);
					}
				} else {
					nextBattleState(BattleState.BATTLE_TURN_END);
				}
				break;

			// Runs RandomHeal and then AbnormalClear on every main-slot member, calling each one
			// regardless of earlier results. If any call reports true, the next turn waits
			// NEXT_TURN_TIME before it starts.
			case BattleState.BATTLE_TURN_END:
				if (iscameraZooming == false) {
					bool isHeal = false;
					foreach (QuestBattleCharacter questBattleCharacter in cardsObject) {
						if (questBattleCharacter != null && questBattleCharacter.slotID >= 0) {
							bool isRandomHeal = questBattleCharacter.RandomHeal();
							if (isHeal == false) {
								isHeal = isRandomHeal;
							}
						}
					}
					foreach (QuestBattleCharacter questBattleCharacter in cardsObject) {
						if (questBattleCharacter != null && questBattleCharacter.slotID >= 0) {
							bool isAbnormalClear = questBattleCharacter.AbnormalClear();
							if (isHeal == false) {
								isHeal = isAbnormalClear;
							}
						}
					}
			
					nextBattleState(BattleState.BATTLE_TURN_START, isHeal ? NEXT_TURN_TIME : 0.0f);
				}
				break;

			// isPopup is set first so that this case runs once: from the next frame on,
			// ScreenUpdate returns before the switch. All tweens are paused before Win starts the
			// end sequence.
			case BattleState.BATTLE_PLAYER_WIN:
				Debug.Log("BATTLE_PLAYER_WIN");
				isPopup = true;
				QuestBattleCharacter winPlayerClass1 = GetMainObject(0);
				QuestBattleCharacter winPlayerClass2 = GetMainObject(1);
				SetText(
					winPlayerClass1.characterId, winPlayerClass2.characterId, winPlayerClass1.isMutation, winPlayerClass2.isMutation,
					TalkType.BATTLE_WIN, false, true, false);

				PauseAll();

				Win();
				break;

			// Same run-once guard; the loss goes straight to ContinueNo, which reports the defeat.
			case BattleState.BATTLE_PLAYER_LOSE:
				isPopup = true;
				QuestBattleCharacter losePlayerClass1 = GetMainObject(0);
				QuestBattleCharacter losePlayerClass2 = GetMainObject(1);

				SetText(
					losePlayerClass1.characterId, losePlayerClass2.characterId, losePlayerClass1.isMutation, losePlayerClass2.isMutation,
					TalkType.BATTLE_LOSE, false, true, false);

				// コンティニューの表示
				ContinueNo();
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// Enemies always pass IsCameraZoom. With isZoom true the attacker steps 5 units along
		/// local -z over 0.5 s, attacks, schedules the next state with a 0.5 s wait and steps back.
		/// With isZoom false, as after a boss skill tween, it attacks at once and clears
		/// isAnimation.
		/// </summary>
		private void EnemyAction(int slotId, int targetSlotId, BattleState battleState, bool isZoom = true)
		{
			if (IsCameraZoom(slotId, false) && isZoom) {
				// カメラ演出入れるなら1秒待たない
				isAnimation = true;
				Sequence sequence = DOTween.Sequence();
				sequence.Append(GetEnemyObject(slotId).transform.DOLocalMove(new Vector3(0, 0, -5), 0.5f)
					.SetRelative(true)
								.OnComplete(() =>
									{
						isAnimation = false;
						EnemyAttack(slotId, targetSlotId);
						nextBattleState(battleState, 0.5f);
					}));
				sequence.Append(GetEnemyObject(slotId).transform.DOLocalMove(new Vector3(0, 0, 5), 0.5f)
					.SetRelative(true));
			} else {
				isAnimation = false;
				EnemyAttack(slotId, targetSlotId);
				nextBattleState(battleState, 0.5f);
			}
		}
		/// <summary>
		/// 勝利
		/// </summary>
		public void Win()
		{
			// 勝利SE
			SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("se/jin_win"), 0);
			// The win voice belongs to the first living main member, with the leader as fallback.
			SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_WIN, GetVoiceCharacterID());//主人公のボイス

			// Tutorial wins skip the result API and the result screen.
			if(isTutorial) StartCoroutine(coTutorialWin());
			else StartCoroutine(coWin());
		}
		/// <summary>
		/// Restores normal time scale, blocks the state machine and waits out the end animation. It
		/// then turns battle cut-ins and talk back on in user data and advances the tutorial:
		/// battle 1 step 1, else battle 2 step 4, else battle 3 step 5, each tried only if the
		/// previous call returned false.
		/// </summary>
		private IEnumerator coTutorialWin()
		{
			Time.timeScale = 1.0f;
			isAnimation = true;
			GameObject go = Utility.Instantiate(mAnimationBattleEnd, mTopTransform);
			Animator animator = go.GetComponent<Animator>();
			while(true)
			{
				AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					break;
				}
			}

			Singleton<UserData>.instance.battleCutinOn = true;
			Singleton<UserData>.instance.battleTalkOn = true;

			bool isTutorialBattle1 = TutorialManager.instance.Battle1(1);
			if (!isTutorialBattle1) {
				bool isTutorialBattle2 = TutorialManager.instance.Battle2(4);
				if (!isTutorialBattle2) {
					TutorialManager.instance.Battle3(5);
				}
			}
		}

		/// <summary>
		/// Reports the win (result 1) with the trophy data and waits for the API coroutine before
		/// the animation. Afterwards all tweens are killed and the screen manager switches to the
		/// result screen.
		/// </summary>
		private IEnumerator coWin()
		{
			// API
			yield return SingletonMonoBehaviour<APIManager>.instance.APIBattleResult(
				1,
				battleResultTrophy.listMutation, battleResultTrophy.ChangeCount,
				battleResultTrophy.isPlayerSkill ? 1 : 0, battleResultTrophy.DeadCount, 0);

			// ADJUST_PUSHトラッキングタグ送信
			if (Singleton<UserData>.instance.battleResult.newStageOpen) {
				Utility.Adjust.SetAdjustStageClear(Singleton<UserData>.instance.battleWave.stageId);
			}

			// 適当に偶数を渡してるだけ。
			TutorialManager.instance.StageSelect1(6);

			Time.timeScale = 1.0f;
			isAnimation = true;
			GameObject go = Utility.Instantiate(mAnimationBattleEnd, mTopTransform);
			Animator animator = go.GetComponent<Animator>();
			while(true)
			{
				AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					break;
				}
			}
			// DGTweenを全て削除して次のシーンへ、
			DOTween.KillAll(false);
			ScreenManager.instance.Reset(ScreenName.QuestBattleResult);
			// リザルト
		}
		/// <summary>
		/// バトルセリフセット
		/// </summary>
		/// <param name="characterId1"></param>
		/// <param name="characterId2"></param>
		/// <param name="type"></param>
		public void SetText(int characterId1, int characterId2, bool isMutation1, bool isMutation2, TalkType type, bool isDeath = false, bool isOverwrite = false, bool isBGDelete = true)
		{
			// isOverwrite clears the current bubble; without it, an existing bubble wins and the
			// new line is dropped.
			if (isOverwrite) {
				TransformExtentions.DestroyChildren(mTransformBattleTalk);
			} else {
				if (0 < mTransformBattleTalk.childCount) {
					return;
				}
			}

			// 上書きゲージMAXのときは、出る度にでるので、生存チェックなし
			if (type == TalkType.OUT_X || type == TalkType.IN_X || type == TalkType.IN_OUT || type == TalkType.BATTLE_LOSE) {

			} else {
				// For lines other than swap and loss lines, either speaker being dead cancels the
				// line; speakers are found by characterId in cardsObject.
				if (cardsObject.FirstOrDefault(elem => elem.characterId == characterId1).state == CharacterState.CHAR_DEAD) {
					return;
				}
				if (cardsObject.FirstOrDefault(elem => elem.characterId == characterId2).state == CharacterState.CHAR_DEAD) {
					return;
				}
			}

			// With battle talk off in user data nothing is shown, although an overwrite has
			// already cleared the old bubble.
			if (Singleton<UserData>.instance.battleTalkOn) {
				GameObject go = Utility.Instantiate(mBattleTalkNew, mTransformBattleTalk);
				BattleTalk battleTalk = go.GetComponent<BattleTalk>();
				battleTalk.SetTextNew(characterId1, characterId2, isMutation1, isMutation2, type, isDeath, true);
			}
		}

		/// <summary>
		/// Hides the enemy info and steps the attacker 1 unit along local z in 0.25 s. A callback
		/// makes the attack and restores the Spine animation, the attacker steps back over the next
		/// 0.25 s, and a final callback schedules the next state with a 0.5 s wait and releases
		/// isAnimation.
		/// </summary>
		private void PlayerAction(int attackId, int notAttackId, BattleState battleState)
		{
			mEnemyInfo.SetActive(false);
			Transform attackTransform = GetMainObject(attackId).viewObject.transform;
			Transform notAttackTransform = GetMainObject(notAttackId).viewObject.transform;
			SkeletonAnimation attackSkeleton = GetMainObject(attackId).skeletonAnimation;
			SkeletonAnimation notAttackSkeleton = GetMainObject(notAttackId).skeletonAnimation;

			GetMainObject(attackId).ChangeSpineAnimation("wait", true, true);

			Sequence sequence = DOTween.Sequence();
			sequence.Append(attackTransform.DOLocalMove(new Vector3(0, 0, 1), 0.25f)
				.SetRelative(true));
			sequence.AppendCallback(() =>{
				CharAttack(attackId, GetTargetEnemySlot(attackId));
				GetMainObject(attackId).SetSpineAnimation();
			});
			sequence.AppendInterval(0.25f);
			sequence.Join(attackTransform.DOLocalMove(new Vector3(0, 0, -1), 0.25f)
						.SetRelative(true));
			sequence.AppendCallback(() =>{
				nextBattleState(battleState, 0.5f);
				isAnimation = false;
				mEnemyInfo.SetActive(true);
			});
		}



		/// <summary>
		/// Plays a swap in slot changeSlotId: characterId1 is the partner who stays, characterId2
		/// leaves and characterId3 enters. With battle talk on, each of the three talk lines gets a
		/// 3.2 s pause, about 9.6 s plus two 0.5 s moves; with talk off only the moves remain. The
		/// slot's view backs off and fades out, Change reassigns it to the new character, and it
		/// comes back and fades in.
		/// </summary>
		public void ChangeAnimation(int changeSlotId, QuestBattleCharacter characterId1, QuestBattleCharacter characterId2, QuestBattleCharacter characterId3, bool isDeath)
		{
			mGameObjectBlock.SetActive(true);

			//入れ替えキャラ
			Transform changeTransform = GetMainObject(changeSlotId).viewObject.transform;
			SkeletonAnimation changeSkeleton = GetMainObject(changeSlotId).skeletonAnimation;

			Sequence sequence = DOTween.Sequence();
			DOVirtual.DelayedCall(1f, () => {SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_OUT, characterId2.characterId);});
			if (Singleton<UserData>.instance.battleTalkOn) {
				if (mQuestBattleTalk != null) {
					SetText(
						characterId2.characterId, characterId1.characterId,
						characterId2.isMutation, characterId1.isMutation,
						TalkType.OUT_X, isDeath, true, false);
				}
				sequence.AppendInterval(3.2f);
			}

			sequence.Append(
				changeTransform.DOLocalMove(
					new Vector3(0, 0, -5),
					CHARA_MOVE_TIME)
				.SetRelative(true));
			sequence.Join(
				DOTween.To(
					() => changeSkeleton.skeleton.a,
					alpha => changeSkeleton.skeleton.a = alpha,
					0f,
					CHARA_MOVE_TIME));
			sequence.AppendCallback(() =>{
				if (Singleton<UserData>.instance.battleTalkOn) {
					if (mQuestBattleTalk != null) {
						// SE2人目
						SetText(
							characterId2.characterId, characterId3.characterId,
							characterId2.isMutation, characterId3.isMutation,
							TalkType.IN_OUT, isDeath, true, false);
					}
				}
			});
			if (Singleton<UserData>.instance.battleTalkOn) {
				sequence.AppendInterval(3.2f);
			}

			sequence.AppendCallback(() =>{
				SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_IN, characterId3.characterId);//inのボイスを再生
				Change(characterId2, characterId3, changeSlotId);

				if (Singleton<UserData>.instance.battleTalkOn) {
					if (mQuestBattleTalk != null) {
						// SE2人目
						SetText(
							characterId3.characterId, characterId1.characterId,
							characterId3.isMutation, characterId1.isMutation,
							TalkType.IN_X, false, true, true);
					}
				}
			});
			sequence.Join(
				changeTransform.DOLocalMove(
					new Vector3(0, 0, 5),
					CHARA_MOVE_TIME)
				.SetRelative(true));
			sequence.Join(
				DOTween.To(
					() => changeSkeleton.skeleton.a,
					alpha => changeSkeleton.skeleton.a = alpha,
					1f,
					CHARA_MOVE_TIME));
			if (Singleton<UserData>.instance.battleTalkOn) {
				sequence.AppendInterval(3.2f);
			}
			// At the end, either the queued danger cut-in runs, which leaves the battle paused for
			// it, or the popup flag clears and tweens resume. The input block is lifted either
			// way.
			sequence.AppendCallback(() => {
				if (actionNextCutin != null) {
					actionNextCutin(actionTargetClass, actionCutinType);
					actionNextCutin = null;
					isAlreadyDangerCutin = false;
				} else {
					isPopup = false;
					PlayAll();
				}
				mGameObjectBlock.SetActive(false);
			});
		}

		/// <summary>
		/// コンテニュー
		/// </summary>
		private void Continue()
		{
			// Chooses the confirm dialog or the buy dialog by comparing the stone balance with
			// Define.USE_CONTINUE_STONE_NUM.
			if (Singleton<UserData>.instance.stone < Define.USE_CONTINUE_STONE_NUM) {
				NoStone();
			} else {
				EnoughStone();
			}
		}

		/// <summary>
		/// 課金石足りた場合
		/// </summary>
		private void EnoughStone()
		{
			IXVEBEXManager.instance.CreateYesNoDialog("コンティニュー",
			                                      "課金石を" + Define.USE_CONTINUE_STONE_NUM + "個消費して\nコンティニューしますか？" +
			                                      "\n所持課金石:" + Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone, ColorType.YELLOW),
			                                      "はい", this.ContinueYes,
			                                      "いいえ", this.ContinueNo);
		}
		
		/// <summary>
		/// 課金石足りない場合
		/// </summary>
		private void NoStone()
		{
			IXVEBEXManager.instance.CreateYesNoDialog("コンティニュー",
			                                      "課金石が足りません。\n課金石を購入しますか？" +
			                                      "\n必要課金石:" + Define.USE_CONTINUE_STONE_NUM +
			                                      " 所持課金石:" + Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone, ColorType.BULE),
			                                      "はい", this.ShopBuyYes,
			                                      "いいえ", this.ContinueNo);
		}

		public void ShopBuyYes()
		{
			// Both buttons of the shop dialog return to Continue, which checks the balance again.
			IXVEBEXManager.instance.CreateShopDialog("課金石購入", "閉じる", this.Continue, this.Continue);
		}

		/// <summary>
		/// Deducts the stones and clears mutations and deaths from the trophy. Every party card is
		/// restored to full HP, unmutated and waiting, and the battle resumes at TURN_START. The
		/// swap count and the player-skill flag are kept.
		/// </summary>
		public void ContinueYes()
		{
			Singleton<UserData>.instance.stone -= Define.USE_CONTINUE_STONE_NUM;

			battleResultTrophy.listMutation.Clear();
			battleResultTrophy.DeadCount = 0;

			foreach (QuestBattleCharacter currentQuestBattleCharacter in cardsObject) {
				currentQuestBattleCharacter.SetHpPercentage(100);
				currentQuestBattleCharacter.isMutation = false;
				currentQuestBattleCharacter.ViewMutation();
				currentQuestBattleCharacter.state = CharacterState.CHAR_WAIT;
				currentQuestBattleCharacter.ViewImageDead();
			}

			nextBattleState(BattleState.BATTLE_TURN_START);
			isPopup = false;
			isAnimation = false;
			PlayAll();
		}

		/// <summary>
		/// Plays the loss sound and the leader's loss voice, then reports the defeat.
		/// </summary>
		public void ContinueNo()
		{
			SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("se/jin_lose"), 0);
			Debug.Log("leaderCharacterId:" + leaderCharacterId);
			SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_LOSE, leaderCharacterId);
			StartCoroutine(coContinueNo());
		}
		/// <summary>
		/// Reports result -1 with the trophy data, then plays the failure animation and kills all
		/// tweens; this coroutine does not change the screen.
		/// </summary>
		IEnumerator coContinueNo()
		{
			// API
			yield return SingletonMonoBehaviour<APIManager>.instance.APIBattleResult(
				-1,
				battleResultTrophy.listMutation, battleResultTrophy.ChangeCount,
				battleResultTrophy.isPlayerSkill ? 1 : 0, battleResultTrophy.DeadCount, 0);

			// 適当に偶数を渡してるだけ。
			TutorialManager.instance.StageSelect1(6);

			Time.timeScale = 1.0f;
			isAnimation = true;
			GameObject go = Utility.Instantiate(mAnimationBattleFailure, mTopTransform);
			Animator animator = go.GetComponent<Animator>();
			while(true)
			{
				AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					break;
				}
			}
			// DGTweenを全て削除
			DOTween.KillAll(false);
		}

		/// <summary>
		/// バフなどの有効ターン数を減らす(有効ターン数：0のものは削除
		/// </summary>
		void MinusSupportTurn(
			)
		{
			// Each character has three support slots indexed by SupportType; index 2 is the
			// restraint that CanPlayerAttack checks. Bench members tick too. Example: turn 1
			// becomes 0, so param, isOn and the icon are cleared; a slot already at 0 goes to -1
			// and is reset to 0.
			foreach (QuestBattleCharacter battleCharacter in cardsObject) {
				if (battleCharacter != null) {
					if (battleCharacter.state == CharacterState.CHAR_DEAD) {
						// 死んでたらアイコンを非表示
						battleCharacter.SetAllSupportIcon(false);
						continue;
					}

					for (int iSupI = 0; iSupI < 3; iSupI++) {
						battleCharacter.battleSupports[iSupI].turn--;
						if (battleCharacter.battleSupports[iSupI].turn <= 0) {
							//効果時間が0つまり解除状態
							battleCharacter.battleSupports[iSupI].param = 0;
							battleCharacter.battleSupports[iSupI].isOn = false;
							battleCharacter.battleSupports[iSupI].turn = 0;

							// アイコン
							battleCharacter.SetActiveSupportIcon((SupportType)iSupI, false);
						}
					}
				}
			}
			// Enemy slots follow the same rule.
			foreach(QuestBattleCharacter battleCharacter in enemyObject) {
				if (battleCharacter != null) {
					if (battleCharacter.state == CharacterState.CHAR_DEAD) {
						// 死んでたらアイコンを非表示
						battleCharacter.SetAllSupportIcon(false);
						continue;
					}
					for(int iSupI=0; iSupI<3; iSupI++)
					{
						battleCharacter.battleSupports[iSupI].turn--;
						if(battleCharacter.battleSupports[iSupI].turn <= 0)
						{
							//効果時間が0つまり解除状態
							battleCharacter.battleSupports[iSupI].param = 0;
							battleCharacter.battleSupports[iSupI].isOn = false;
							battleCharacter.battleSupports[iSupI].turn = 0;

							// アイコン
							battleCharacter.SetActiveSupportIcon((SupportType)iSupI, false);
						}
					}
				}
			}
		}


		/// <summary>
		/// Lowers each living card's skill cooldown by one, bench included, but never below zero
		/// (2, 1, 0, 0). Only party cards refresh their on-screen count.
		/// </summary>
		void MinusSkillTurn()
		{
			foreach(QuestBattleCharacter battleCharacter in cardsObject) {
				if (battleCharacter != null) {
					if (battleCharacter.state == CharacterState.CHAR_DEAD) {
						continue;
					}
					// スキルターン表示処理
					battleCharacter.needTurn--;
					if (battleCharacter.needTurn < 0) {
						battleCharacter.needTurn = 0;
					}

					battleCharacter.ViewSkillNeedTurn();
				}
			}

			foreach (QuestBattleCharacter battleCharacter in enemyObject) {
				if (battleCharacter != null) {
					if (battleCharacter.state == CharacterState.CHAR_DEAD) {
						continue;
					}
					battleCharacter.needTurn--;
					if (battleCharacter.needTurn < 0) {
						battleCharacter.needTurn = 0;
					}
				}
			}
		}

		/// <summary>
		/// 敵キャラの弥次
		/// </summary>
		/// <param name="type">Type.</param>
		public void SetYaji(BattleTalkChange.CHANGE_TYPE type)
		{
			// 控えの中から何かに割り込み
			Dictionary<QuestBattleCharacter, float> dicWeight = new Dictionary<QuestBattleCharacter, float>();
			// Candidates are living bench members, each with weight 1; the chosen one shows a
			// master-data heckle line for the given change type.
			foreach(QuestBattleCharacter battleCharacter in cardsObject) {
				if (battleCharacter.slotID == -1 && battleCharacter.state != CharacterState.CHAR_DEAD) {
					dicWeight.Add(battleCharacter, 1f);
				}
			}
			if (dicWeight.Count > 0) {
				QuestBattleCharacter choice = Utility.DetermineFromDict(dicWeight);
				string tmpStr = Singleton<MasterData>.instance.GetGayaTalkByCharacterIdAndType(choice.characterId - 13100999, type);
				choice.SetSubTalk(tmpStr);
			}
		}

		/// <summary>
		/// プレイヤーの弥次
		/// </summary>
		/// <param name="characterId1">Character id 1.</param>
		/// <param name="characterId2">Character id 2.</param>
		/// <param name="type">Type.</param>
		public void SetPlayerGaya(int characterId1, int characterId2, BL.MD.BattleTalk.TalkType type)
		{
			// The player heckle needs battle talk on and a prefab, and it yields to any bubble
			// already under the BattleTalk child.
			if (Singleton<UserData>.instance.battleTalkOn && mTalkGayaPlayer != null) {

				// バトルトークがあるならば出ない
				if (mPlayerTransform.Find("BattleTalk").childCount > 0) { 
					return;
				}

				// Partner level is clamped into 1..MAX_PARTNER_LEVEL before the talk lookup, so a
				// value of 0 becomes 1.
				int partnerValue = Singleton<UserData>.instance.GetUserPartnerValue(characterId1, characterId2);
				// PartnerValueが0以下になるコンビはない
				if (partnerValue <= 0) {
					partnerValue = 1;
				}
				// 超えることは今現在ありえないが、念のため
				if (partnerValue > Define.MAX_PARTNER_LEVEL) {
					partnerValue = Define.MAX_PARTNER_LEVEL;
				}

				string playerTalk = Singleton<MasterData>.instance.GetPlayerGaya(type, partnerValue);
				GameObject go = Utility.Instantiate(mTalkGayaPlayer, new Vector3(0, -100.0f, 0), Vector3.zero, Vector3.one, mPlayerTransform.Find("BattleTalk"));
				QuestBattleTalk qbt = go.GetComponent<QuestBattleTalk>();
				qbt.SetText(playerTalk);
			}
		}

		/// <summary>
		/// かばうチェック
		/// </summary>
		/// <returns>The protect.</returns>
		/// <param name="protectUp">Protect up.</param>
		/// <param name="targetSlotID">Target slot I.</param>
		public bool isCheckProtect(float protectUp, int targetSlotID)
		{
			// チュートリアルの場合はかばわない
			if (isTutorial) {
				return false;
			}
			// The protector is always the other main slot (0 and 1 swap), and it must exist and be
			// alive. Both HP ratios, their partner level and protectUp go to
			// QuestBattleDefine.IsProtect. Example: 30/100 for the target and 80/100 for the
			// protector pass 0.3 and 0.8.
			QuestBattleCharacter myBattleCharacter = null;
			myBattleCharacter = GetMainObject(targetSlotID);
			QuestBattleCharacter protectBattleCharacter = null;
			protectBattleCharacter = GetMainObject((targetSlotID == 0) ? 1 : 0);

			if (myBattleCharacter == null || protectBattleCharacter == null) {
				return false;
			}
			// かばう味方が場にいない場合
			if (protectBattleCharacter.state == CharacterState.CHAR_DEAD) {
				return false;
			}

			// 絆度
			int partnerValue = Singleton<UserData>.instance.GetUserPartnerValue(myBattleCharacter.characterId, protectBattleCharacter.characterId);
			// かばうとき専用SE
			bool isProtect = QuestBattleDefine.IsProtect(
				 (float)myBattleCharacter.hp / (float)myBattleCharacter.maxHp
				,(float)protectBattleCharacter.hp / (float)protectBattleCharacter.maxHp
				,partnerValue
			    ,protectUp);
			if (isProtect) {
				SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_PROTECT, protectBattleCharacter.characterId);
			}
			return isProtect;
		}
		/// <summary>
		/// 追撃チェック
		/// </summary>
		/// <param name="targetSlotID"></param>
		/// <returns></returns>
		public bool isCheckAddAttack(int targetSlotID)
		{
			// チュートリアルの場合は追撃しない
			if (isTutorial) {
				return false;
			}
			// Same pairing as isCheckProtect, but both members must be alive. The result comes
			// from QuestBattleDefine.IsAddAttack on their partner level, unless the debug flag
			// forces a single true.
			QuestBattleCharacter myBattleCharacter = null;
			myBattleCharacter = GetMainObject(targetSlotID);
			QuestBattleCharacter protectBattleCharacter = null;
			protectBattleCharacter = GetMainObject((targetSlotID == 0) ? 1 : 0);
			
			if (myBattleCharacter == null || protectBattleCharacter == null) {
				return false;
			}
			// かばう味方が場にいない場合
			if (myBattleCharacter.state == CharacterState.CHAR_DEAD || protectBattleCharacter.state == CharacterState.CHAR_DEAD) {
				return false;
			}
			// 絆度
			int partnerValue = Singleton<UserData>.instance.GetUserPartnerValue(myBattleCharacter.characterId, protectBattleCharacter.characterId);
			// 追撃


			bool addAttack = QuestBattleDefine.IsAddAttack(partnerValue);
			if (isDebugForceAddAttack) {
				isDebugForceAddAttack = false;
				return true;
			} else {
				return addAttack;
			}
		}

		public int GetOpponentCharacterId(int mySlotId)
		{
			return GetOpponentCharacter(mySlotId).characterId;
		}
		/// <summary>
		/// Returns the other main-slot party member, not an enemy; any slot other than 0 or 1 gives
		/// null.
		/// </summary>
		public QuestBattleCharacter GetOpponentCharacter(int mySlotId)
		{
			QuestBattleCharacter attackBattleCharacter = null;
			if (mySlotId == 1) {
				attackBattleCharacter = cardsObject.FirstOrDefault(elem => elem.slotID == 0);
			} else if (mySlotId == 0) {
				attackBattleCharacter = cardsObject.FirstOrDefault(elem => elem.slotID == 1);
			}
			return attackBattleCharacter;
		}

		/// <summary>
		/// existPlayer1 and existPlayer2 are true when that main slot's member is dead. If both are
		/// dead, bench replacements fill slot 0 and then slot 1 at once, or the battle is lost when
		/// none exists. If one is dead, a swap cut-in brings in a bench member picked by partner
		/// level with the survivor. Returns true only for the loss.
		/// </summary>
		private bool TurnStartPlayer()
		{
			// 戦闘可能キャラの確認
			bool existPlayer1 = false;
			QuestBattleCharacter player1 = cardsObject.FirstOrDefault(elem => elem.slotID == 0);
			if (player1 == null) {
				Debug.LogError("ERROR: TurnStartPlayer questBattleCharacter1");
				return false;
			}
			if (player1.state == CharacterState.CHAR_DEAD) {
				existPlayer1 = true;
			}

			bool existPlayer2 = false;
			QuestBattleCharacter player2 = cardsObject.FirstOrDefault(elem => elem.slotID == 1);
			if (player2 == null) {
				Debug.LogError("ERROR: TurnStartPlayer questBattleCharacter2");
				return false;
			}
			if (player2.state == CharacterState.CHAR_DEAD) {
				existPlayer2 = true;
			}

			// 二人とも死んでた場合は交代キャラが二人しかいない場合
			// (交代しているので戦闘に出きるキャラがいるはず)
			if (existPlayer1 && existPlayer2) {
				// Slot 0's replacement is weighted by its partner level with player2, and slot 1's
				// by its partner level with player1, who is already on the bench after the first
				// Change.
				QuestBattleCharacter questBattleCharacter = GetPartnerSlotId(player2);
				if (questBattleCharacter != null) {
					Change(player1, questBattleCharacter, 0);

					questBattleCharacter = GetPartnerSlotId(player1);
					if (questBattleCharacter != null) {
						Change(player2, questBattleCharacter, 1);
					}
				} else {
					// 負けにして感じ
					nextBattleState(BattleState.BATTLE_PLAYER_LOSE);
					return true;
				}
			} else if (existPlayer1) {
				// 交代キャラを探す
				QuestBattleCharacter questBattleCharacter = GetPartnerSlotId(player2);
				if (questBattleCharacter != null) {
					SetChangeCutin(player2, questBattleCharacter, player1, 0);
				}
			} else if (existPlayer2) {
				// 交代キャラを探す
				QuestBattleCharacter questBattleCharacter = GetPartnerSlotId(player1);
				if (questBattleCharacter != null) {
					SetChangeCutin(player1, questBattleCharacter, player2, 1);
				}
			}

			return false;
		}

		/// <summary>
		/// Sends outCharacter to the bench (-1) and puts inCharacter in slotId. The incoming card
		/// then takes the slot's shared view and its SkeletonAnimation and reloads its Spine data,
		/// mutation look, animation and sprite, while the outgoing card loses its view reference.
		/// </summary>
		private void Change(QuestBattleCharacter outCharacter, QuestBattleCharacter inCharacter, int slotId)
		{
			// 入れ替わるキャラをbench枠に落とす
			outCharacter.slotID = -1;
			// 交代キャラは昇格させる
			inCharacter.slotID = slotId;

			// MAINビューを再配置する
			outCharacter.ViewImageMain();
			inCharacter.ViewImageMain();

			// 落とす側のモデルをクリア
			outCharacter.viewObject = null;

			//Mainビューを更新してあるので、こっちを再生成。
			inCharacter.viewObject = mainViewObject[slotId];
			inCharacter.skeletonAnimation = mainViewObject[slotId].GetComponent<SkeletonAnimation>();
			inCharacter.SetCharacterSpineData();

			inCharacter.ViewMutation();
			inCharacter.SetSpineAnimation();
			inCharacter.SetSprite(BattleSide.PLAYER_SIDE, inCharacter.characterId);

			// 変異パーティクルだけはガチャ効果内で処理すると消される謝罪。
			DOVirtual.DelayedCall(0.1f, () => inCharacter.SetBloodMaterial(inCharacter.bloodType));
		}

		/// <summary>
		/// Picks a bench replacement for the partner of questBattleCharacter. Each living bench
		/// card is weighted by partner level times HP ratio; example: level 3 at 50/100 gives 1.5
		/// and level 2 at 100/100 gives 2.0, and the map goes to Utility.DetermineFromDict. Returns
		/// null with no candidate. On the scripted tutorial swap turn it returns the card at
		/// tutorialAction.changeSlot instead.
		/// </summary>
		private QuestBattleCharacter GetPartnerSlotId(QuestBattleCharacter questBattleCharacter)
		{
			// チュートリアル中は強制的に交代
			if (isTutorialBattle2 && tutorialAction.changeTurn == turnCount) {
				return cardsObject[tutorialAction.changeSlot];
			}

			UserData userData = Singleton<UserData>.instance;
			Dictionary<QuestBattleCharacter, float> dicWeight = new Dictionary<QuestBattleCharacter, float>();
			float weightAmt = 0;

			foreach(QuestBattleCharacter card in cardsObject) {
				if (card.slotID >= 0) {
					// 戦闘に出ているキャラなので排除
					continue;
				}
				if (card.state == CharacterState.CHAR_DEAD) {
					// 死んだキャラなので排除
					continue;
				}

				float hp = (float)card.hp / (float)card.maxHp;
				int partnerValue = userData.GetUserPartnerValue(questBattleCharacter.characterId, card.characterId);
				Debug.Log(String.Format("ID:{0}  リンクレベル:{1}  HP割合:{2}", card.characterId, partnerValue, hp));
				dicWeight.Add(card, partnerValue * hp);
				weightAmt += partnerValue * hp;
			}

			// 控えがいない場合はnullを返す
			if (dicWeight.Count <= 0) {
				return null;
			}

			QuestBattleCharacter answerQuestBattleCharacter = Utility.DetermineFromDict(dicWeight);
			Debug.Log("answerQuestBattleCharacter:" + answerQuestBattleCharacter.characterId);
			return answerQuestBattleCharacter;
		}

		/// <summary>
		/// Sets the state and adds the wait to any wait already pending, so a cut-in callback's
		/// delay and a state change's delay add up; the new state runs once the total has passed.
		/// </summary>
		void nextBattleState(BattleState _battleState, float wait = 0.0f)
		{
			battleState = _battleState;
			battleWaitTime += wait;
		}

		public void AddBattleWaitTime(float wait = 0.0f)
		{
			battleWaitTime += wait;
		}
		/// <summary>
		/// Does nothing when no party member holds memberSlot.
		/// </summary>
		public void CharAttack(int memberSlot, int targetSlot)
		{
			QuestBattleCharacter questBattleCharacter = cardsObject.FirstOrDefault(elem => elem.slotID == memberSlot);
			if (questBattleCharacter != null) {
				DoAttack(BattleSide.PLAYER_SIDE, memberSlot, targetSlot);
			}
		}
		public void EnemyAttack(int memberSlot, int targetSlot)
		{
			if (enemyObject[memberSlot] != null) {
				Debug.Log("EnemyAttack");
				DoAttack(BattleSide.ENEMY_SIDE, memberSlot, targetSlot);
			}
		}

		/// <summary>
		/// バトル時の攻撃に関する処理
		/// </summary>
		/// <param name="side">味方:PLAYER_SIDE 敵:ENEMY_SIDE</param>
		/// <param name="memberSlot">味方 0~2</param>
		public void DoAttack(BattleSide side, int memberSlot, int targetSlot)
		{
			// 使用型
			Transform charTransform = null;
			Transform oppTransform = null;

			// Playerなら自分かメイン、対戦相手は敵。
			if (side == BattleSide.PLAYER_SIDE) {
				// A player attacks from a main slot into an enemy slot, and an enemy does the
				// reverse. Each transform must carry a QuestBattleCharacter; a missing one logs an
				// error and aborts the attack.
				charTransform = GetMainObject(memberSlot).transform;
				oppTransform = enemyObject[targetSlot].transform;
			} else {
				charTransform = enemyObject[memberSlot].transform;
				oppTransform = GetMainObject(targetSlot).transform;
			}

			// バトルキャラクターの特定
			if (charTransform == null) {
				Debug.LogError("charTransform not exist");
				return;
			}
			QuestBattleCharacter battleCharacter = charTransform.GetComponent<QuestBattleCharacter>();
			if (battleCharacter == null) {
				Debug.LogError("battleCharacter not exist");
				return;
			}
			QuestBattleCharacter oppCharacter = oppTransform.GetComponent<QuestBattleCharacter>();
			if (oppCharacter == null) {
				Debug.LogError("oppCharacter not exist");
				return;
			}

			if (side == BattleSide.PLAYER_SIDE) {
				// 攻撃型
				AttackTyep attackType = AttackTyep.NORMAL;


				//攻撃型の確認
				if (battleCharacter.CurSkill != null) {
					// ADD outranks SKILL, which outranks NORMAL, so a follow-up attack uses the
					// link cut-in even when a skill is armed.
					attackType = AttackTyep.SKILL;
				}
				if (isAddAttack) {
					attackType = AttackTyep.ADD;
				}

				switch (attackType) {
					//通常攻撃
				case AttackTyep.NORMAL:
					battleCharacter.Attack(oppCharacter);
					break;
					//スキル攻撃
				case AttackTyep.SKILL:
					// スキル名を表示
					if (Singleton<UserData>.instance.battleCutinOn) {
						// With cut-ins on, ScreenUpdate halts and tweens pause until the cut-in
						// calls back. The attack lands in that callback, which resumes play and
						// adds 0.5 s of wait.
						isSkillCutin = true;
						PauseAll();

						SkillCutinAnimation skillCutin = Utility.Instantiate(mSkillCutinAnimation, ScreenRoot.instance.battleTopTransform).GetComponent<SkillCutinAnimation>();
						if (skillCutin != null) {
							SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("battle_se/se_skill_cutin"), 0.0f);
							skillCutin.SetUp(() => {
								battleCharacter.Attack(oppCharacter);
								isSkillCutin = false;
								PlayAll();
								battleWaitTime += 0.5f;
							}, battleCharacter.cardId, battleCharacter.characterId, battleCharacter.isMutation);
						}
					} else {
						battleCharacter.Attack(oppCharacter);
					}
					break;
					//追加攻撃
				   case AttackTyep.ADD:
					if (Singleton<UserData>.instance.battleCutinOn) {
						isSkillCutin = true;
						PauseAll();
						LinkAttackCutinAnimation animation = Utility.Instantiate(mLinkAttackCutinAnimation, ScreenRoot.instance.battleTopTransform).GetComponent<LinkAttackCutinAnimation>();
						if (animation != null) {
							// The link cut-in shows the attacker together with its current
							// main-slot partner.
							QuestBattleCharacter pairBattleCharacter = null;
							if (battleCharacter.slotID == 0) {
								pairBattleCharacter = GetMainObject(1);
							} else {
								pairBattleCharacter = GetMainObject(0);
							}

							SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("battle_se/se_skill_cutin"), 0.0f);
							animation.SetUp(() => {
								battleCharacter.Attack(oppCharacter);
								isSkillCutin = false;
								PlayAll();
								battleWaitTime += 0.5f;
							}, battleCharacter.characterId, pairBattleCharacter.characterId, battleCharacter.isMutation, pairBattleCharacter.isMutation);
						}
					} else {
						battleCharacter.Attack(oppCharacter);
					}
					break;
				default:
					break;
				}

			} else {
				// Enemies have no cut-in; skill and normal attacks both go straight to Attack.
				AttackTyep attackType = AttackTyep.NORMAL;


				if (battleCharacter.CurSkill != null) {
					attackType = AttackTyep.SKILL;
				}

				switch (attackType) {
				//通常攻撃
				case AttackTyep.NORMAL:
					battleCharacter.Attack(oppCharacter);
					break;
				//スキル攻撃
				case AttackTyep.SKILL:
					battleCharacter.Attack(oppCharacter);
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Returns the first living main member in slot order, else leaderCharacterId.
		/// </summary>
		private int GetVoiceCharacterID()
		{
			QuestBattleCharacter questBattleCharacter = GetMainObject(0);
			if (questBattleCharacter != null && questBattleCharacter.state != CharacterState.CHAR_DEAD) {
				return questBattleCharacter.characterId;
			}
			QuestBattleCharacter questBattleCharacter2 = GetMainObject(1);
			if (questBattleCharacter2 != null && questBattleCharacter2.state != CharacterState.CHAR_DEAD) {
				return questBattleCharacter2.characterId;
			}
			return leaderCharacterId;
		}

		/// <summary>
		/// Builds the tutorial party from the bundled user-card JSON of the current tutorial
		/// battle. The first card is the leader and its partnerId becomes leaderCharacterId, and
		/// the party gets one player-skill use.
		/// </summary>
		private void SetTutorialBattleTeam(bool isTutorialBattle1)
		{
						battleTeamList = new List<BattleTeam>();

						TextAsset textAsset;
						if (isTutorialBattle1) {
								textAsset = Resources.Load("TutorialData/Battle1/Tutorial_UserCard") as TextAsset;
						}else if(isTutorialBattle2){
								textAsset = Resources.Load("TutorialData/Battle2/Tutorial_UserCard") as TextAsset;
						} else {
								textAsset = Resources.Load("TutorialData/Battle3/Tutorial_UserCard") as TextAsset;
						}

						JsonNode node = JsonNode.Parse(textAsset.text);

						// 戻り値の用意
						tutorialCards = new List<UserCard>();

						if (node != null && node.Count > 0) {
								foreach (JsonNode element in node) {
										UserCard userCard = new UserCard(element);
										tutorialCards.Add(userCard);
								}
						}

						int i = 0;
						foreach (UserCard card in tutorialCards) {
								battleTeamList.Add(new BattleTeam(i == 0, card.uniqueId, card.partnerId, card));
								if (i == 0) {
										leaderCharacterId = card.partnerId;
								}
								i++;
						}
						playerSkillNum = 1;
				}

		/// <summary>
		/// 戦闘で使用するパーティ情報を取得。
		/// </summary>
		private void SetBattleTeam()
		{
						UserData userData = Singleton<UserData>.instance;
						// Deck ids are 1-based, so selectdeck is offset by one.
						UserDeck deckResponce = userData.GetDeckById(Singleton<UserData>.instance.selectdeck + 1);

						battleTeamList = new List<BattleTeam>();
						// Five deck slots; a card id of 0 is an empty slot and is skipped. Slot 0
						// is the leader and supplies leaderSkill and leaderCharacterId.
						for (int iSkl = 0; iSkl < 5; iSkl++) {
								if (deckResponce.cards[iSkl] != 0) {
										UserCard userCard = userData.GetCardkById(deckResponce.cards[iSkl]);
					


										battleTeamList.Add(
												new BattleTeam(iSkl == 0, 
										              deckResponce.cards[iSkl], 
										              userCard.GetCharaTypeId(),
										              userCard));
										if (iSkl == 0) {
												leaderSkill = userData.GetCardkById(deckResponce.cards[iSkl]).GetLeaderSkill();
												leaderCharacterId = userCard.partnerId;
												Debug.Log("leaderCharacterId:" + leaderCharacterId);
										}
								}
						}
						playerSkillNum = 1;
						// SKILL_UP raises the player-skill uses from 1 to 2; PROTECT_UP changes
						// nothing here.
						switch (leaderSkill.type) {
						case LeaderSkill.Type.PROTECT_UP:
								// ガード発動確率アップ
								break;
						case LeaderSkill.Type.SKILL_UP:
								//スキルターンの回数が変化するスキル
								playerSkillNum++;
								break;
						}
				}

		/// <summary>
		/// 敵を配置する
		/// </summary>
				private void SetEnemy() {
						// Each dead or never-filled enemy slot takes the first unspawned entry of
						// the current wave. For coins, each spawn takes oneDropMoney from maxGold,
						// and when the remainder falls below one share it is added to that drop.
						// Example: 1000 over 3 enemies gives 333, 333, then 333 + 1.
						foreach (QuestBattleCharacter bc in enemyObject) {
								if (bc.state == CharacterState.CHAR_DEAD || bc.state == CharacterState.CHAR_INIT) {
										foreach (Wave wave in otherStage.totalWave[currentWave - 1].wave) {
							
												if (wave.isAppear == false) {
									int gold = oneDropMoney;
									maxGold -= oneDropMoney;
									if (maxGold < oneDropMoney) {
										gold += maxGold;
									}
									bc.questBattleMain = this;
									bc.SetEnemy(wave, gold, wave.isBoss);
									bc.SetHpPercentage(100f);
									bc.state = CharacterState.CHAR_WAIT;
									bc.viewObject = bc.gameObject;
													bc.InitSupport();
													bc.mTextCharaName.text = String.Format ("{0}", wave.name);
													// 見た目に反映
													wave.isAppear = true;
													Sequence sequence = DOTween.Sequence();
													// The new enemy fades in from transparent to opaque
													// over 0.5 s.
													bc.skeletonAnimation.skeleton.a = 0;
													sequence.Append(DOTween.To(() => bc.skeletonAnimation.skeleton.a, alpha => bc.skeletonAnimation.skeleton.a = alpha, 1, 0.5f));
													// break fills this slot with a single entry and
													// moves on to the next slot.
													break;
												}
										}
								}
						}
				}

				/// <summary>
				///  生存してる敵が居るかチェック
				/// </summary>
				/// <returns></returns>
				private bool CheckExistEnemy() {
						foreach (QuestBattleCharacter bc in enemyObject) {
								if (bc.state != CharacterState.CHAR_DEAD && bc.state != CharacterState.CHAR_INIT) {
										return true;
								}
						}
						return false;
				}

				/// <summary>
				/// 死んだ敵が居るかチェック
				/// </summary>
				/// <returns></returns>
				private bool CheckDeadEnemy() {
						// Only CHAR_DEAD counts here, so a never-filled slot (CHAR_INIT) does not
						// trigger a refill in TURN_START's live-enemy branch.
						foreach (QuestBattleCharacter bc in enemyObject) {
								if (bc.state == CharacterState.CHAR_DEAD) {
										return true;
								}
						}
						return false;
				}

		/// <summary>
		/// まだ沸いてない敵がいるかチェック
		/// </summary>
		/// <returns></returns>
		private bool CheckCurrentWaveExistEnemy()
		{
			// Only the current wave's entries are checked.
			foreach (Wave wave in otherStage.totalWave[currentWave - 1].wave ) {
				if (wave.isAppear == false) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 攻撃対象の敵キャラを取得
		/// </summary>
		/// <returns></returns>
		private int GetTargetEnemySlot(int slot)
		{
			// 生きてる敵を探す
			List<int> enemySlotItr = new List<int>();
			// Collects the slotID of every live enemy; example: with slot 1 dead the list is [0],
			// so 0 is returned. A tutorial target for this turn replaces the random pick unless it
			// is -1.
			foreach (QuestBattleCharacter bc in enemyObject) {
				if (bc.state != CharacterState.CHAR_DEAD && bc.state != CharacterState.CHAR_INIT) {
					enemySlotItr.Add(bc.slotID);
				}
			}
			// 敵が居ない場合はダメ
			if (enemySlotItr.Count == 0) {
				return -1;
			}

			// チュートリアルならば上書き
			if (isTutorial) {
				int targetSlot = GetTutorialTarget(true, slot);
				if (targetSlot != -1) {
					return targetSlot;
				}
			}

			// ランダム選出
			return enemySlotItr[UnityEngine.Random.Range(0, enemySlotItr.Count)];
		}

		/// <summary>
		/// ターゲットにするプレイヤーキャラをスロット番号で返す
		/// </summary>
		/// <returns></returns>
		private int GetTargetPlayerSlot(int slot)
		{
			// 生きてる味方を探す
			List<QuestBattleCharacter> memberSlot_1 = new List<QuestBattleCharacter>();
			// Only main-slot party members that are neither dead nor uninitialised can be
			// targeted.
			foreach(QuestBattleCharacter bc in cardsObject) {
				if (bc.slotID >= 0 && bc.state != CharacterState.CHAR_DEAD && bc.state != CharacterState.CHAR_INIT) {
					memberSlot_1.Add(bc);
				}
			}
			// 味方が居ない場合はダメ
			if (memberSlot_1.Count == 0) {
				return -1;
			}

			// チュートリアルならば上書き
			if (isTutorial) {
				int targetSlot = GetTutorialTarget(false, slot);
				if (targetSlot != -1) {
					return targetSlot;
				}
			}

			// 今のところはランダム・・・
			QuestBattleCharacter target = new QuestBattleCharacter();

			// The switch subject is the constant RANDOM, so a random living main member is chosen.
			switch (EnemyTarget.RANDOM) {
			case EnemyTarget.RANDOM:
				target = memberSlot_1[UnityEngine.Random.Range(0, memberSlot_1.Count)];
				break;
			case EnemyTarget.HP_LOW:
				int minHP = memberSlot_1.Min(elem => elem.hp);
				target = memberSlot_1.FirstOrDefault(elem => elem.hp == minHP);
				break;
			default:
				target = memberSlot_1[UnityEngine.Random.Range(0, memberSlot_1.Count)];
				break;
			}
			// 見つからなかった場合はバグな為、-1
			if (target == null) {
				return -1;
			}
			return target.slotID;
		}

		private void Init() {
						battleState = BattleState.BATTLE_INIT;
				}

				/// <summary>
				/// Removes the old slot objects a frame apart, then builds one card per team entry.
				/// Tutorial parties put their first two cards in slots 0 and 1; other parties use
				/// the card ids stored as battleMain1Id and battleMain2Id, and every other card
				/// goes to the bench.
				/// </summary>
				public IEnumerator InitPlayerCharacter() {
						playerInitOk = false;

						yield return null;

						// 既存のメインキャラ消しこみ。
						for (int iSlot = 0; iSlot < 2; iSlot++) {
								// Destroy takes effect at the end of the frame, so each removal is
								// followed by a yield.
								RemoveChar(0, iSlot);
								yield return null;
						}

						// プレイヤー生成
						cardsObject = new List<QuestBattleCharacter>();
						
						if (isTutorial) {
							for(int iTull=0; iTull<battleTeamList.Count; iTull++) {
								int slotId = -1;
								if (iTull == 0) {
									slotId = 0;
								} else if (iTull == 1) {
									slotId = 1;
								}
								QuestBattleCharacter questBattleCharacter = TutorialNewCard(iTull, battleTeamList[iTull], slotId);
								cardsObject.Add(questBattleCharacter);
								questBattleCharacter.SetHpPercentage(100f);
								if (questBattleCharacter.slotID == 0 || questBattleCharacter.slotID == 1) {
									questBattleCharacter.SetSprite(BattleSide.PLAYER_SIDE, battleTeamList[iTull].characterId);
								}
							}
						} else {
						for (int iTull = 0; iTull < battleTeamList.Count; iTull++) {
								QuestBattleCharacter questBattleCharacter;
								if(Singleton<UserData>.instance.battleMain1Id == battleTeamList[iTull].uniqueCardId) {
										questBattleCharacter = NewCard(iTull, battleTeamList[iTull], 0);
								}else  if (Singleton<UserData>.instance.battleMain2Id == battleTeamList[iTull].uniqueCardId) {
										questBattleCharacter = NewCard(iTull, battleTeamList[iTull], 1);
								} else {
										questBattleCharacter = NewCard(iTull, battleTeamList[iTull], -1);
								}
								cardsObject.Add(questBattleCharacter);
								if (questBattleCharacter != null) {
										questBattleCharacter.SetHpPercentage(100f);
										if (Singleton<UserData>.instance.battleMain1Id == battleTeamList[iTull].uniqueCardId ||
										    Singleton<UserData>.instance.battleMain2Id == battleTeamList[iTull].uniqueCardId) {
												questBattleCharacter.SetSprite(BattleSide.PLAYER_SIDE, battleTeamList [iTull].characterId);
										}
								}
						}
						}
						playerInitOk = true;
				}
				/// <summary>
				/// Builds a card the same way as NewCard, but takes the user card from the tutorial
				/// BattleTeam instead of the user's card list.
				/// </summary>
				public QuestBattleCharacter TutorialNewCard(int iSlot, BattleTeam battleTeam, int slotId = -1) {
								GameObject game = Utility.Instantiate(mCards, Vector3.zero, Vector3.zero, Vector3.one, mMainGroup.transform, true, "MainCard_" + iSlot.ToString());
								Transform tmpTransform = game.transform.Find("PushView/PlayerInfo").transform;
								tmpTransform.SetParent(mDetailPlayer);
		
								QuestBattleCharacter chara = game.GetComponent<QuestBattleCharacter>();
								chara.questBattleMain = this;
								chara.isLeader = battleTeam.isLeader;
								chara.slotID = slotId;
								// 変異ゲージ設定
								chara.mutation = 0f;
								chara.isMutation = false;
								// カード情報取得
								UserCard userCard = battleTeam.userCard;
								Debug.Log("userCard.cardId:" + userCard.cardId);

								Card card = Singleton<MasterData>.instance.GetCardById(userCard.cardId);
								Skill skill = Singleton<MasterData>.instance.GetSkillById(card.skillId);
								Skill skill2 = Singleton<MasterData>.instance.GetSkillById(card.skillId2);

								chara.uniqueId = battleTeam.uniqueCardId;
								chara.cardId = card.id;
								chara.level = userCard.GetLevel();
								chara.attribute = card.attribute;
								chara.maxHp = userCard.GetHp();
								chara.hp = userCard.GetHp();
								chara.atk = userCard.GetAtk();
								chara.def = userCard.GetDef();
								chara.SetLeaderSkill(leaderSkill);
								//scardName
								chara.mTextSkillName.text = skill.name;
								chara.mTextSkillFlavor.text = skill.flavor;
								//mTextCharaName
								chara.mTextCharaName.text = Singleton<MasterData>.instance.GetCharacterById(battleTeam.characterId).GetFullName();
								chara.viewObject = (slotId != -1 ? mainViewObject[slotId] : null);
								if (chara.viewObject != null) {
										SkeletonAnimation skeleton = mainViewObject[slotId].GetComponent<SkeletonAnimation>();
										if (skeleton != null) {
												chara.skeletonAnimation = mainViewObject[slotId].GetComponent<SkeletonAnimation>();
										}
								}
								Character characterByType = Singleton<MasterData>.instance.GetCharacterById(card.GetCharaTypeId());
								chara.characterId = characterByType.resourceId;
								chara.maxNeedTurn = skill.needTurn;
								// Each skill level above 1 cuts one turn from the cooldown, with a
								// floor of 1. Example: needTurn 5 at skill level 3 gives 3, and at
								// level 7 gives 1.
								chara.maxNeedTurn -= (userCard.skillLevel - 1);
								if (chara.maxNeedTurn < 1) {
										chara.maxNeedTurn = 1;
								}
								chara.SetNeedTurn(1);
								chara.skillId = skill.id;
								chara.skillMutationId = skill2.id;

								// 捕捉モンスターのモデル読み込み
								// メインビューを貼り付け２
								chara.ViewImageMain();
								chara.SetCharaIcon(BattleResourceList.CharaIconType.NORMAL_HIGH);
								chara.SetCharacterSpineData();
								chara.InitSupport();
								// 初期は非表示
								chara.ViewImageDead();
				
								return chara;
						}

				/// <summary>
				/// Instantiates a card, moves its PlayerInfo panel into mDetailPlayer and fills in
				/// stats, skill text and ids from user and master data; only slots 0 and 1 get a
				/// main view and skeleton.
				/// </summary>
				public QuestBattleCharacter NewCard(int iSlot, BattleTeam battleTeam, int slotId = -1) {
						if (battleTeam == null) {
								Debug.LogError("ERROR: battleTeam not exist for iSlot: " + iSlot);
								return null;
						}
						GameObject game = Utility.Instantiate(mCards, Vector3.zero, Vector3.zero, Vector3.one, mMainGroup.transform, true, "MainCard_" + iSlot.ToString());
			Transform tmpTransform = game.transform.Find("PushView/PlayerInfo").transform;
			tmpTransform.SetParent(mDetailPlayer);
						QuestBattleCharacter chara = game.GetComponent<QuestBattleCharacter>();
						chara.questBattleMain = this;
						chara.isLeader = battleTeam.isLeader;
						chara.slotID = slotId;
						// 変異ゲージ設定
						chara.mutation = 0f;
						chara.isMutation = false;
						// カード情報取得
						UserCard userCard = Singleton<UserData>.instance.GetCardkById(battleTeam.uniqueCardId);

						// 必要なカード情報取得
						Card card = Singleton<MasterData>.instance.GetCardById(userCard.cardId);
						Skill skill = Singleton<MasterData>.instance.GetSkillById(card.skillId);
						Skill skill2 = Singleton<MasterData>.instance.GetSkillById(card.skillId2);

						chara.uniqueId = battleTeam.uniqueCardId;
						chara.cardId = card.id;
						chara.level = userCard.GetLevel();
						chara.attribute = card.attribute;
						chara.maxHp = userCard.GetHp();
						chara.hp = userCard.GetHp();
						chara.atk = userCard.GetAtk();
						chara.def = userCard.GetDef();
						chara.SetLeaderSkill(leaderSkill);
			//scardName
			chara.mTextSkillName.text = skill.name;
			chara.mTextSkillFlavor.text = skill.flavor;
			//mTextCharaName
			chara.mTextCharaName.text = Singleton<MasterData>.instance.GetCharacterById(battleTeam.characterId).GetFullName();
						chara.viewObject = (slotId != -1 ? mainViewObject[slotId] : null);
						if (chara.viewObject != null) {
								SkeletonAnimation skeleton = mainViewObject[slotId].GetComponent<SkeletonAnimation>();
								if (skeleton != null) {
										chara.skeletonAnimation = mainViewObject[slotId].GetComponent<SkeletonAnimation>();
								}
						}
						// characterId stores the master character's resourceId; Popup turns it
						// back into a name with GetCharacterByResourceId.
						Character characterByType = Singleton<MasterData>.instance.GetCharacterById(card.GetCharaTypeId());
						chara.characterId = characterByType.resourceId;
						chara.maxNeedTurn = skill.needTurn;
						chara.maxNeedTurn -= (userCard.skillLevel - 1);
						if (chara.maxNeedTurn < 1) {
								chara.maxNeedTurn = 1;
						}
						chara.SetNeedTurn(1);
			chara.skillId = skill.id;
			chara.skillMutationId = skill2.id;

						// 捕捉モンスターのモデル読み込み
						// メインビューを貼り付け２
						chara.ViewImageMain();
						chara.SetCharaIcon(BattleResourceList.CharaIconType.NORMAL_HIGH);
						chara.SetCharacterSpineData();
						chara.InitSupport();
						// 初期は非表示
						chara.ViewImageDead();

						return chara;
				}

				/// <summary>
				/// Finds the child named BattleChar plus the two-digit index side*10+slot+1 under
				/// mMainGroup (side 0, slot 1 gives BattleChar02), then clears and destroys it;
				/// only side 0 is searched. The charObject entry is cleared either way.
				/// </summary>
				public void RemoveChar(int side, int slot) {
						string prefix = "";
						int index = side * 10 + slot + 1;
						prefix = "BattleChar";
						string now = prefix + string.Format("{0:D2}", index);
						Transform now_obj = null;
						if (side == 0) {
								now_obj = mMainGroup.transform.Find(now);
						}
				
						if (now_obj != null) {
								GameObject gameObject = now_obj.gameObject;
				
								if (gameObject != null) {
										QuestBattleCharacter chara = gameObject.GetComponent<QuestBattleCharacter>();
										if (chara != null) {
												chara.Clear();
										}
											GameObject.Destroy(gameObject);
								}
						}
				
						if (side == 0) {
								charObject[0, slot] = null;
						} else {
								charObject[1, slot] = null;
						}
				}

				/// <summary>
				/// Returns the first card whose slotID matches; logs an error and returns null when
				/// nobody holds the slot.
				/// </summary>
				public QuestBattleCharacter GetMainObject(int slot) {
						QuestBattleCharacter chara = cardsObject.FirstOrDefault(elem => elem.slotID == slot);
						if (chara != null) {
								return chara;
						}
						Debug.LogError("ERROR: MainObject not exist for iSlot: " + slot);
						return null;
				}

				public QuestBattleCharacter GetEnemyObject(int slot) {
										return enemyObject[slot];
		}

		/// <summary>
		/// An enemy slot acts only if it is present, not dead and not restrained (support slot 2
		/// off).
		/// </summary>
		private bool CanEnemyAttack(int slot)
		{
			if (enemyObject[slot] == null) {
				return false;
			}
			if (enemyObject[slot].state == CharacterState.CHAR_DEAD) {
				return false;
			}
			if (enemyObject[slot].battleSupports[2].isOn) {
				// 拘束されている
				return false;
			}
			return true;
		}

		/// <summary>
		/// Enemies always zoom. A player zooms unless its current skill's first condition targets
		/// SELF, and with no skill it also zooms.
		/// </summary>
		private bool IsCameraZoom(int slot, bool isPlayer) {
			if (isPlayer) {
				// GetCurSkillで取れる対象が対象が 自分自身のスキルか(現在プレイヤーキャラクターは自己強化か与ダメしかスキルがない。
				// ※変異スキルは別物
				Skill skill = GetMainObject(slot).CurSkill;
				if (skill != null) {
					if (skill.condition[0].target == Skill.Target.SELF) {
						return false;
					}
				}
			} else {
				return true;
			}
			return true;
		}
		
		/// <summary>
		/// Tutorials decide from the script entry for this turn; otherwise the character's own
		/// UseSkill decides.
		/// </summary>
		private bool IsPlayerUseSkill(int slot)
		{
			QuestBattleCharacter character = GetMainObject(slot);
			if (isTutorial) {
				bool isSkill = IsTutorialSkill(true, slot);
				return character.UseSkillTutorial(isSkill);
			} else {
				return character.UseSkill();
			}
		}

		private bool IsEnemyUseSkill(int slot)
		{
			QuestBattleCharacter character = GetEnemyObject(slot);
			return character.UseSkill();
		}

		private bool CanPlayerAttack(int slot)
		{
			QuestBattleCharacter questBattleCharacter = GetMainObject(slot);
			if (questBattleCharacter == null) {
				return false;
			}
			if (questBattleCharacter.state == CharacterState.CHAR_DEAD) {
				return false;
			}
			if (questBattleCharacter.battleSupports[2].isOn) {
				// 拘束されている
				return false;
			}
			return true;
		}

		/// <summary>
		/// True if some bench card has HP above 0; CanSubChange checks the dead state instead.
		/// </summary>
		private bool CanCardChange()
		{
			foreach(QuestBattleCharacter card in cardsObject) {
				if (card != null && card.slotID < 0 && card.hp > 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// バトル中のポップアップを始める
		/// </summary>
		/// <param name="questBattleCharacter"></param>
		public void SetPlayerChangePopup(QuestBattleCharacter questBattleCharacter, PopupTyep popupType)
		{
			// Skip mode suppresses the prompt entirely and leaves play running.
			if (IsSkip) {
				return;
			}

			isPopup = true;
			// The delayed call is created after PauseAll, so it is not among the paused tweens and
			// still fires after 1 s.
			PauseAll();

			// 演出が終わるまで待つ
			DOVirtual.DelayedCall(1f, () => Popup(questBattleCharacter, popupType));
		}
		/// <summary>
		/// Builds the HP-danger or high-mutation prompt. The first button swaps when a bench member
		/// can come in and otherwise gives up; the second mutates the character and records its id
		/// once. When a danger cut-in is queued in actionNextCutin, that queued call runs instead
		/// of play resuming.
		/// </summary>
		private void Popup(QuestBattleCharacter questBattleCharacter, PopupTyep popupType)
		{
			bool canCardChange = CanCardChange();
			string message;

			string targetName = Singleton<MasterData>.instance.GetCharacterByResourceId(questBattleCharacter.characterId).GetFullName();
			string header = targetName + "の体力が50%を切りました";

			string yes = "交代";

			if (popupType == PopupTyep.HP) {
				if (canCardChange) {
					message = "変異しますか？ 交代しますか？";
				} else {
					message = "交代できるキャラクターがいません。\n変異しますか？ 諦めますか？";
					yes = "諦める";
				}
			} else {
				message = "変異値が高くなりました。\n交代しますか？";
			}

			SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
			IXVEBEXManager.instance.CreateYesNoDialog(header, message, yes,
			                                      new System.Action(() => {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
				// Without a queued cut-in, play resumes with a 2.5 s hold; the swap started by
				// ChangeCard then sets isPopup again.
				if (actionNextCutin == null) {
					isPopup = false; PlayAll();
					battleWaitTime += 2.5f;
				}
				if (canCardChange) {
					ChangeCard(questBattleCharacter);
				} else {
					if (actionNextCutin != null) {
						actionNextCutin(actionTargetClass, actionCutinType);
						actionNextCutin = null;
						isAlreadyDangerCutin = false;
					}
				}
			}), "変異", new System.Action(() => {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
				questBattleCharacter.SetIsMutation();
				if (battleResultTrophy.listMutation.IndexOf(questBattleCharacter.uniqueId) < 0) {
					battleResultTrophy.listMutation.Add(questBattleCharacter.uniqueId);
				}
				// 変異したら演出挟む
				if (Singleton<UserData>.instance.battleCutinOn) {
					SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("battle_se/se_skill_cutin"), 0.0f);
					SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_MUTATION_CUT, questBattleCharacter.characterId);

					MutationCutin mutationCutin = Utility.Instantiate(mMutationCutin, ScreenRoot.instance.battleTopTransform).GetComponent<MutationCutin>();
					if (mutationCutin != null) {
						mutationCutin.SetUp(() => {
							// 今追撃カットインを放り込んでるので。。。
							if (actionNextCutin != null) {
								actionNextCutin(actionTargetClass, actionCutinType);
								actionNextCutin = null;
								isAlreadyDangerCutin = false;

							} else {
								isPopup = false;
								PlayAll();
								battleWaitTime += 0.5f;
							}
						}, questBattleCharacter.characterId);
					}
				} else {
					// 今追撃カットインを放り込んでるので。。。
					if (actionNextCutin != null) {
						actionNextCutin(actionTargetClass, actionCutinType);
						actionNextCutin = null;
						isAlreadyDangerCutin = false;
					} else {
						isPopup = false;
						PlayAll();
						battleWaitTime += 0.5f;
					}
				}
			}));
		}

		public void OpenMenu()
		{
			Pause();
			mQuestBattleMenu.OpenMenu();
		}

		/// <summary>
		/// isMenu halts ScreenUpdate independently of isPopup, so closing the menu does not release
		/// an open popup.
		/// </summary>
		public void Pause()
		{
			isMenu = true;
			PauseAll();
		}
		public void CloseMenu()
		{
			Play();

			mQuestBattleMenu.CloseMenu();
		}

		public void Play()
		{
			isMenu = false;
			PlayAll();
		}

		/// <summary>
		/// Swaps out questBattleCharacter with a replacement chosen by partner level with the other
		/// main member; nothing happens when no bench card qualifies.
		/// </summary>
		private void ChangeCard(QuestBattleCharacter questBattleCharacter, bool isDeath = true)
		{
			int changeSlotId = questBattleCharacter.slotID;
			int otherSlotId = -1;
			Debug.Log("questBattleCharacter.slotID:" + questBattleCharacter.slotID);
			if (questBattleCharacter.slotID == 0) {
				otherSlotId = 1;
			} else if (questBattleCharacter.slotID == 1) {
				otherSlotId = 0;
			}
			if(otherSlotId == -1)
			{
				Debug.LogError("ERROR: SetPlayerChangePopup");
			}

			QuestBattleCharacter otherChara = GetMainObject(otherSlotId);
			QuestBattleCharacter inChara = GetPartnerSlotId(otherChara);
			if (inChara != null) {
				SetChangeCutin(otherChara, inChara, questBattleCharacter, changeSlotId, isDeath);
			}
		}

		/// <summary>
		/// Counts the swap for the result trophy and starts ChangeAnimation with the argument order
		/// it expects: staying partner, outgoing, incoming.
		/// </summary>
		private void SetChangeCutin(QuestBattleCharacter baseChara, QuestBattleCharacter  inChara, QuestBattleCharacter outChara, int changeSlotId, bool isDeath = true)
		{
			isPopup = true;
			battleResultTrophy.ChangeCount++;
			Debug.Log("changeSlotId;" + changeSlotId);
			Debug.Log("baseChara;" + baseChara.characterId);
			Debug.Log("outChara;" + outChara.characterId);
			Debug.Log("inChara;" + inChara.characterId);
			ChangeAnimation(changeSlotId, baseChara, outChara, inChara, isDeath);
		}

		public bool CanSubChange()
		{
			foreach(QuestBattleCharacter card in cardsObject) {
				if (card.slotID < 0 && card.state != CharacterState.CHAR_DEAD) {
					return true;
				}
			}
			return false;
		}
		public enum BattleEffect
		{
			SLASH1,
			SLASH2,
			HEAL1,
			BUFF1,
			DEBUFF1,
			SEALED1,
			ABNORMAL_CLEAR1,
			PROTECT1,
			HEAL2,
			DAMAGE,
			IMPACT1,
			IMPACT2,
			BLOOD,
			FIRE1,
			FIRE2,
			BLOOD_ENEMY,
			HIT_FLASH1,
			HIT_FLASH2,
			DAMAGE_FLASH1,
			CHAIN_SOW1,
			CHAIN_SOW2,
		}
		/// <summary>
		/// Spawns the effect under parent on the parent's layer; with isChangeParent it is then
		/// moved up to the parent's own parent.
		/// </summary>
		public void CreateEffect(BattleEffect battleEffect, Transform parent, Vector3 pos, Vector3 scale, Vector3 rotation, bool isChangeParent = true)
		{
			if (mEffect[(int)battleEffect] != null) {
				GameObject go = Utility.Instantiate(mEffect[(int)battleEffect], pos, rotation, scale, parent);
				go.SetLayer(parent.gameObject.layer);
				if (isChangeParent) {
					go.transform.SetParent(go.transform.parent.parent);
				}

			}
		}
		/// <summary>
		/// Entry point for DANGER and DEAD events; a call that arrives while one is in progress is
		/// stored in actionNextCutin for the running sequence to replay. Without a damage popup,
		/// DANGER follows the menu's auto-popup setting, and DEAD swaps or, when no bench card has
		/// HP, fades the character out. With a damage popup, play pauses and DANGER forces a
		/// mutation after 1 s.
		/// </summary>
		public void DangerCutin(QuestBattleCharacter targetClass, CutinTyep cutinType)
		{
			if (isAlreadyDangerCutin) {
				actionNextCutin = DangerCutin;
				actionTargetClass = targetClass;
				actionCutinType = cutinType;
				isAlreadyDangerCutin = false;
				return;
			} else {
				actionNextCutin = null;
				isAlreadyDangerCutin = true;
			}

			if (targetClass.isDamagePopupView == false) {
				if (cutinType == CutinTyep.DANGER) {

					PlayerChangePopup(targetClass);
				} else if (cutinType == CutinTyep.DEAD) {
					// The OnComplete of this 0.1 s tween on the screen's own transform runs the
					// follow-up.
					transform.DOLocalMoveX(0, 0.1f).OnComplete(() => {
						if (CanCardChange()) {
							ChangeCard(targetClass);
						} else {
							Sequence sequence = DOTween.Sequence();
							targetClass.skeletonAnimation.skeleton.a = 1f;
							sequence.Append(DOTween.To(() => targetClass.skeletonAnimation.skeleton.a, alpha => targetClass.skeletonAnimation.skeleton.a = alpha, 0, 0.5f));
						}
					});
				}
			} else {
				isPopup = true;
				PauseAll();

				if (cutinType == CutinTyep.DANGER) {
					DOVirtual.DelayedCall(1f, () => ForcedMutation(targetClass));
				} else if (cutinType == CutinTyep.DEAD) {
					transform.DOLocalMoveX(0, 0.1f).OnComplete(() => {
						if (CanCardChange()) {
							ChangeCard(targetClass);
						} else {
							Sequence sequence = DOTween.Sequence();
							targetClass.skeletonAnimation.skeleton.a = 1f;
							sequence.Append(DOTween.To(() => targetClass.skeletonAnimation.skeleton.a, alpha => targetClass.skeletonAnimation.skeleton.a = alpha, 0, 0.5f));
							isPopup = false;
							PlayAll();
						}
					});
				}
			}
		}
		public void ForcedMutation(QuestBattleCharacter targetClass)
		{
			SetMutation(targetClass);
		}
		/// <summary>
		/// AUTO_POPUP_OFF asks the player, AUTO_POPUP_CHANGE swaps at once, and AUTO_POPUP_MUTATION
		/// mutates at once.
		/// </summary>
		private void PlayerChangePopup(QuestBattleCharacter targetClass)
		{
			switch (mQuestBattleMenu.autoPopup) {
			case QuestBattleMenu.AutoPopup.AUTO_POPUP_OFF:
                SetPlayerChangePopup(targetClass, QuestBattleMain.PopupTyep.HP);
                break;
			case QuestBattleMenu.AutoPopup.AUTO_POPUP_CHANGE:
                ChangeCard(targetClass);
                break;
			case QuestBattleMenu.AutoPopup.AUTO_POPUP_MUTATION:
				SetMutation(targetClass);
                break;
            }
        }
		/// <summary>
		/// Records the mutation once per card id and pauses play. It then either plays the mutation
		/// cut-in or applies the mutation at once, and finally replays a queued danger cut-in or
		/// resumes with 0.5 s of wait.
		/// </summary>
		private void SetMutation(QuestBattleCharacter targetClass)
		{
			if (battleResultTrophy.listMutation.IndexOf(targetClass.uniqueId) < 0) {
				battleResultTrophy.listMutation.Add(targetClass.uniqueId);
			}

			isPopup = true;
			PauseAll();
			if (Singleton<UserData>.instance.battleCutinOn) {
				MutationCutin(targetClass);

			} else {
				targetClass.SetIsMutation();
				// 今追撃カットインを放り込んでるので。。。
				if (actionNextCutin != null) {
					actionNextCutin(actionTargetClass, actionCutinType);
					actionNextCutin = null;
					isAlreadyDangerCutin = false;
				} else {
					isPopup = false;
					PlayAll();
					battleWaitTime += 0.5f;
				}
			}
		}

		private void MutationCutin(QuestBattleCharacter targetClass)
		{
			StartCoroutine(coMutationCutin(targetClass));
		}

		/// <summary>
		/// In tutorial battle 3, script step 1 runs first and is waited out. The cut-in starts
		/// after 1 s behind the input block; its callback resumes play or runs the queued cut-in,
		/// lifts the block and only then sets the mutation on the character.
		/// </summary>
		IEnumerator coMutationCutin(QuestBattleCharacter targetClass)
		{
			if (IsTutorialBattle3) {
				TutorialManager.instance.Battle3(1);
				while(TutorialManager.instance.IsPlaying) yield return null;
			}

			mGameObjectBlock.SetActive(true);
			DOVirtual.DelayedCall(1f, () => {
				SoundManager.instance.playSeByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("battle_se/se_skill_cutin"), 0.0f);
				SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_MUTATION_CUT, targetClass.characterId);

				MutationCutin mutationCutin = Utility.Instantiate(mMutationCutin, ScreenRoot.instance.battleTopTransform).GetComponent<MutationCutin>();
				if (mutationCutin != null) {
					mutationCutin.SetUp(() => {
						if (actionNextCutin != null) {
							actionNextCutin(actionTargetClass, actionCutinType);
							actionNextCutin = null;
							isAlreadyDangerCutin = false;
						} else {
							isPopup = false;
							PlayAll();
							battleWaitTime += 0.5f;
							StartCoroutine(coMutationCutinTutorial());
						}
						mGameObjectBlock.SetActive(false);

						targetClass.SetIsMutation();
					}, targetClass.characterId);
				}
			});
		}

		/// <summary>
		/// Runs tutorial battle 3 step 2 after a mutation and shows the player object again.
		/// </summary>
		private IEnumerator coMutationCutinTutorial()
		{
			if (IsTutorialBattle3) {
				TutorialManager.instance.Battle3(2);
				mPlayerTransform.gameObject.SetActive(true);
				while(TutorialManager.instance.IsPlaying) yield return null;
			}
		}

		/// <summary>
		/// Does nothing with no uses left or in skip mode. On yes it marks the trophy, shows the
		/// heal effect, calls PlayerSkill on each main-slot card and uses one charge; at zero it
		/// disables the button and hides the light, and play resumes 3 s later. Tutorial battle 3
		/// advances to steps 3 and 4 around the dialog.
		/// </summary>
		public void PlayerSkillPopup()
		{
			if (playerSkillNum <= 0) {
				return;
			}

			if (IsSkip) {
				return;
			}

			isPopup = true;
			PauseAll();

			if (isTutorialBattle3) {
				TutorialManager.instance.Battle3(3);
			}
			SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
			IXVEBEXManager.instance.CreateYesNoDialog("体力回復", "仲間の体力を回復します。\n残り" + playerSkillNum + "回", "はい", new System.Action(() => {
				if (isTutorialBattle3) TutorialManager.instance.Battle3(4);
				if (Singleton<UserData>.instance.GetCharacterByCharacterId(1).voice) {
					SoundManager.instance.playVoiceByAssetBundlep("voice/00_08_0010");
				}
				battleResultTrophy.isPlayerSkill = true;
				CreateEffect(BattleEffect.HEAL2, mTestShadow, new Vector3(-1, 3, -1), Vector3.one, Vector3.zero, false);

				foreach (QuestBattleCharacter card in cardsObject) {
					if (card.slotID >= 0) {
						card.PlayerSkill();
					}
				}

				playerSkillNum--; mButtonPlayerSkill.interactable = (playerSkillNum == 0 ? false : true);
				mPlayerLight.gameObject.SetActive(playerSkillNum == 0 ? false : true);
				// 回復が終わるまで時間を稼ぐ
				DOVirtual.DelayedCall(3f, () => {isPopup = false; PlayAll();});
			}), "いいえ", new System.Action(() => {
				isPopup = false;
				PlayAll();
			}), IXVEBEXManager.ModalDialogType.OS, mTopTransform);
		}

		/// <summary>
		/// Spawns a drop at the enemy slot's base position (x 250 for slot 0, x 450 otherwise) and
		/// adds to the matching counter. The drop flies to that counter's HUD spot in 1 s with
		/// OutQuad before the text updates. stockNum is read at spawn time, so overlapping drops
		/// each show the total as of their own spawn.
		/// </summary>
		public void SetDropTypeAnimation(DropType dropType, int dropCount, int dropGold, int slotId) {
						Vector3 tmpVector3 = BASE_ENEMY2_POS;
						if (slotId == 0) {
								tmpVector3 = BASE_ENEMY1_POS;
						}
						GameObject go = Utility.Instantiate(mDropAnimation, tmpVector3, Vector3.zero, Vector3.one, this.transform);
						int stockNum = 0;
						Vector3 targetVec = new Vector3 (-400, 325, -5);
						switch (dropType) {
						case DropType.DROPTYPE_RAINBOW:
								getReward3 += dropCount;
								stockNum = getReward3;
								targetVec = new Vector3 (-65, 325, -5);
								break;
						case DropType.DROPTYPE_GOLDEN:
								getReward2 += dropCount;
								stockNum = getReward2;
								targetVec = new Vector3 (-140, 325, -5);
								break;
						case DropType.DROPTYPE_SILVER:
								getReward1 += dropCount;
								stockNum = getReward1;
								targetVec = new Vector3 (-225, 325, -5);
								break;
						case DropType.DROPTYPE_GOLD:
								getGold += dropGold;
								stockNum = getGold;
								targetVec = new Vector3 (-308, 325, -5);
								break;
						}
				
						go.transform.DOLocalMove (targetVec, 1).SetEase (Ease.OutQuad).OnComplete (() => {
								mQuestBattleMenu.SetDropText (dropType, stockNum);
								GameObject.Destroy (go);
						});
				}

				/// <summary>
				/// Resumes every DOTween tween and every talk bubble under mTransformBattleTalk;
				/// PauseAll mirrors it. Both act on all tweens, not only those started by this
				/// screen.
				/// </summary>
				public void PlayAll() {
						DOTween.PlayAll();

						BattleTalk[] battleTalks = mTransformBattleTalk.GetComponentsInChildren<BattleTalk>();
						foreach(BattleTalk battleTalk in battleTalks)
						{
								battleTalk.SetPlay();
						}
				}

				public void PauseAll() {
						DOTween.PauseAll();
						
						BattleTalk[] battleTalks = mTransformBattleTalk.GetComponentsInChildren<BattleTalk>();
						foreach(BattleTalk battleTalk in battleTalks)
						{
								battleTalk.SetPause();
						}
				}

				private Vector3 GetCameraPos(CameraType cameraType) {
					Vector3 posCamera = Vector3.zero;
					switch (cameraType) {
					case CameraType.PLAYER_1:
						posCamera = posPlayer1;
						break;
					case CameraType.PLAYER_2:
						posCamera = posPlayer2;
						break;
					case CameraType.PLAYER_DOUBLE:
						posCamera = posPlayerDouble;
						break;
					case CameraType.Enemy_1:
						posCamera = posEnemy1;
						break;
					case CameraType.Enemy_2:
						posCamera = posEnemy2;
						break;
					case CameraType.Enemy_DOUBLE:
						posCamera = posEnemyDouble;
						break;
					default:
						posCamera = posNeutral;
						break;
					}
					return posCamera;
				}
				private Vector3 GetCameraScale(CameraType cameraType) {
					Vector3 scaleCamera = Vector3.one;
					switch (cameraType) {
					case CameraType.PLAYER_1:
					case CameraType.PLAYER_2:
						scaleCamera = scalePlayerSingle;
						break;
					case CameraType.PLAYER_DOUBLE:
						scaleCamera = scalePlayerDouble;
						break;
					case CameraType.Enemy_1:
					case CameraType.Enemy_2:
						scaleCamera = scaleEnemySingle;
						break;
					case CameraType.Enemy_DOUBLE:
						scaleCamera = scaleEnemyDouble;
						break;
					default:
						scaleCamera = Vector3.one;
						break;
					}
					return scaleCamera;
				}
		/// <summary>
		/// Moves the under camera to cameraStart unless it is NONE, then to cameraEnd while the
		/// background grows to 1.25, and runs actionStart. After holding for interval, it returns
		/// to the neutral position while the background shrinks back, then clears iscameraZooming
		/// and runs actionEnd. Example: interval 0.5 gives 0.5 + 0.5 + 0.5 + 0.5 = 2 s.
		/// </summary>
		public void SetCameraZoom(CameraType cameraStart, CameraType cameraEnd, float interval, Action actionStart = null, Action actionEnd = null) {
			iscameraZooming = true;
			Sequence sequence = DOTween.Sequence();
			if (cameraStart != CameraType.NONE) {
				sequence.Append(UnderCamera.transform.DOLocalMove(GetCameraPos(cameraStart), interval));
			}
			sequence.Append(UnderCamera.transform.DOLocalMove(GetCameraPos(cameraEnd), interval));
			sequence.Join(mBgTransform.transform.DOScale(1.25f, 0.5f));
			sequence.AppendCallback(() => {
				if (actionStart != null) {
					actionStart();
				}
			});
			
			sequence.AppendInterval(interval);
			sequence.Append(UnderCamera.transform.DOLocalMove(GetCameraPos(CameraType.NONE), interval));
			sequence.Join(mBgTransform.transform.DOScale(1f, 0.5f));
			sequence.AppendCallback(() => {
				iscameraZooming = false;
				if (actionEnd != null) {
					actionEnd();
				}
			});
		}

		/// <summary>
		/// Ignored while any popup is open. Otherwise it pauses and either opens the swap dialog,
		/// filled with both main members, or shows a notice that no one can swap, which resumes
		/// play on OK.
		/// </summary>
		public void OnClickChangeButton()
		{
			if (!isPopup) {
				isPopup = true;
				PauseAll();
				if (CanCardChange()) {
					// 交代
					if (isTutorialBattle2 && tutorialAction.changeTurn == turnCount) {
						// Tutorial battle 2 advances to step 2 on its scripted swap turn.
						isTutorialBattle2 = TutorialManager.instance.Battle2(2);
					}
					QuestBattleCharacter character = GetMainObject(0);
					Sprite sprite = mResourceList.GetCharaIconSprite(character.characterId, BattleResourceList.CharaIconType.NORMAL_HIGH);
					mChangeDialog.transform.Find("PlayerInfo1").GetComponent<QuestBattleChangeDialogCharacter>().SetUp(character, sprite);	
		
					character = GetMainObject(1);
					sprite = mResourceList.GetCharaIconSprite(character.characterId, BattleResourceList.CharaIconType.NORMAL_HIGH);
					mChangeDialog.transform.Find("PlayerInfo2").GetComponent<QuestBattleChangeDialogCharacter>().SetUp(character, sprite);

					mChangeDialog.SetActive(true);
				} else {
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("交代",
					                                                           "交代できるメンバーがいません。",
					                                                           "OK", new System.Action(() => {

						isPopup = false; PlayAll();

					}), IXVEBEXManager.ModalDialogType.OS);
				}
			}
		}
		//閉じるボタン
		public void OnClickChangeClose()
		{
			isPopup = false; PlayAll();
			mChangeDialog.SetActive(false);
		}
		//交代するボタン1,2
		public void OnClickChange1()
		{
			OnClickChange(0);
		}
		public void OnClickChange2()
		{
			OnClickChange(1);
		}
		/// <summary>
		/// The swap runs from a 0.1 s delayed call with ignoreTimeScale true, created after
		/// PauseAll so it still fires. It records changeTurn, disables the swap button, checks
		/// bench availability again and swaps the chosen slot with isDeath false.
		/// </summary>
		private void OnClickChange(int num)
		{
			isPopup = true;
			PauseAll();

			if (isTutorialBattle2 && tutorialAction.changeTurn == turnCount) {
				isTutorialBattle2 = TutorialManager.instance.Battle2(3);
			}

			QuestBattleCharacter questBattleCharacter = GetMainObject(num);

			DOVirtual.DelayedCall(0.1f,
			  () =>
             {
             changeTurn = turnCount;
                 mButtonChange.SetInteractable(false);
             	// この時点で交代可能か確認する
             	bool canCardChange = CanCardChange();
             	SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
             	if (canCardChange) {
             		ChangeCard(questBattleCharacter, false);
             	}
             	mChangeDialog.SetActive(false);
             }, true);
		}

		/// <summary>
		/// Adds num (default 1) to the enemy counter and pushes the new value to the menu.
		/// </summary>
		public void SetCurrnetEnemy(int num = 1)
		{
			currentEnemy += num;
			mQuestBattleMenu.SetCurrentEnemy(currentEnemy);
		}


		public void SetDetail(bool isOpen)
		{
			mDetail.SetActive(isOpen);
		}

		/// <summary>
		/// Resumes through Play, which also clears isMenu.
		/// </summary>
		public void onClickCloseDetail()
		{
			Play();
			mDetail.SetActive(false);
		}

		public bool GetDetailOpen()
		{
			return mDetail.activeSelf;
		}

		/// <summary>
		/// Looks up this turn's scripted entry for the side and slot: player_1 or enemy_1 for slot
		/// 0, player_2 or enemy_2 for any other. No entry means no skill.
		/// </summary>
		public bool IsTutorialSkill(bool isPlayer, int slot) {
			// 少なくともPlayerが死亡しない為、現在はスロットによる分岐必要なし
			if (isPlayer) {
				if (slot == 0) {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.player_1.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return false;
					}
					return value.skill;
				} else {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.player_2.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return false;
					}
					return value.skill;
				}
			} else {
				if (slot == 0) {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.enemy_1.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return false;
					}
					return value.skill;
				} else {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.enemy_2.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return false;
					}
					return value.skill;
				}
			}
		}

		/// <summary>
		/// Same lookup, returning the scripted damage, or -1 when the turn has no entry.
		/// </summary>
		public int GetTutorialDamage(bool isPlayer, int slot) {
			// 少なくともPlayerが死亡しない為、現在はスロットによる分岐必要なし
			if (isPlayer) {
				if (slot == 0) {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.player_1.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.damage;
				} else {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.player_2.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.damage;
				}
			} else {
				if (slot == 0) {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.enemy_1.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.damage;
				} else {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.enemy_2.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.damage;
				}
			}
		}

		/// <summary>
		/// Same lookup for the scripted target slot; -1 makes GetTargetEnemySlot and
		/// GetTargetPlayerSlot fall back to their own choice.
		/// </summary>
		public int GetTutorialTarget(bool isPlayer, int slot) {
			// 少なくともPlayerが死亡しない為、現在はスロットによる分岐必要なし
			if (isPlayer) {
				if (slot == 0) {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.player_1.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.target;
				} else {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.player_2.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.target;
				}
			} else {
				if (slot == 0) {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.enemy_1.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.target;
				} else {
					// ターン数から判定
					TutorialActionParameter value = tutorialAction.enemy_2.FirstOrDefault(elem => elem.turn == turnCount);
					if (value == null) {
						return -1;
					}
					return value.target;
				}
			}
		}
	}

}
