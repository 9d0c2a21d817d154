/*
 * Plays a raid attack on a boss whose outcome is computed before any animation runs. ScreenStart
 * drives the whole screen as one coroutine. It reads the mutation settings, builds
 * raidCharacterData from the user's cards (random mutations, shuffled order) and sends the clamped
 * damage to the server. It then loads assets and plays the entrance, one attack per entry, a
 * five-character cut-in, the final hit and the end animation, and finally switches screens. The
 * shared fields raidCharacterData, totalDamage and areaId are filled early and read by every later
 * step. Most visuals are DOTween tweens started without waiting and paced only by the
 * WaitForSeconds calls.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using System;


namespace BL
{
	/// <summary>
	/// クエストレイドバトルスクリーン.
	/// </summary>
	public class QuestRaidBattle : ScreenBase
	{
		//バトル背景
		[SerializeField] private Image mImageBG = null;

		//ローディング背景
		[SerializeField] private GameObject mLoadingBG = null;
		//キャラクターカットイン
		[SerializeField] private GameObject mCharacterCutin = null;
		//エフェクト
		[SerializeField] private GameObject[] mEffect = null;
		/// <summary>
		/// Animator prefabs used by the three co* coroutines, each spawned under battleTopTransform
		/// and polled until its first layer reaches the end.
		/// </summary>
		[SerializeField] private GameObject mAnimationBattleStart = null;
		[SerializeField] private GameObject mAnimationBattleBossAlert = null;
		[SerializeField] private GameObject mAnimationBattleEnd = null;

		/// <summary>
		/// Floating-number prefab, spawned once per attack with a random offset and once more for
		/// the final total.
		/// </summary>
		[SerializeField] private GameObject mTextDamageNumber = null;

		// 仲間のデータ
		[SerializeField] private List<QuestRaidCharacter> mPlayer = new List<QuestRaidCharacter>(FIRST_MEMBER_COUNT);

		// 敵設定
		[SerializeField] private QuestRaidEnemy mEnemy = new QuestRaidEnemy();

		// 定数
		//キャラ移動時間
		private const float CHARA_MOVE_TIME = 0.3f;
		//キャラ移動Z位置
		private const float MOVE_Z			= 1.0f;

		// プレイヤーの数
		private int playerCount;
		//先行5名のスキル分のデータ
		private List<RaidCharacterData> raidCharacterData = new List<RaidCharacterData>();

		//敵キャラデータ
		private RaidEnemyData raidEnemyData = new RaidEnemyData();

		//変異確率
		private int MUTATION_PERCENT = 30;
		//変異火力上昇値
		private float MUTATION_POWER_UP = 3f;

		//総ダメージ
		private int totalDamage = 0;
		//発生エリアID
		private int areaId = 1;
		//先行はじめの5人の数
		private const int FIRST_MEMBER_COUNT = 5;


		//エフェクト
		private enum RaidBattleEffect
		{
			/// <summary>
			/// Each member's ordinal is used directly as an index into mEffect, so the inspector
			/// array must hold the prefabs in exactly this order; ENEMY_DEAD is index 10.
			/// </summary>
			SLASH1,
			SLASH2,
			IMPACT1,
			IMPACT2,
			CHAIN_SOW1,
			CHAIN_SOW2,
			HIT_FLASH1,
			HIT_FLASH2,
			FIRE1,
			DAMAGE_FLASH1,
			ENEMY_DEAD,
		}
		/// <summary>
		/// スクリーン開始.
		/// </summary>
		protected override IEnumerator ScreenStart()
		{
			// Hides the header and the global menu for the full-screen battle.
			SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu(false);
			SingletonMonoBehaviour<ScreenManager>.instance.GetGlobalMenu ().SetActive (false);

			// The config values replace the field defaults before SetRaidCharacterData rolls
			// mutations. POWER_UP is stored as a percent, so a config value of 300 becomes a 3.0
			// multiplier.
			MUTATION_PERCENT = Singleton<MasterData>.instance.GetConfigByTypeInt(MD.Config.TYPE.SUBJUGATION_MUTATION_PERCENT);
			MUTATION_POWER_UP = (float)Singleton<MasterData>.instance.GetConfigByTypeFloat(MD.Config.TYPE.SUBJUGATION_MUTATION_POWER_UP) / 100f;


			// Init sets areaId, which the tokkou lookups in SetRaidCharacterData read, so it has
			// to run first.
			Init();

			Wave wave = new Wave();

			//wave取得
			wave = GetWave();

			// キャラクター配置.
			SetRaidCharacterData();

			//敵データ設定
			SetEnemyData(wave, Singleton<UserData>.instance.raidTotalDamage);

			//与えるダメージ決定
			int nowDamage = totalDamage;
			//撃破バトルの場合、与えるダメージが敵のHP以上にならないようにする
			if (raidEnemyData.hp < totalDamage)
			{
				// Only the damage sent to the server is clamped. For example, with 500 hp left and
				// totalDamage 800, the server gets 500, but the on-screen total still shows 800.
				nowDamage = raidEnemyData.hp;
			}

			//APIダメージ通信
			yield return SingletonMonoBehaviour<APIManager>.instance.APIBattleResult(
				1
				, new List<int>()
				, 0
				, 0
				, 0
				, nowDamage);

			//リソース取得
			string battle_bg = GetBgName();
            // Requests are only queued here and fetched by ResourceDownLoad.
            // GetSpriteFromAssetBundle and SetEnemySpine below depend on that download having
            // finished.
            SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource(battle_bg);
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.BattleEnemyResourceData(new List<string> { wave.image }));
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.RaidCharacterBattleResourceList());
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());

			//背景セット
            mImageBG.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(battle_bg);
			//敵の設定
			mEnemy.SetEnemySpine(wave);

			// The loading cover stays up until the background and the enemy skeleton are in place.
			mLoadingBG.SetActive(false);

			//バトル開始演出
			yield return StartCoroutine(coAnimationStart());

			// The enemy appears only after the entrance animation has finished.
			ViewEnemy(true);
			//プレイヤーの初期設定
			SetFirstCharacter();
			yield return new WaitForSeconds(0.5f);

			//プレイヤーの攻撃
			for (int i = 0; i < raidCharacterData.Count; i++)
			{
				//攻撃
				PlayerAction(i % FIRST_MEMBER_COUNT, playerCount);
				// playerCount indexes raidCharacterData, while i % 5 picks one of the five
				// on-screen slots; for example, entry 7 reuses slot 2. With 0.35 s between
				// attacks, a slot is reused after 1.75 s. By then its previous sequence, at most
				// 0.9 s long, has already ended.
				playerCount++;

				yield return new WaitForSeconds(0.35f);
			}

			// ボイス、5人までは無条件、変異の場合はボイス
			PlaySkillVoice(raidCharacterData[raidCharacterData.Count - 1].isMutation, raidCharacterData[raidCharacterData.Count - 1].character.id);
			// The voice above reads the last entry, so this sequence assumes raidCharacterData has
			// at least one entry.
			yield return new WaitForSeconds(1.0f);
			//カットイン
			SetCutin();
			mEnemy.ViewHpGage(true);
			// The cut-in plays during this 2.25 s wait. LastDamageEffect then replays the hit
			// effects of the same five entries shown on it.
			yield return new WaitForSeconds(2.25f);
			LastDamageEffect();
			yield return new WaitForSeconds(0.5f);
			// The total is passed with isMutation set to true, so it always shows as the MAX type,
			// at the fixed unrandomised position.
			SetDamageNumber(totalDamage, true, false);
			// The gauge animates to UserData.raidResultEnemyHp, not to the locally computed
			// raidEnemyData.hp.
			mEnemy.SetHpGage(Singleton<UserData>.instance.raidResultEnemyHp, raidEnemyData.maxHp, false);

			//撃破時のモーション
			if (Singleton<UserData>.instance.raidResultEnemyHp <= 0)
			{
				// The enemy fades out only when the stored result hp is zero or below; the wait
				// keeps the timing equal in both branches.
				DeadAnimation();
				yield return new WaitForSeconds(1.0f);
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}

			//バトル終了演出
			yield return coAnimationBattleEnd ();

			//撃破時、リザルト
			if (Singleton<UserData>.instance.raidResultEnemyHp <= 0)
			{
				// Defeat leads to the result screen; otherwise control returns to the raid
				// selection screen.
				SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleResult);

			}
			else
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestRaidBattleSelect);

			}

		}

		/// <summary>
		/// カットイン
		/// </summary>
		private void SetCutin()
		{
			// Plays the cut-in sound, then spawns the cut-in under battleMiddleTransform.
			SoundManager.instance.playSeByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("battle_se/se_skill_cutin") , 0 , false);
			//カットイン表示
			var characterCutin = Utility.Instantiate(
				mCharacterCutin
				, SingletonMonoBehaviour<ScreenRoot>.instance.battleMiddleTransform
			).GetComponent<RaidCharacterCutin>();

			if (characterCutin != null)
			{
				// Panel 1 gets the last entry and panel 5 the fifth from last. These are the same
				// five whose attacks SetRaidCharacterData added as bonus damage.
				if (raidCharacterData.Count >= FIRST_MEMBER_COUNT)
				{
					characterCutin.SetImage(
						raidCharacterData[raidCharacterData.Count - 1].character.resourceId
						, raidCharacterData[raidCharacterData.Count - 1].isMutation

						, raidCharacterData[raidCharacterData.Count - 2].character.resourceId
						, raidCharacterData[raidCharacterData.Count - 2].isMutation

						, raidCharacterData[raidCharacterData.Count - 3].character.resourceId
						, raidCharacterData[raidCharacterData.Count - 3].isMutation

						, raidCharacterData[raidCharacterData.Count - 4].character.resourceId
						, raidCharacterData[raidCharacterData.Count - 4].isMutation

						, raidCharacterData[raidCharacterData.Count - 5].character.resourceId
						, raidCharacterData[raidCharacterData.Count - 5].isMutation);

					characterCutin.SetDamage(
						raidCharacterData[raidCharacterData.Count - 1].attack
						, raidCharacterData[raidCharacterData.Count - 2].attack
						, raidCharacterData[raidCharacterData.Count - 3].attack
						, raidCharacterData[raidCharacterData.Count - 4].attack
						, raidCharacterData[raidCharacterData.Count - 5].attack);
				}
				else
				{
					// With fewer than five entries, only an error is logged, and the spawned
					// cut-in is left without images or numbers.
					Debug.LogError("raidCharacterData.Countが5未満:" + raidCharacterData.Count );
				}
			}
		}

		/// <summary>
		/// 背景取得処理
		/// </summary>
		/// <returns>The bgresource identifier.</returns>
		private string GetBgName()
		{
			//背景取得

			if (Singleton<UserData>.instance.battleWave != null)
			{
				// The background comes from the stage of the current wave when that stage exists
				// in master data.
				var stage = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.battleWave.stageId);
				if (stage != null)
				{
					return stage.battle_bg;
				}
			}
			// With no wave, or an unknown stage, a random stage from the master list supplies the
			// background.
			return Singleton<MasterData>.instance.GetBattleStageById(Singleton<MasterData>.instance.battleStage.GetAtRandom().id).battle_bg;
		}

		/// <summary>
		/// 取得Wave取得処理
		/// </summary>
		/// <returns>The wave.</returns>
		private Wave GetWave()
		{
			//wave取得
			//API通信前、テスト表示
			if (Singleton<UserData>.instance.battleWave == null)
			{
				// Any of three gaps falls back to a generated test wave: no wave, an empty
				// totalWave list, or a first group with no waves.
				return GetTestWave();
			}

			if (Singleton<UserData>.instance.battleWave.totalWave.Count <= 0)
			{
				return GetTestWave();
			}

			if (Singleton<UserData>.instance.battleWave.totalWave [0].wave.Count <= 0)
			{
				return GetTestWave();

			}

			//通常処理
			Wave wave = new Wave();
			// Only the first wave of the first group is used.
			wave = Singleton<UserData>.instance.battleWave.totalWave [0].wave [0];
			//フォルダ名がmonsterが抜けるので消す
			wave.image = wave.image.Remove(0, 8);
			// For example, "monster/monster_1029008" loses its first eight characters to become
			// "monster_1029008", then turns into "spine/monster/monster_1029008/monster_1029008".
			wave.image = string.Format("spine/monster/{0}/{0}", wave.image);
			return wave;

		}


		/// <summary>
		/// テストWAVE用
		/// </summary>
		/// <returns>The test wave.</returns>
		private Wave GetTestWave()
		{
			Wave testWave = new Wave();

			// Test waves have a fixed hp of 1,000,000.
			testWave.hp = 1000000;
			// The integer overload of Random.Range excludes its upper bound, so the appended digit
			// is 1 to 8.
			testWave.image = "monster/monster_1026002" + UnityEngine.Random.Range(1, 9); //monster_1026002 1 ～ 8
			//フォルダ名がmonsterが抜けるので消す
			testWave.image = testWave.image.Remove(0, 8);
			//spine/monster/monster_1029008/monster_1029008.prefab
			testWave.image = string.Format("spine/monster/{0}/{0}", testWave.image);

			return testWave;

		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init()
		{
			// Shows the loading cover and hides the party, the enemy and the HP gauge until
			// ScreenStart reveals them.
			mLoadingBG.SetActive(true);
			ViewPlayer(false);
			ViewEnemy(false);
			mEnemy.ViewHpGage(false);
			// 発生エリア取得
			var entityStage =
				//バトルするエリアを設定する
				Singleton<UserData>.instance.battleWave != null
				? Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.battleWave.stageId)
				: null;

			// areaId keeps its default of 1 when there is no wave or the stage is not found.
			if (entityStage != null)
			{
				areaId = entityStage.areaId;
			}

		}
		/// <summary>
		/// 被ダメージエフェクト
		/// </summary>
		private void LastDamageEffect()
		{
			EnemyDamageEffect();

			// Covers up to five entries, or fewer if the list is shorter.
			for (int i = 0; i < FIRST_MEMBER_COUNT && i < raidCharacterData.Count; i++)
			{
				int id = i;
				// Copying i into id gives each closure its own value. The effects fire at 0, 0.1,
				// 0.2, 0.3 and 0.4 s, starting with the last entry, in the same order as the
				// cut-in panels.
				DG.Tweening.DOVirtual.DelayedCall(0.1f * (float)(id), () => {
					SetEffectByCharacter(raidCharacterData[raidCharacterData.Count - 1 - id].character.resourceId, false, true);
				});
			}
		}
		//ダメージ表示
		private void SetDamageNumber(int TotalPower, bool isMutation, bool posRandom = false)
		{
			float X = 0;
			float Y = 0;
			if (posRandom)
			{
				// Random offsets of -100 to 100 in X and -50 to 150 in Y spread individual hits
				// around the base point.
				X = UnityEngine.Random.Range(-100f, 100f);
				Y = UnityEngine.Random.Range(-50f, 150f);
			}

			// The base position is (290, 50) under battleMiddleTransform.
			GameObject gameObject = Utility.Instantiate(
				mTextDamageNumber
				, new Vector3(290 + X, 50 + Y, 0)
				, UnityEngine.Vector3.zero
				, UnityEngine.Vector3.one
				, SingletonMonoBehaviour<ScreenRoot>.instance.battleMiddleTransform
			);
			// Mutated hits use the MAX style and all other hits the CRITICAL style.
			gameObject.GetComponent<TextDamageNumber>().SetNumber((int)TotalPower
				, isMutation ? TextDamageNumber.Type.MAX : TextDamageNumber.Type.CRITICAL, BattleSide.ENEMY_SIDE
				, 1.5f, 0f);

		}
		/// <summary>
		/// 敵の表示制御
		/// </summary>
		/// <param name="active">If set to <c>true</c> active.</param>
		private void ViewEnemy(bool active)
		{
			mEnemy.gameObject.SetActive(active);
		}
		/// <summary>
		/// 最初のキャラ設定
		/// </summary>
		private void SetFirstCharacter()
		{
			// Skins the first up-to-five slots with the first entries in shuffled order before
			// they are shown.
			for (int i = 0; i < FIRST_MEMBER_COUNT && i < raidCharacterData.Count; i++)
			{
				mPlayer[i].SetSpine(
					raidCharacterData[i].character.resourceId,
					raidCharacterData[i].isMutation
				);
			}

			ViewPlayer(true);
		}

		/// <summary>
		/// プレイヤーの表示制御 
		/// </summary>
		/// <param name="active">表示する場合はtrue</param>
		private void ViewPlayer(bool active)
		{
			foreach (var p in mPlayer)
			{
				p.gameObject.SetActive(active);
			}
		}


		/// <summary>
		/// キャラクター配置処理
		/// </summary>
		private void SetRaidCharacterData()
		{
			//総ダメージの計算
			foreach (var character in Singleton<MasterData>.instance.characters)
			{

				//プレイヤーかどうかのチェックをしゴミ箱に入れない
				if (character.isPlayer)
				{
					// Player characters are skipped; only partner characters attack.
					continue;
				}

				//現在所持しているキャラクターの情報
				var userCardList = Singleton<UserData>.instance.userCards.Where(elem => elem.partnerId == character.id).ToList();
				// A character takes part only if the user holds at least one card whose partnerId
				// matches it.
				if (userCardList.Count <= 0)
				{
					continue;
				}
				var totalPower = 0;
				var totalTokkou = 0;

				// Sums, over the character's cards, each card's area tokkou and its atk + def +
				// hp.
				userCardList.ForEach(elem => {
					totalTokkou += elem.GetRaidTokkou(areaId);
					totalPower += elem.GetAtk() + elem.GetDef() + elem.GetHp();
				});

				// Random.Range(0, 100) yields 0 to 99, so the roll succeeds for exactly
				// MUTATION_PERCENT of those values; 30 gives a 30% chance.
				var isMutation = UnityEngine.Random.Range(0, 100) < MUTATION_PERCENT;
				if (isMutation)
				{
					// A mutation multiplies the character's power, for example 1000 × 3.0 = 3000.
					totalPower = (int)((float)totalPower * MUTATION_POWER_UP);
				}
				//カードの特効も追加する
				totalPower = (int)((float)totalPower * (((float)Singleton<UserData>.instance.GetTotalTokkou(areaId) + 100f) / 100f));

				// The multiplier above uses the user's total tokkou for the area. The
				// per-character totalTokkou is only stored as tokkouPercent. Continuing the
				// example, a total tokkou of 20 gives 3000 × 1.2 = 3600.
				raidCharacterData.Add(new RaidCharacterData{ character = character, attack = totalPower, isMutation = isMutation, tokkouPercent = totalTokkou});
				totalDamage += totalPower;

				Debug.Log("totalDamage:" + totalDamage + "   totalPower:" + totalPower +  "  character.id:" + character.id +  "   isMutaion:" + isMutation);
			}

			// Shuffling decides the attack order and which five entries end up last.
			raidCharacterData.Shuffle();

			//ボーナスダメージ
			int addAttack = 0;

			if (raidCharacterData.Count >= FIRST_MEMBER_COUNT)
			{
				// The last five attacks count a second time. For attacks of 100, 200, 300, 400 and
				// 500, 1500 is added, so those five contribute twice to totalDamage.
				addAttack = raidCharacterData[raidCharacterData.Count - 1].attack + raidCharacterData[raidCharacterData.Count - 2].attack + raidCharacterData[raidCharacterData.Count - 3].attack + raidCharacterData[raidCharacterData.Count - 4].attack + raidCharacterData[raidCharacterData.Count - 5].attack;
			}
			Debug.Log("addAttack:" + addAttack);

			totalDamage += addAttack;

			Debug.Log("totalDamage:" + totalDamage);

			//同じキャラが 残念賞で当たって無いかどうかを判定する
			try
			{
				int ratio1 = UnityEngine.Random.Range(0, raidCharacterData.Count);
				int ratio2 = UnityEngine.Random.Range(0, raidCharacterData.Count);
				// The loop forces two different indices when there are at least two entries; with
				// one entry, both IDs are the same character.
				while (ratio1 == ratio2 && raidCharacterData.Count > 1)
				{
					ratio2 = UnityEngine.Random.Range(0, raidCharacterData.Count);
				}
				Singleton<UserData>.instance.raidResultChracterID1 = (raidCharacterData[ratio1].character.id);
				Singleton<UserData>.instance.raidResultChracterID2 = (raidCharacterData[ratio2].character.id);
			}
			catch (Exception e)
			{
				// When the list is empty, indexing throws, and fixed IDs 2 and 3 are stored
				// instead.
				Singleton<UserData>.instance.raidResultChracterID1 = 2;
				Singleton<UserData>.instance.raidResultChracterID2 = 3;
			}

		}



		/// <summary>
		/// キャラクター攻撃処理
		/// </summary>
		/// <param name="attackId">Attack identifier.</param>
		/// <param name="number">何個目のキャラクターか</param>

		private void PlayerAction(int attackId, int number)
		{
			// Reactivates the slot, which the previous sequence on it left hidden.
			mPlayer[attackId].gameObject.SetActive(true);
			//移動処理
			var attackCharacter = mPlayer[attackId].transform;

			var attackSkeleton = mPlayer[attackId].SkeletonAnimation;
			// Restores full opacity, since the previous fade on this slot ended at alpha 0.
			attackSkeleton.skeleton.a = 1f;

			mPlayer[attackId].SetSpine(
				raidCharacterData[number].character.resourceId,
				raidCharacterData[number].isMutation
			);

			//攻撃処理
			var dots = DOTween.Sequence();
			var attackTime = CHARA_MOVE_TIME;

			// The first five attackers move in twice as fast, in 0.15 s instead of 0.3 s.
			if (number < 5)
			{
				attackTime = attackTime / 2;
			}

			//キャラクター攻撃時
			dots.Append(attackCharacter.DOLocalMoveZ(MOVE_Z, attackTime));
			// Runs when the move in ends: the enemy shakes, the number appears and the character's
			// effect plays.
			dots.AppendCallback(() =>
			{
				//敵ダメージ時の演出
				EnemyDamageEffect();
				//ダメージ数表示
				SetDamageNumber(raidCharacterData[number].attack, raidCharacterData[number].isMutation, true);
				//キャラごとのエフェクト
				SetEffectByCharacter(raidCharacterData[number].character.resourceId, false, true);

				// Only the first attacker speaks during the loop; ScreenStart voices the last one.
				if (number == 0)
				{
					PlaySkillVoice(raidCharacterData[number].isMutation, raidCharacterData[number].character.id);
				}
			});

			//次の攻撃の溜め時間
			dots.AppendInterval(0.15f);
			// Join attaches the retreat to z = -5 and the fade to the interval, so all three start
			// together. Each sequence lasts attackTime + 0.6 s.
			dots.Join(attackCharacter.DOLocalMoveZ(-5f, 0.6f));
			dots.Join(DOTween.To(() => attackSkeleton.skeleton.a, alpha => attackSkeleton.skeleton.a = alpha, 0, 0.6f));

			//攻撃後
			dots.AppendCallback(() =>
			{
				// The slot is hidden once the fade finishes.
				mPlayer[attackId].gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// 被ダメージ演出処理
		/// </summary>
		private void EnemyDamageEffect()
		{
			// Shakes for 0.5 s with strength 1 on X only, then moves the enemy to local X 0.5 over
			// 0.5 s.
			mEnemy.transform.DOShakePosition(0.5f, new Vector3(1f, 0f)).OnComplete(() =>
				{
					mEnemy.transform.DOLocalMoveX(0.5f, 0.5f);
				}
			);
		}

		/// <summary>
		/// レイドバトル開始演出
		/// </summary>
		/// <returns>The animation start.</returns>
		private IEnumerator coAnimationStart()
		{
			// Starts the boss BGM, then waits each frame until layer 0 of the spawned animation
			// reaches normalized time 1 before destroying it.
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_battle_boss"));

			var go = Utility.Instantiate(
				mAnimationBattleStart
				, SingletonMonoBehaviour<ScreenRoot>.instance.battleTopTransform
			);

			var animator = go.GetComponent<Animator>();
			while (true)
			{
				var animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if (animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					Destroy(go);
					break;
				}
			}
		}

		/// <summary>
		/// レイドバトルのボス決戦演出
		/// </summary>
		/// <returns>The animation start.</returns>
		private IEnumerator coAnimationBossAlert()
		{
			// Same polling as coAnimationStart, with an extra encounter sound effect.
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_battle_boss"));
			SoundManager.instance.playSeByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("battle_se/se_boss_encounter"), 0, false);

			var go = Utility.Instantiate(
				mAnimationBattleBossAlert
				, SingletonMonoBehaviour<ScreenRoot>.instance.battleTopTransform
			);
			var animator = go.GetComponent<Animator>();
			while (true)
			{
				var animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if (animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					Destroy(go);
					break;
				}
			}
		}
		/// <summary>
		/// レイドバトル終了演出
		/// </summary>
		/// <returns>The animation start.</returns>

		private IEnumerator coAnimationBattleEnd()
		{
			SoundManager.instance.playSeByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("se/jin_win"), 0, false);

			var go = Utility.Instantiate(
				mAnimationBattleEnd
				, SingletonMonoBehaviour<ScreenRoot>.instance.battleTopTransform
			);
			var animator = go.GetComponent<Animator>();
			while (true)
			{
				var animInfo = animator.GetCurrentAnimatorStateInfo(0);
				if (animInfo.normalizedTime < 1.0f)
				{
					yield return null;
				}
				else
				{
					// KillAll stops every running tween and delayed call, including gauge and fade
					// tweens, before the screen is reset.
					DOTween.KillAll();
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestRaidBattleSelect);
					break; ;
				}
			}
		}
		/// <summary>
		/// キャラごとのスキルエフェクト
		/// </summary>
		/// <param name="isMutation">If set to <c>true</c> is mutation.</param>
		private void SetEffectByCharacter(int resourceId, bool isMutation, bool posRandom = false)
		{
			// Resource IDs not listed below use IMPACT1 and play no sound.
			RaidBattleEffect getEffect = RaidBattleEffect.IMPACT1;

			// Groups resource IDs into effect families. isMutation picks the second variant, and
			// for two IDs it picks a different family entirely.
			switch (resourceId)
			{
				case 13101002:
				case 13101006:
				case 13101008:
				case 13101010:
				case 13101015:
				case 13101016:
				case 13101018:
					getEffect = isMutation ? RaidBattleEffect.IMPACT2 : RaidBattleEffect.IMPACT1;
					SoundManager.instance.playSeByAssetBundlep(AB_SE.SKILL_02);
					break;
				case 13101001:
				case 13101003:
				case 13101004:
				case 13101007:
				case 13101011:
				case 13101014:
					getEffect = isMutation ? RaidBattleEffect.SLASH2 : RaidBattleEffect.SLASH1;
					SoundManager.instance.playSeByAssetBundlep(AB_SE.SKILL_03);
					break;
				case 13101009:
					getEffect = isMutation ? RaidBattleEffect.CHAIN_SOW2 : RaidBattleEffect.CHAIN_SOW1;
					SoundManager.instance.playSeByAssetBundlep(AB_SE.SKILL_03);
					break;
				case 13101005:
				case 13101012:
				case 13101013:
				case 13101020:
					getEffect = isMutation ? RaidBattleEffect.HIT_FLASH2 : RaidBattleEffect.HIT_FLASH1;
					SoundManager.instance.playSeByAssetBundlep(AB_SE.ATK_04);
					break;
				case 13101019:
					getEffect = isMutation ? RaidBattleEffect.IMPACT2 : RaidBattleEffect.DAMAGE_FLASH1;
					SoundManager.instance.playSeByAssetBundlep(AB_SE.ATK_05);
					break;
				case 13101017:
					getEffect = isMutation ? RaidBattleEffect.SLASH2 : RaidBattleEffect.FIRE1;
					SoundManager.instance.playSeByAssetBundlep(AB_SE.SKILL_05);
					break;
				default:
					break;
			}

			// The default spot is (0, 3) relative to the enemy; random mode uses X from -1 to 1
			// and Y from 2 to 4.
			float X = 0;
			float Y = 3f;

			if (posRandom)
			{
				X = UnityEngine.Random.Range(-1f, 1f);
				Y = UnityEngine.Random.Range(2f, 4f);
			}

			// The effect is spawned under the enemy so its position is relative to it.
			var gameObject = Utility.Instantiate(
				mEffect[(int)getEffect]
				, new Vector3(X, Y, -0.5f)
				, UnityEngine.Vector3.zero
				, UnityEngine.Vector3.one
				, mEnemy.transform
			);
			gameObject.SetLayer(mEnemy.gameObject.layer);
			// Reparenting to the enemy's parent keeps the world position, so the effect does not
			// move with the enemy's later shake or slide.
			gameObject.transform.SetParent(gameObject.transform.parent.parent);
		}

		/// <summary>
		/// 敵撃破時のスキルエフェクト
		/// </summary>
		private void SetEffectEnemyDead()
		{
			RaidBattleEffect getEffect = RaidBattleEffect.ENEMY_DEAD;

			// Spawned at the enemy's origin, pushed 0.5 toward the camera on Z, and detached the
			// same way as the skill effects.
			var gameObject = Utility.Instantiate(
				mEffect[(int)getEffect]
				, new Vector3(0f, 0f, -0.5f)
				, UnityEngine.Vector3.zero
				, UnityEngine.Vector3.one
				, mEnemy.transform
			);
			gameObject.SetLayer(mEnemy.gameObject.layer);
			gameObject.transform.SetParent(gameObject.transform.parent.parent);
		}

		/// <summary>
		/// スキル命令ボイス
		/// </summary>
		private void PlaySkillVoice(bool isMutation1, int characterId)
		{
			//	変異するかしないかで離している
			if (isMutation1)
			{
				// A mutated character plays its mutation voice.
				SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_MUTATION_SKILL, characterId);
			}
			else
			{
				// Otherwise Utility.Random100(50) chooses between the two normal skill voices.
				if (Utility.Random100(50))
				{
					SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_SKILL1, characterId);
				}
				else
				{
					SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_SKILL2, characterId);
				}

			}
		}
		/// <summary>
		/// 撃破時の演出
		/// </summary>
		private void DeadAnimation()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.BOSS_DEAD);
			SetEffectEnemyDead();

			// Fades the enemy skeleton to alpha 0 over CHARA_MOVE_TIME (0.3 s), then deactivates
			// it.
			DOTween.To(() => mEnemy.SkeletonAnimation.skeleton.a, alpha => mEnemy.SkeletonAnimation.skeleton.a = alpha, 0, CHARA_MOVE_TIME).OnComplete(() =>
				{
					ViewEnemy(false);
				}
			);
		}

		/// <summary>
		/// 敵の設定のパラメータを設定する。
		/// </summary>
		/// <param name="wave">Wave.</param>
		/// <param name="totalDamage">Total damage.</param>
		private void SetEnemyData(Wave wave, int totalDamage)
		{
			// totalDamage here is the parameter, the raid damage stored in UserData before this
			// battle, not the field. For example, 1,000,000 - 400,000 leaves 600,000, and values
			// below zero become 0.
			raidEnemyData.hp = wave.hp - totalDamage;
			if (raidEnemyData.hp < 0)
			{
				raidEnemyData.hp = 0;
			}
			raidEnemyData.maxHp = wave.hp;
			// The gauge is set instantly, since isAnimeSkip defaults to true.
			mEnemy.SetHpGage(raidEnemyData.hp, raidEnemyData.maxHp);
		}
	}
}
