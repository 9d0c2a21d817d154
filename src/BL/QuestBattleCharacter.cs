/*
 * Holds one battle participant's stats and drives its view. Player cards and enemies share the
 * type, and a private flag that only SetEnemy sets picks the enemy behaviour. An attack runs in
 * two steps: UseSkill, or its tutorial variant, chooses CurSkill, and Attack consumes it. Attack
 * then runs either the skill's conditions on chosen targets or a normal attack, which an enemy may
 * have redirected to a protector. Damage and healing go through private Damage and Heal, which
 * update the HP bar, blood material, numbers and effects; Damage calls Dead at zero HP. Effective
 * attack and defence combine leader bonuses, buffs and mutation multipliers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using BL.MD;

namespace BL
{
	/// <summary>
	/// バトルのキャラクター(味方カードと敵).
	/// </summary>
	public class QuestBattleCharacter : MonoBehaviour
	{
		#region Inspector
		// キャラ名・スキル名・スキル説明
		public Text mTextCharaName;
		public Text mTextSkillName;
		public Text mTextSkillFlavor;

		// HP
		[SerializeField] private Slider mHpSlider = null;
		[SerializeField] private Text mTextHp = null;
		// スキルターン
		[SerializeField] private Text mTextSkillTurn = null;
		[SerializeField] private GameObject mSkillReady = null;
		// アイコン・画像
		[SerializeField] private Image mImageCharaIcon = null;
		[SerializeField] private Image mImageCharacter = null;
		// メイン枠・死亡・変異の表示
		[SerializeField] private GameObject mMainFrame = null;
		[SerializeField] private GameObject mDead = null;
		[SerializeField] private GameObject mMutation = null;
		// バフ・デバフのアイコン(SupportTypeの順)
		[SerializeField] private GameObject[] mSupportIcons = null;
		// ダメージ数字・弥次のテンプレート
		[SerializeField] private GameObject mTextDamageNumber = null;
		[SerializeField] private GameObject mSubTalk = null;
		#endregion

		#region パラメータ
		public QuestBattleMain questBattleMain;
		public CharacterState state = CharacterState.CHAR_INIT;
		/// <summary>
		/// -1 until placed. SetEnemy sets it to the index in the owner's enemy array, and
		/// Array.IndexOf gives -1 if this object is not in that array.
		/// </summary>
		public int slotID = -1;
		public int uniqueId;
		public int cardId;
		public int characterId;
		public int level;
		public MD.Attribute attribute;
		public int hp;
		public int maxHp;
		public int atk;
		public int def;
		public bool isLeader;
		public bool isBoss;

		// 変異
		public bool isMutation;
		/// <summary>
		/// Reset to zero by SetIsMutation.
		/// </summary>
		public float mutation;
		// 体力50%を切ったときのポップアップを一度出したか
		public bool isDamagePopupView;

		// スキル
		public int skillId;
		public int skillMutationId;
		/// <summary>
		/// Turns left before the skill is ready; zero or below means ready, and a skill attack
		/// resets it to maxNeedTurn.
		/// </summary>
		public int needTurn;
		public int maxNeedTurn;

		// バフ・デバフ(SupportTypeの順、2は拘束)
		public BattleSupport[] battleSupports = { new BattleSupport(), new BattleSupport(), new BattleSupport() };

		// 表示
		public GameObject viewObject;
		public SkeletonAnimation skeletonAnimation;
		/// <summary>
		/// Last applied blood stage, 0 to 2; UpdateBlood compares against it so the material
		/// changes only when the stage changes.
		/// </summary>
		public int bloodType;
		#endregion

		// 今回の攻撃で使うスキル(UseSkillで決まる)
		public Skill CurSkill { get; private set; }

		/// <summary>
		/// Selects sounds, effects, protect redirection, blood handling, and which list a skill
		/// targets.
		/// </summary>
		private bool isEnemy;
		private int dropGold;
		private DropType dropType;
		/// <summary>
		/// The extra item drop is animated only when the drop type is not none and this count is
		/// positive.
		/// </summary>
		private int dropCount;

		// リーダースキルの効果(%)
		private int leaderAtkUp;
		/// <summary>
		/// Leader percentages start at zero and are filled only by SetLeaderSkill when the skill's
		/// target matches.
		/// </summary>
		private int leaderDefUp;
		private int leaderCriticalUp;
		private int leaderRandomHeal;
		private bool leaderAbnormalRecovery;
		// かばう確率の倍率
		private float protectUp = 1f;

		/// <summary>
		/// Offset above and in front of the view object where battle effects spawn.
		/// </summary>
		private const float EFFECT_POS_Y = 3f;
		private const float EFFECT_POS_Z = -0.5f;

		#region HP・状態

		/// <summary>
		/// 最大HPに対する割合(%)でHPを設定する。HPが残れば戦闘可能になる。
		/// </summary>
		public void SetHpPercentage(float percentage)
		{
			// Truncates before clamping: maxHp 250 at 33% gives 82.5, stored as 82. State is
			// recomputed from the result, so a dead character given a positive percentage returns
			// to waiting.
			hp = Mathf.Clamp((int)(maxHp * percentage / 100f), 0, maxHp);
			state = (hp > 0) ? CharacterState.CHAR_WAIT : CharacterState.CHAR_DEAD;
			ViewHp();
			UpdateBlood();
		}

		private void ViewHp()
		{
			if (mHpSlider != null)
			{
				// Guards against division by zero while maxHp is still 0.
				mHpSlider.value = (maxHp > 0) ? (float)hp / (float)maxHp : 0f;
			}
			if (mTextHp != null)
			{
				mTextHp.text = string.Format("{0}/{1}", hp, maxHp);
			}
		}

		/// <summary>
		/// ダメージを受ける
		/// </summary>
		private void Damage(int damage, bool isCritical)
		{
			// Dead characters ignore further hits, so Dead runs at most once per death.
			if (state == CharacterState.CHAR_DEAD)
			{
				return;
			}
			// Overkill is floored at zero hp, but the number shown later is still the full damage.
			hp -= damage;
			if (hp < 0)
			{
				hp = 0;
			}
			ViewHp();
			UpdateBlood();

			// At zero HP the death path replaces the hurt voice, crowd line and mutation prompt.
			if (hp == 0)
			{
				Dead();
			}
			else if (!isEnemy)
			{
				// The two hurt voice lines are picked at 50% each, and a separate 30% roll adds a
				// crowd line.
				SoundManager.instance.PlayVoiceByAssetBundle(Utility.Random100(50) ? SoundManager.VOICETYPE.BATTLE_DAMAGE1 : SoundManager.VOICETYPE.BATTLE_DAMAGE2, characterId);
				if (Utility.Random100(30))
				{
					questBattleMain.SetYaji(BattleTalkChange.CHANGE_TYPE.GAYA_DAMAGE);
				}
				// 体力が減ると変異か交代を迫られる
				if (!isMutation && QuestBattleDefine.IsChangeMutation(hp, maxHp))
				{
					// The voice, the danger cut-in and the flag happen together each time the
					// threshold test passes while the character is not mutated.
					SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.BATTLE_DAMAGE_CUT, characterId);
					questBattleMain.DangerCutin(this, QuestBattleMain.CutinTyep.DANGER);
					isDamagePopupView = true;
				}
			}

			// The hit sound, shake, blood effect and number play for both sides after the HP
			// change, including on the killing blow.
			SoundManager.instance.playSeByAssetBundlep(isCritical ? AB_SE.DMG_02 : AB_SE.DMG_01);
			if (viewObject != null)
			{
				viewObject.transform.DOShakePosition(0.5f, new Vector3(0.3f, 0f));
			}
			CreateEffect(this, isEnemy ? QuestBattleMain.BattleEffect.BLOOD_ENEMY : QuestBattleMain.BattleEffect.BLOOD);
			ViewNumber(damage, isCritical ? TextDamageNumber.Type.CRITICAL : TextDamageNumber.Type.DAMAGE);
		}

		/// <summary>
		/// 回復する
		/// </summary>
		private void Heal(int value)
		{
			// Dead targets and zero or negative amounts are ignored, so healing never revives
			// anyone.
			if (state == CharacterState.CHAR_DEAD || value <= 0)
			{
				return;
			}
			// Overheal is capped at maxHp, but the number shown is the requested amount, not the
			// amount actually restored.
			hp = Mathf.Min(hp + value, maxHp);
			ViewHp();
			UpdateBlood();
			CreateEffect(this, QuestBattleMain.BattleEffect.HEAL1);
			ViewNumber(value, TextDamageNumber.Type.HEAL);
		}

		private void Dead()
		{
			// The state is set first so that the calls below, and anything they trigger, see the
			// character as dead.
			state = CharacterState.CHAR_DEAD;
			CurSkill = null;
			// Death drops every buff, debuff and seal and hides their icons.
			InitSupport();
			ViewImageDead();

			if (isEnemy)
			{
				SoundManager.instance.playSeByAssetBundlep(isBoss ? AB_SE.BOSS_DEAD : AB_SE.ENEMY_DEAD);
				if (skeletonAnimation != null)
				{
					// Fades the skeleton's alpha to 0 over half a second with DOTween.
					DOTween.To(() => skeletonAnimation.skeleton.a, alpha => skeletonAnimation.skeleton.a = alpha, 0f, 0.5f);
				}
				// Gold is always animated, with the count argument zero and the gold amount in the
				// next slot; the item drop passes its count with gold zero.
				questBattleMain.SetCurrnetEnemy();
				questBattleMain.SetDropTypeAnimation(DropType.DROPTYPE_GOLD, 0, dropGold, slotID);
				if (dropType != DropType.DROPTYPE_NONE && dropCount > 0)
				{
					questBattleMain.SetDropTypeAnimation(dropType, dropCount, 0, slotID);
				}
			}
			else
			{
				// Player deaths add to the result trophy's death count before the cut-in.
				questBattleMain.battleResultTrophy.DeadCount++;
				questBattleMain.DangerCutin(this, QuestBattleMain.CutinTyep.DEAD);
			}
		}

		/// <summary>
		/// 死亡表示
		/// </summary>
		public void ViewImageDead()
		{
			if (mDead != null)
			{
				mDead.SetActive(state == CharacterState.CHAR_DEAD);
			}
		}

		/// <summary>
		/// メイン枠の表示(slotIDが0か1ならメイン)
		/// </summary>
		public void ViewImageMain()
		{
			if (mMainFrame != null)
			{
				mMainFrame.SetActive(slotID >= 0);
			}
		}

		/// <summary>
		/// 体力に合わせた血の段階(0:半分以上 1:半分未満 2:4分の1未満)
		/// </summary>
		private void UpdateBlood()
		{
			int type = 0;
			// Integer checks avoid division. With maxHp 100: hp 24 gives 96 < 100, stage 2; hp 49
			// gives 98 < 100 in the second test, stage 1; hp 50 stays at 0.
			if (maxHp > 0 && hp * 4 < maxHp)
			{
				type = 2;
			}
			else if (maxHp > 0 && hp * 2 < maxHp)
			{
				type = 1;
			}
			if (type != bloodType)
			{
				bloodType = type;
				SetBloodMaterial(bloodType);
			}
		}

		public void SetBloodMaterial(int type)
		{
			// Enemies keep their material; blood stages change player visuals only.
			if (isEnemy || skeletonAnimation == null || questBattleMain == null || questBattleMain.mResourceList == null)
			{
				return;
			}
			Material material = questBattleMain.mResourceList.GetBloodMaterial(characterId, type, isMutation);
			MeshRenderer meshRenderer = skeletonAnimation.GetComponent<MeshRenderer>();
			if (material != null && meshRenderer != null)
			{
				// A missing material or renderer leaves the current material in place.
				meshRenderer.material = material;
			}
		}
		#endregion

		#region 変異

		/// <summary>
		/// 変異する。属性に応じてHPが回復し、スキルは変異スキルになる。
		/// </summary>
		public void SetIsMutation()
		{
			// Dead characters cannot mutate. A live one heals by an attribute-based fraction of
			// maxHp through Heal, so the gain is capped at maxHp.
			if (state == CharacterState.CHAR_DEAD)
			{
				return;
			}
			isMutation = true;
			mutation = 0f;
			SoundManager.instance.playSeByAssetBundlep(AB_SE.MUTATION_ON);
			Heal((int)(maxHp * QuestBattleDefine.GetMutationHpHealByAttribute(attribute)));
			// isMutation is already true here, so the mutated skeleton data is loaded, then the
			// wait animation restarts on it.
			SetCharacterSpineData();
			SetSpineAnimation();
			ViewMutation();
		}

		public void ViewMutation()
		{
			if (mMutation != null)
			{
				mMutation.SetActive(isMutation);
			}
			if (!isEnemy)
			{
				// Only player icons switch between normal and mutated art.
				SetCharaIcon(isMutation ? BattleResourceList.CharaIconType.MUTATION_HIGH : BattleResourceList.CharaIconType.NORMAL_HIGH);
			}
		}
		#endregion

		#region 表示

		public void SetCharaIcon(BattleResourceList.CharaIconType charaIconType)
		{
			if (mImageCharaIcon != null && questBattleMain != null && questBattleMain.mResourceList != null)
			{
				mImageCharaIcon.sprite = questBattleMain.mResourceList.GetCharaIconSprite(characterId, charaIconType);
			}
		}

		/// <summary>
		/// キャラ画像(味方は後ろ姿、敵は敵画像)
		/// </summary>
		public void SetSprite(BattleSide side, int id)
		{
			if (mImageCharacter == null)
			{
				return;
			}
			if (side == BattleSide.PLAYER_SIDE)
			{
				// Player back sprites use a one-based number: id 13101003 minus 13101000 gives 3.
				mImageCharacter.sprite = Utility.GetSprite(string.Format(QuestBattleDefine.CHARACTER_BACK_SPRITE_PATH, id - Define.CONVERTION_CHAR_ID));
			}
			else
			{
				mImageCharacter.sprite = Utility.GetSprite(string.Format(QuestBattleDefine.ENEMY_SPRITE_PATH, id));
			}
		}

		/// <summary>
		/// Spineのデータを読み直す(メインにいる味方のみ)
		/// </summary>
		public void SetCharacterSpineData()
		{
			if (skeletonAnimation == null || questBattleMain == null || questBattleMain.mResourceList == null)
			{
				return;
			}
			SkeletonDataAsset skeletonDataAsset = questBattleMain.mResourceList.GetCharacterSkeletonDataAsset(characterId, isMutation);
			if (skeletonDataAsset == null)
			{
				return;
			}
			// Clear discards the asset's cached data before Initialize(true) rebuilds the
			// skeleton; the current blood stage is then reapplied to it.
			skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
			skeletonAnimation.skeletonDataAsset.Clear();
			skeletonAnimation.Initialize(true);
			SetBloodMaterial(bloodType);
		}

		/// <summary>
		/// 待機アニメーション
		/// </summary>
		public void SetSpineAnimation()
		{
			ChangeSpineAnimation("wait", true, true);
		}

		public void ChangeSpineAnimation(string animationName, bool loop, bool isForce)
		{
			if (skeletonAnimation == null || skeletonAnimation.state == null)
			{
				return;
			}
			// Dead characters keep their last animation unless isForce is set; the wait animation
			// callers always force it.
			if (!isForce && state == CharacterState.CHAR_DEAD)
			{
				return;
			}
			// Track 0 is replaced immediately, not queued.
			skeletonAnimation.state.SetAnimation(0, animationName, loop);
		}

		/// <summary>
		/// 控えの弥次
		/// </summary>
		public void SetSubTalk(string text)
		{
			if (mSubTalk == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			// Each call spawns a fresh copy beside the template, so several talks can show at
			// once.
			GameObject go = Utility.Instantiate(mSubTalk, mSubTalk.transform.parent);
			QuestBattleTalk talk = go.GetComponent<QuestBattleTalk>();
			if (talk != null)
			{
				talk.SetText(text);
			}
		}

		private void ViewNumber(int number, TextDamageNumber.Type type)
		{
			if (mTextDamageNumber == null)
			{
				return;
			}
			// Numbers are spawned as siblings of the template, tagged with this character's side.
			GameObject go = Utility.Instantiate(mTextDamageNumber, mTextDamageNumber.transform.parent);
			TextDamageNumber textDamageNumber = go.GetComponent<TextDamageNumber>();
			if (textDamageNumber != null)
			{
				textDamageNumber.SetNumber(number, type, isEnemy ? BattleSide.ENEMY_SIDE : BattleSide.PLAYER_SIDE);
			}
		}

		private Transform GetViewTransform()
		{
			return (viewObject != null) ? viewObject.transform : null;
		}

		private void CreateEffect(QuestBattleCharacter target, QuestBattleMain.BattleEffect battleEffect)
		{
			// Effects attach to the target's view object; a target without one gets no effect.
			Transform parent = target.GetViewTransform();
			if (parent != null)
			{
				questBattleMain.CreateEffect(battleEffect, parent, new Vector3(0f, EFFECT_POS_Y, EFFECT_POS_Z), Vector3.one, Vector3.zero);
			}
		}
		#endregion

		#region スキルターン

		public void SetNeedTurn(int turn)
		{
			needTurn = turn;
			ViewSkillNeedTurn();
		}

		public void ViewSkillNeedTurn()
		{
			if (mTextSkillTurn != null)
			{
				mTextSkillTurn.text = needTurn.ToString();
			}
			if (mSkillReady != null)
			{
				// The ready marker shows at zero or below, the same test UseSkill uses.
				mSkillReady.SetActive(needTurn <= 0);
			}
		}

		private Skill GetSkill()
		{
			// Mutated characters use the mutation skill id. An id of zero or less means no skill,
			// and the method returns null.
			int id = isMutation ? skillMutationId : skillId;
			if (id <= 0)
			{
				return null;
			}
			return Singleton<MasterData>.instance.GetSkillById(id);
		}

		/// <summary>
		/// スキルが溜まっていれば今回の攻撃をスキルにする
		/// </summary>
		public bool UseSkill()
		{
			// Cleared first so that a failed check never leaves a stale skill for Attack to use.
			CurSkill = null;
			if (state == CharacterState.CHAR_DEAD || needTurn > 0)
			{
				return false;
			}
			CurSkill = GetSkill();
			// A ready character whose skill id is unset still returns false and attacks normally.
			return CurSkill != null;
		}

		/// <summary>
		/// チュートリアルは指定どおりにスキルを使う
		/// </summary>
		public bool UseSkillTutorial(bool isSkill)
		{
			// Ignores needTurn and death; only isSkill and whether a skill id exists decide.
			CurSkill = isSkill ? GetSkill() : null;
			return CurSkill != null;
		}
		#endregion

		#region バフ・デバフ

		public void InitSupport()
		{
			// Fresh instances replace all three slots, and then every support icon is hidden.
			battleSupports = new BattleSupport[] { new BattleSupport(), new BattleSupport(), new BattleSupport() };
			SetAllSupportIcon(false);
		}

		/// <summary>
		/// false: 全て非表示、true: 効果中のものを表示
		/// </summary>
		public void SetAllSupportIcon(bool active)
		{
			for (int i = 0; i < battleSupports.Length; i++)
			{
				// Casting the index back to SupportType relies on the array and the enum sharing
				// the same order.
				SetActiveSupportIcon((SupportType)i, active && battleSupports[i].isOn);
			}
		}

		public void SetActiveSupportIcon(SupportType supportType, bool active)
		{
			// Out-of-range or empty icon entries are skipped, so fewer icons than support types is
			// tolerated.
			if (mSupportIcons != null && (int)supportType < mSupportIcons.Length && mSupportIcons[(int)supportType] != null)
			{
				mSupportIcons[(int)supportType].SetActive(active);
			}
		}

		private void SetSupport(SupportType supportType, int turn, int param)
		{
			// A new support replaces any active one of the same kind, resetting its turns and
			// parameter.
			battleSupports[(int)supportType] = new BattleSupport(true, turn, param);
			SetActiveSupportIcon(supportType, true);
		}

		/// <summary>
		/// 状態異常回復(リーダースキル)
		/// </summary>
		public bool AbnormalClear()
		{
			// Needs the leader flag, a live character and an active seal; only the seal slot is
			// cleared.
			if (!leaderAbnormalRecovery || state == CharacterState.CHAR_DEAD || !battleSupports[(int)SupportType.SEALED].isOn)
			{
				return false;
			}
			battleSupports[(int)SupportType.SEALED] = new BattleSupport();
			SetActiveSupportIcon(SupportType.SEALED, false);
			CreateEffect(this, QuestBattleMain.BattleEffect.ABNORMAL_CLEAR1);
			return true;
		}

		/// <summary>
		/// ランダム回復(リーダースキル): 半分の確率で最大HPの一部を回復する
		/// </summary>
		public bool RandomHeal()
		{
			// The random roll comes last, so full HP or no leader bonus never rolls. Example:
			// maxHp 800 with a bonus of 10 heals 80.
			if (leaderRandomHeal <= 0 || state == CharacterState.CHAR_DEAD || hp >= maxHp || !Utility.Random100(50))
			{
				return false;
			}
			Heal(maxHp * leaderRandomHeal / 100);
			return true;
		}

		/// <summary>
		/// プレイヤースキル: メインの味方の体力を半分回復する
		/// </summary>
		public void PlayerSkill()
		{
			// Integer division: maxHp 301 heals 150; Heal caps the result and ignores dead
			// characters.
			Heal(maxHp / 2);
		}
		#endregion

		#region リーダースキル

		/// <summary>
		/// 対象の属性(ALLは全員)ならリーダースキルの効果を持つ
		/// </summary>
		public void SetLeaderSkill(LeaderSkill leaderSkill)
		{
			if (leaderSkill == null)
			{
				return;
			}
			// Both values are cast to int, so the leader target and the attribute match by number
			// and the two enums must share values.
			if (leaderSkill.target != LeaderSkill.Range.ALL && (int)leaderSkill.target != (int)attribute)
			{
				return;
			}
			switch (leaderSkill.type)
			{
			case LeaderSkill.Type.ATK_UP:
				leaderAtkUp = leaderSkill.param;
				break;
			case LeaderSkill.Type.DEF_UP:
				leaderDefUp = leaderSkill.param;
				break;
			case LeaderSkill.Type.PROTECT_UP:
				// Param 20 gives a 1.2 multiplier on the protect chance.
				protectUp = 1f + leaderSkill.param / 100f;
				break;
			case LeaderSkill.Type.ABNORMAL_RECOVERY:
				leaderAbnormalRecovery = true;
				break;
			case LeaderSkill.Type.RANDOM_HEAL:
				leaderRandomHeal = leaderSkill.param;
				break;
			case LeaderSkill.Type.CRITICAL_UP:
				leaderCriticalUp = leaderSkill.param;
				break;
			case LeaderSkill.Type.MAXHP_UP:
				// Raises maxHp by a percentage and refills hp: 1000 with param 15 becomes 1150.
				// Another call compounds, since it uses the current maxHp.
				maxHp += maxHp * leaderSkill.param / 100;
				hp = maxHp;
				break;
			default:
				break;
			}
		}
		#endregion

		#region 敵

		/// <summary>
		/// 敵の設定
		/// </summary>
		public void SetEnemy(Wave wave, int gold, bool _isBoss)
		{
			isEnemy = true;
			isBoss = _isBoss;
			isMutation = false;
			slotID = System.Array.IndexOf(questBattleMain.enemyObject, this);
			level = wave.level;
			attribute = wave.attribute;
			maxHp = wave.hp;
			hp = wave.hp;
			atk = wave.atk;
			def = wave.def;
			dropGold = gold;
			dropType = wave.dropType;
			dropCount = wave.drop_count;
			skillId = wave.skill_id;
			// Enemies have no mutation skill; their starting turn count comes from the wave skill,
			// or zero when there is none.
			skillMutationId = 0;
			Skill skill = GetSkill();
			maxNeedTurn = (skill != null) ? skill.needTurn : 0;
			SetNeedTurn(maxNeedTurn);
			// Cleared so that a skill chosen earlier does not carry into the new enemy's first
			// attack.
			CurSkill = null;

			// Activated before the Spine data load and the forced wait animation.
			gameObject.SetActive(true);
			if (skeletonAnimation != null && questBattleMain.mResourceList != null)
			{
				SkeletonDataAsset skeletonDataAsset = questBattleMain.mResourceList.GetEnemySkeletonDataAsset(wave, isBoss);
				if (skeletonDataAsset != null)
				{
					skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
					skeletonAnimation.skeletonDataAsset.Clear();
					skeletonAnimation.Initialize(true);
				}
			}
			ChangeSpineAnimation("wait", true, true);
			ViewImageDead();
		}
		#endregion

		#region 攻撃

		/// <summary>
		/// 攻撃する。UseSkillでスキルが決まっていればスキル、なければ通常攻撃(追撃中は連携攻撃)。
		/// </summary>
		public void Attack(QuestBattleCharacter opp)
		{
			if (opp == null || state == CharacterState.CHAR_DEAD)
			{
				return;
			}
			// CurSkill is consumed here, so each UseSkill choice applies to one attack; a skill
			// attack also restarts the turn counter.
			Skill skill = CurSkill;
			CurSkill = null;
			if (skill != null)
			{
				SetNeedTurn(maxNeedTurn);
				SkillAttack(skill, opp);
			}
			else
			{
				NormalAttack(opp);
			}
		}

		private void NormalAttack(QuestBattleCharacter opp)
		{
			QuestBattleCharacter target = opp;
			// 敵の攻撃はもう一人のメインがかばうことがある
			if (isEnemy && target.state != CharacterState.CHAR_DEAD && questBattleMain.isCheckProtect(target.protectUp, target.slotID))
			{
				// Only enemy normal attacks can be redirected. The check uses the target's protect
				// multiplier and slot, and the protector is whatever GetOpponentCharacter returns
				// for that slot.
				QuestBattleCharacter protect = questBattleMain.GetOpponentCharacter(target.slotID);
				if (protect != null)
				{
					CreateEffect(protect, QuestBattleMain.BattleEffect.PROTECT1);
					target = protect;
				}
			}

			// The critical is rolled first; a chain attack then discards it.
			bool isCritical = Utility.Random100(QuestBattleDefine.GetCriticalRateByAttribute(attribute, isMutation, !isEnemy));
			int damage;
			if (!isEnemy && questBattleMain.IsAddAttack)
			{
				// 連携攻撃: 二人の攻撃力で攻撃する
				QuestBattleCharacter pair = questBattleMain.GetOpponentCharacter(slotID);
				// With no partner, this character's own attack stands in for the partner's, so the
				// average equals its own attack; 300 and 500 average to 400.
				float pairAtk = (pair != null) ? pair.GetTotalAtk() : GetTotalAtk();
				damage = QuestBattleDefine.GetAddAttackDamage((int)((GetTotalAtk() + pairAtk) / 2f), (int)target.GetTotalDef(), Random.Range(0, 10));
				isCritical = false;
			}
			else
			{
				damage = GetDamage(target, isCritical);
			}
			// Tutorial overrides apply after all other damage math.
			damage = GetTutorialDamage(damage);

			if (!isEnemy)
			{
				SoundManager.instance.PlayVoiceByAssetBundle(isCritical ? SoundManager.VOICETYPE.BATTLE_CRITICAL : (Utility.Random100(50) ? SoundManager.VOICETYPE.BATTLE_ATTACK1 : SoundManager.VOICETYPE.BATTLE_ATTACK2), characterId);
			}
			SoundManager.instance.playSeByAssetBundlep(isCritical ? AB_SE.ATK_02 : AB_SE.ATK_01);
			CreateEffect(target, isCritical ? QuestBattleMain.BattleEffect.SLASH2 : QuestBattleMain.BattleEffect.SLASH1);
			// Damage lands on the final target, which may be the protector rather than opp.
			target.Damage(damage, isCritical);
		}

		private void SkillAttack(Skill skill, QuestBattleCharacter opp)
		{
			SoundManager.instance.playSeByAssetBundlep(isMutation ? AB_SE.SKILL_02 : AB_SE.SKILL_01);
			if (!isEnemy && Utility.Random100(30))
			{
				questBattleMain.SetYaji(BattleTalkChange.CHANGE_TYPE.GAYA_ATTACK);
			}
			// Each condition picks its own targets, so one skill can buff its own side and then
			// damage the other.
			foreach (Condition condition in skill.condition)
			{
				foreach (QuestBattleCharacter target in GetSkillTargets(condition, opp))
				{
					UseCondition(condition, target);
				}
			}
		}

		/// <summary>
		/// 対象: SELFは自分側、それ以外は相手側。ALLはその側の生きている全員。
		/// </summary>
		private List<QuestBattleCharacter> GetSkillTargets(Condition condition, QuestBattleCharacter opp)
		{
			bool isSelfSide = condition.target == Skill.Target.SELF;
			List<QuestBattleCharacter> targets = new List<QuestBattleCharacter>();
			if (condition.scope != Skill.Range.ALL)
			{
				// A single-target condition takes this character for SELF, otherwise opp, with no
				// state check.
				targets.Add(isSelfSide ? this : opp);
				return targets;
			}
			// 味方側は敵でなければメイン、敵側は敵キャラ
			bool isEnemySide = (isSelfSide == isEnemy);
			// Equality picks the enemy list when an enemy targets its own side or a player targets
			// the other side. Example: a player with a non-SELF condition gives false == false,
			// which is true, so the enemies are targeted.
			if (isEnemySide)
			{
				foreach (QuestBattleCharacter character in questBattleMain.enemyObject)
				{
					// Only waiting characters are included, so dead and initial-state ones are
					// skipped.
					if (character != null && character.state == CharacterState.CHAR_WAIT)
					{
						targets.Add(character);
					}
				}
			}
			else
			{
				// The player side covers only main slots below MAX_MAIN_NUM.
				for (int slot = 0; slot < QuestBattleDefine.MAX_MAIN_NUM; slot++)
				{
					QuestBattleCharacter character = questBattleMain.GetMainObject(slot);
					if (character != null && character.state == CharacterState.CHAR_WAIT)
					{
						targets.Add(character);
					}
				}
			}
			return targets;
		}

		private void UseCondition(Condition condition, QuestBattleCharacter target)
		{
			// Chooses buff or debuff visuals for ATK and DEF; the stored parameter is modParameter
			// exactly as given.
			bool isOwnSide = (target.isEnemy == isEnemy);
			switch (condition.effectType)
			{
			case Skill.Type.HEAL:
				// A percentage of the target's maxHp plus a flat amount: 2000 at 10 plus 50 heals
				// 250.
				target.Heal(target.maxHp * condition.modParameter / 100 + condition.addParameter);
				break;
			case Skill.Type.ATK:
				target.SetSupport(SupportType.ATK, condition.turnCount, condition.modParameter);
				CreateEffect(target, isOwnSide ? QuestBattleMain.BattleEffect.BUFF1 : QuestBattleMain.BattleEffect.DEBUFF1);
				break;
			case Skill.Type.DEF:
				target.SetSupport(SupportType.DEF, condition.turnCount, condition.modParameter);
				CreateEffect(target, isOwnSide ? QuestBattleMain.BattleEffect.BUFF1 : QuestBattleMain.BattleEffect.DEBUFF1);
				break;
			case Skill.Type.SEALED:
				target.SetSupport(SupportType.SEALED, condition.turnCount, 0);
				CreateEffect(target, QuestBattleMain.BattleEffect.SEALED1);
				break;
			case Skill.Type.DAMAGE:
				{
					// Uses non-critical normal damage scaled by a percentage plus a flat amount,
					// at least 1: a base of 120 at 150 plus 0 gives 180.
					int damage = GetDamage(target, false) * condition.modParameter / 100 + condition.addParameter;
					CreateEffect(target, isMutation ? QuestBattleMain.BattleEffect.IMPACT2 : QuestBattleMain.BattleEffect.IMPACT1);
					target.Damage(GetTutorialDamage(Mathf.Max(1, damage)), false);
				}
				break;
			case Skill.Type.DAMAGE_PERCENT:
				{
					// Based on the target's maxHp, so defence does not matter: 3000 at 5 gives
					// 150.
					int damage = target.maxHp * condition.modParameter / 100 + condition.addParameter;
					CreateEffect(target, isMutation ? QuestBattleMain.BattleEffect.FIRE2 : QuestBattleMain.BattleEffect.FIRE1);
					target.Damage(GetTutorialDamage(Mathf.Max(1, damage)), false);
				}
				break;
			default:
				break;
			}
		}

		private int GetDamage(QuestBattleCharacter target, bool isCritical)
		{
			float damage = QuestBattleDefine.GetDamage(GetTotalAtk(), target.GetTotalDef(), attribute, target.attribute, isCritical, isMutation);
			if (isCritical)
			{
				// The leader critical bonus multiplies on top: 200 with 25 becomes 250, then it is
				// truncated to an int.
				damage *= 1f + leaderCriticalUp / 100f;
			}
			return (int)damage;
		}

		/// <summary>
		/// チュートリアルでダメージが決まっていればその値
		/// </summary>
		private int GetTutorialDamage(int damage)
		{
			if (!questBattleMain.IsTutorial)
			{
				return damage;
			}
			// The side and slot pick the scripted number; a negative value means no override.
			int tutorialDamage = questBattleMain.GetTutorialDamage(!isEnemy, slotID);
			return (tutorialDamage >= 0) ? tutorialDamage : damage;
		}

		/// <summary>
		/// リーダースキル・バフ・変異を含めた攻撃力
		/// </summary>
		private float GetTotalAtk()
		{
			return GetTotalParam(atk, leaderAtkUp, SupportType.ATK, QuestBattleDefine.GetMutationAtkUpByAttribute(attribute));
		}

		/// <summary>
		/// リーダースキル・バフ・変異を含めた防御力
		/// </summary>
		private float GetTotalDef()
		{
			return GetTotalParam(def, leaderDefUp, SupportType.DEF, QuestBattleDefine.GetMutationDefUpByAttribute(attribute));
		}

		private float GetTotalParam(int param, int leaderUp, SupportType supportType, float mutationUp)
		{
			// The factors multiply in order leader, support, mutation: atk 100, leader 10 and buff
			// 20 give 100 × 1.1 × 1.2 = 132 before mutation scaling, and negative results floor at
			// zero.
			float value = param * (1f + leaderUp / 100f);
			if (battleSupports[(int)supportType].isOn)
			{
				value *= 1f + battleSupports[(int)supportType].param / 100f;
			}
			if (isMutation)
			{
				value *= mutationUp;
			}
			return Mathf.Max(0f, value);
		}
		#endregion

		/// <summary>
		/// 削除前の後始末
		/// </summary>
		public void Clear()
		{
			// Drops the skill and view references; stats and state are left as they are.
			CurSkill = null;
			viewObject = null;
			skeletonAnimation = null;
		}
	}
}
