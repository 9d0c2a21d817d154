/*
 * Fills and controls a two-speaker battle conversation window. SetTextNew clamps the pair's
 * partner value, maps the battle talk type to a pair of master-data talk types, switches on change
 * or KO markers and sets balloon and tail sprites. It then hands the lines to SetText, which
 * writes both lines and face icons only when exactly two came back. GetBattleTalkList picks one
 * random master-data line per speaker. SetPause and SetPlay freeze and resume the Animator by
 * speed, and Delete destroys the whole window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{

	public class BattleTalk : MonoBehaviour
	{
		#region メンバ変数
		[SerializeField] Text mTalkText1;	// ここには、リストに入ってる会話が渡されていく
		[SerializeField] Text mTalkText2;
		[SerializeField] Image mFaceIcon1;	// ここには、リストに入ってるキャラクターIDが渡されていく
		[SerializeField] Image mFaceIcon2;
		[SerializeField] Image mImageFukidashi1;
		[SerializeField] Image mImageTail1;
		[SerializeField] Image mImageFukidashi2;
		[SerializeField] Image mImageTail2;
		[SerializeField] GameObject mChange1;
		[SerializeField] GameObject mKo1;
		[SerializeField] GameObject mChange2;
		[SerializeField] GameObject mKo2;
		[SerializeField] List<Sprite> bgList = new List<Sprite>();
		[SerializeField] List<Sprite> tailList = new List<Sprite>();
		#endregion

		#region パブリック関数

		/// <summary>
		/// 会話ウィンドウを消去する
		/// </summary>
		public void Delete()
		{
			GameObject.Destroy(gameObject);
		}

		public void SetPause()
		{
			GetComponent<Animator>().speed = 0f;
		}

		public void SetPlay()
		{
			GetComponent<Animator>().speed = 1f;
		}

		/// <summary>
		/// キャラのアイコンを取得する
		/// </summary>
		public Sprite GetCharaIconSprite(int charaId, bool isMutation)
		{
			Sprite sprite = null;

			sprite = Utility.AssetBundle.GetSpriteFace(charaId, isMutation);

			return sprite;
		}

		/// <summary>
		/// 会話ウィンドウにテキストやスプライトを適用する
		/// </summary>
		public void SetText(List<string> talkList, int characterId1, int characterId2, bool isMutation1, bool isMutation2, bool isBGDelete = true)
		{
			// Any other count, such as the empty list from an unknown type or a failed lookup, is
			// logged and leaves the previous text and icons as they were.
			if (talkList.Count != 2)
			{
				Debug.Log("talkList.Count Error:" + talkList.Count);
				return;
			}

			mTalkText1.text = talkList[0];
			mTalkText2.text = talkList[1];
			mFaceIcon1.sprite = GetCharaIconSprite(characterId1, isMutation1);
			mFaceIcon2.sprite = GetCharaIconSprite(characterId2, isMutation2);
		}

		public void SetTextNew(int charaId1, int charaId2, bool isMutation1, bool isMutation2, QuestBattleMain.TalkType type, bool isDeath, bool isBGDelete = true)
		{
			int partner = Singleton<UserData>.instance.GetUserPartnerValue(charaId1, charaId2);
			// パートナー用のトーク内容不正補正
			if(partner <= 0)
            {
				partner = 1;
            }
			// E.g. 0 or a negative value becomes 1 and anything above Define.MAX_PARTNER_LEVEL
			// becomes that maximum, so lookups use a level from 1 to the maximum.
			if(Define.MAX_PARTNER_LEVEL < partner)
            {
				partner = Define.MAX_PARTNER_LEVEL;
            }

			List<string> talkList = new List<string>();
			// Index into bgList and tailList: 1 for the three member-swap types and 0 otherwise,
			// so both lists need at least two entries.
			int bgIndex = 0;
			switch (type)
			{
				case QuestBattleMain.TalkType.OUT_X:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.OUT_X_1, MD.BattleTalk.TalkType.OUT_X_2);
					bgIndex = 1;
					// For OUT_X and IN_OUT the first speaker shows KO when isDeath is set and
					// change otherwise, while the second always shows change; these markers are
					// only ever switched on here.
					if (isDeath)
					{
						this.mKo1.SetActive(true);
					}

					else
					{
						this.mChange1.SetActive(true);
					}
					this.mChange2.SetActive(true);
					break;
				case QuestBattleMain.TalkType.IN_OUT:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.IN_OUT_1, MD.BattleTalk.TalkType.IN_OUT_2);
					bgIndex = 1;
					if (isDeath)
					{
						this.mKo1.SetActive(true);
					}
					else
					{
						this.mChange1.SetActive(true);
					}
					this.mChange2.SetActive(true);
					break;
				case QuestBattleMain.TalkType.IN_X:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.IN_X_1, MD.BattleTalk.TalkType.IN_X_2);
					bgIndex = 1;
					this.mChange1.SetActive(true);
					this.mChange2.SetActive(true);
					break;
				case QuestBattleMain.TalkType.ATK:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.ATK_1, MD.BattleTalk.TalkType.ATK_2);
					break;
				case QuestBattleMain.TalkType.DAMAGE2:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.DAMAGE_1, MD.BattleTalk.TalkType.DAMAGE_2);
					break;
				case QuestBattleMain.TalkType.BATTLE_START:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.BATTLE_START, MD.BattleTalk.TalkType.BATTLE_START);
					break;
				case QuestBattleMain.TalkType.BATTLE_WIN:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.BATTLE_WIN, MD.BattleTalk.TalkType.BATTLE_WIN);
					break;
				case QuestBattleMain.TalkType.BATTLE_LOSE:
					talkList = this.GetBattleTalkList(partner, charaId1, charaId2, MD.BattleTalk.TalkType.BATTLE_LOSE, MD.BattleTalk.TalkType.BATTLE_LOSE);
					break;
				// An unknown type leaves talkList empty, so the sprites below are still applied
				// but SetText rejects the lines.
				default:
					Debug.LogError("No Type");
					break;
			}
            
			{
				this.mImageFukidashi2.sprite = this.mImageFukidashi1.sprite = this.bgList[bgIndex];
				this.mImageTail2.sprite = this.mImageTail1.sprite = this.tailList[bgIndex];
				this.SetText(talkList, charaId1, charaId2, isMutation1, isMutation2, isBGDelete);
			}
		}

		private List<string> GetBattleTalkList(int partner, int _charaId1, int _charaId2, MD.BattleTalk.TalkType type1, MD.BattleTalk.TalkType type2)
		{
			Debug.Log(string.Format("partner:{0}, _charaId1:{1}, _charaId2:{2}, type1:{3}, type2:{4}", partner, _charaId1, _charaId2, type1, type2));

			MasterData md = Singleton<MasterData>.instance;

			List<string> talkList = new List<string>();

			try
			{
				List<MD.BattleTalk> battleTalks = null;
				MD.BattleTalk resultBattleTalk = null;
				battleTalks = md.GetBattleTalk(_charaId1 - 13100999, _charaId2 - 13100999, type1, partner, true);
				resultBattleTalk = GetRandom<MD.BattleTalk>(battleTalks);
				talkList.Add(resultBattleTalk.text);

				// 社長の1人会話対応
				int charaId2 = resultBattleTalk.partnerId == 0 ? 0 : resultBattleTalk.characterId;
				// The second line is looked up for the second speaker, paired with the id chosen
				// from the first result.
				battleTalks = md.GetBattleTalk(_charaId2 - 13100999, charaId2, type2, partner, false);
				resultBattleTalk = GetRandom<MD.BattleTalk>(battleTalks);
				talkList.Add(resultBattleTalk.text);
			}
			catch (System.Exception ex)
			{
				// If a lookup or random pick throws, the list returned holds zero or one line,
				// which SetText then rejects.
				Debug.LogError("ERROR: SetText");
				Debug.LogError("ex:" + ex);
			}
			return talkList;
		}

		public static T GetRandom<T>(List<T> list)
		{
			// Random.Range with int arguments excludes the upper bound, so a list of 3 yields
			// index 0, 1 or 2; an empty list makes Range return 0 and the indexer throw.
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		#endregion
	}
}
