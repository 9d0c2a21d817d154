/*
 * Fills a card detail dialog for one owned card: name, partner character, stats, skills,
 * experience bar, rarity stars, evolution badge, limit-break marks and a voice button. It then
 * scales the panel open from zero with DOTween. SetCardDetail shows the card's current state.
 * SetCardDetailForRebirth instead shows a level-1, zero-rebirth preview from master default stats
 * for rarity 4 and up when isupdate is false, and the current state otherwise. Both start
 * coroutines that load the large art and, where allowed, decide through ViewRarityButton whether
 * the rebirth button opens a LimitBreakDialog. The setup methods add listeners and star icons on
 * top of any already present, so each instance takes one setup call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class UserCardDetail : MonoBehaviour
    {
        [SerializeField]
        RectTransform mBase;

        [SerializeField]
        Image mImageCharacter;

        [SerializeField]
        GameObject imageBase;

        [SerializeField]
        Image mReleaseType;

        [SerializeField]
        GameObject mRare;

        [SerializeField]
        Transform mRareParent;
        /// <summary>
        /// Star sprites by evolution: index 0 normal, 1 uke, 2 seme, 3 friend. The list needs at
        /// least four entries.
        /// </summary>
        [SerializeField]
        List<Sprite> mListSpriteRare;

        [SerializeField]
        Text mTextName;
        [SerializeField]
        Text mTextCharacterName;

        [SerializeField]
        Text mTextBattleSkillLv;
        [SerializeField]
        Text mTextBattleSkill;
        [SerializeField]
        Text mTextBattleSkillExplain;

        [SerializeField]
        Text mTextLeaderSkill;
        [SerializeField]
        Text mTextLeaderSkillExplain;

        [SerializeField]
        Text mTextLv;
        [SerializeField]
        Slider mSliderLv;
        [SerializeField]
        Text mTextExp;
        [SerializeField]
        Text mTextHP;
        [SerializeField]
        Text mTextAtk;
        [SerializeField]
        Text mTextDef;
        [SerializeField]
        Text mTextTree;

		/// <summary>
		/// One mark per rebirth; the code reads the first four entries.
		/// </summary>
		[SerializeField]
		List<GameObject> mListLimitBreak;

        [SerializeField]
        Button mButtonVoice;

        [SerializeField]
        GameObject mCardZoom;
        
        [SerializeField]
        Image mTypeIcon;
        /// <summary>
        /// Indexed by the card attribute minus one, so attribute 1 uses entry 0.
        /// </summary>
        [SerializeField]
        List<Sprite> mTypeIconList;
        /// <summary>
        /// The card shown by the last setup call; the voice, zoom and rebirth handlers read it, and
        /// it stays null until a setup method runs.
        /// </summary>
        UserCard uc;

		[SerializeField]
		private GameObject limitbreak;
		[SerializeField]
		private Button rebitrhButton;
		[SerializeField]
		Button mButtonDecide;
        [SerializeField]
        Text mTextCharacterNameRoman;
        [SerializeField]
        Image mImageCharacterIcon;

        /// <summary>
        /// Cards whose rarity is at or below this value never show the rebirth button.
        /// </summary>
        private const int LvRestriction = 3;
        /// <summary>
        /// A non-null action shows the decide button, which runs the action and then closes the
        /// dialog.
        /// </summary>
        public void SetCardDetail(int id, EVOLUTION evolution, Action action = null)
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);
            UserData userData = Singleton<UserData>.instance;
            MasterData masterData = Singleton<MasterData>.instance;
            uc = userData.GetCardkById(id);
            BL.MD.Card cd = masterData.GetCardById(uc.cardId);
            BL.MD.Skill sk = masterData.GetSkillById(cd.skillId);
            BL.MD.LeaderSkill lsk = masterData.GetLeaderSkillById(cd.leaderSkillId);

            StartCoroutine(Utility.AssetBundle.coSetSprite(mImageCharacter, uc.cardId, Utility.CardType.LARGE, uc.evolution));
			// This runs alongside the art load and may wait on a server call before it shows or
			// disables the rebirth button.
			StartCoroutine(ViewRarityButton(uc));

            mTextName.text = string.Format("{0}", cd.name);
            var chara = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId);
            mTextCharacterName.text = chara.GetFullName();
            mTextCharacterNameRoman.text = chara.name_roman;
            // The icon path uses the character id minus one, padded to two digits: id 5 loads
            // chara_icon_04.
            mImageCharacterIcon.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", chara.id - 1));

            mTextLv.text = string.Format("<size=40>{0}</size>/ {1}", uc.GetLevel(), uc.GetMaxLevel());
            mTextHP.text = string.Format("{0}", uc.GetHp());
            mTextAtk.text = string.Format("{0}", uc.GetAtk());
            mTextDef.text = string.Format("{0}", uc.GetDef());
            // Tree progress is a fraction scaled to a percent and truncated: 0.457 shows "45%".
            mTextTree.text = string.Format("{0}%", (int)(uc.GetTreeProgress() * 100));

            mTextBattleSkillLv.text = string.Format("Lv{0}", uc.skillLevel);
            mTextLeaderSkill.text = string.Format("{0}", lsk.name);
            mTextLeaderSkillExplain.text = string.Format("{0}", lsk.flavor);
            mTextBattleSkill.text = string.Format("{0}", sk.name);
            mTextBattleSkillExplain.text = string.Format("{0}", sk.flavor);

            // At or above the level cap, the remaining exp shows 0, the bar is full and the
            // next-level lookup is skipped.
            if (uc.GetLevel() >= uc.GetMaxLevel())
            {
                mTextExp.text = "0";
                mSliderLv.value = 1;
            }
            else
            {
                // Needed exp is next-level exp minus the card's exp, floored at 0. The bar is the
                // share of the current level already gained. With current 100, next 300 and exp
                // 250, it shows 50 and a bar of 0.75.
                var current = masterData.GetCardExpByLevel(uc.level, uc.GetRarity());
                var next = masterData.GetCardExpByLevel(uc.level + 1, uc.GetRarity());
                var needExp = next - uc.exp;
                if (needExp < 0)
                {
                    needExp = 0;
                }
                mTextExp.text = string.Format("{0}", needExp);
                mSliderLv.value = (float)(uc.exp - current) / (float)(next - current);
            }

            if (mTypeIcon != null)
            {
                // A null icon reference skips the attribute icon, so prefabs without one still
                // work.
                mTypeIcon.sprite = mTypeIconList[(int)cd.attribute - 1];
            }

            // One star per rarity point, each with a sprite chosen by evolution; the _BEFORE
            // states share the sprite of their final state.
            for (int i = 0; i < cd.rarity; i++)
            {
                Image rare = Utility.Instantiate(mRare, mRareParent).GetComponent<Image>();
                switch (uc.evolution)
                {
                    case EVOLUTION.FRIEND:
                        rare.sprite = mListSpriteRare[3];
                        break;
                    case EVOLUTION.SEME_BEFORE:
                    case EVOLUTION.SEME:
                        rare.sprite = mListSpriteRare[2];
                        break;
                    case EVOLUTION.UKE_BEFORE:
                    case EVOLUTION.UKE:
                        rare.sprite = mListSpriteRare[1];
                        break;
                    case EVOLUTION.NORMAL:
                        rare.sprite = mListSpriteRare[0];
                        break;
                    default:
                        rare.sprite = mListSpriteRare[0];
                        break;
                }
            }

            mReleaseType.enabled = true;
            // Value 0 hides the badge and 1 to 3 pick a sprite. Any other value leaves the badge
            // enabled with whatever sprite it already had.
            switch (uc.GetUkeSeme())
            {
                case 0:
                    mReleaseType.enabled = false;
                    break;
                case 1:
                    mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
                    break;
                case 2:
                    mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
                    break;
                case 3:
                    mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");
                    break;
            }
			for (int i = 0; i < 4; i++)
			{
				// The first rebirthCount marks are lit: a rebirthCount of 2 turns on marks 0 and
				// 1.
				mListLimitBreak[i].SetActive(i < uc.rebirthCount);
			}
            // The button exists only when the card has a voice string, and is visible only when
            // the partner character's voice flag is set. A press stops the playing voice and then
            // plays the evolution-specific one.
            if(cd.voice != string.Empty)
            {
                mButtonVoice.gameObject.SetActive(Singleton<UserData>.instance.GetCharacterByCharacterId(uc.partnerId).voice);
                mButtonVoice.onClick.AddListener(() =>
                {
                    SoundManager.StopVoice();
                    var voice = GetEvolutionVoice(uc);
                    StartCoroutine(coPlayVoice(voice));
                });
            }
            else
            {
                mButtonVoice.gameObject.SetActive(false);
            }
            if (action != null)
            {
                mButtonDecide.gameObject.SetActive(true);
                // The callback runs before the closing animation, and the dialog is destroyed only
                // when the shrink completes.
                mButtonDecide.onClick.AddListener(() =>
                {
                    action();
                    mBase.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                });
            }
            else
            {
                mButtonDecide.gameObject.SetActive(false);
            }
            // With the next line, the panel begins at zero scale and grows to full size over 0.2
            // seconds.
            mBase.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            mBase.localScale = Vector3.zero;
        }
        /// <summary>
        /// NORMAL, UKE, SEME and FRIEND map to voice, voice_evo1, voice_evo2 and voice_evo3. Any
        /// other state, including the _BEFORE ones, logs an error and keeps the base voice.
        /// </summary>
        string GetEvolutionVoice(UserCard uc)
        {
            var masterData = Singleton<MasterData>.instance;
            var card = masterData.GetCardById(uc.cardId);
            var voice = card.voice;
            switch (uc.evolution)
            {
                case EVOLUTION.NORMAL:
                    voice = card.voice;
                    break;
                case EVOLUTION.UKE:
                    voice = card.voice_evo1;
                    break;
                case EVOLUTION.SEME:
                    voice = card.voice_evo2;
                    break;
                case EVOLUTION.FRIEND:
                    voice = card.voice_evo3;
                    break;
                default:
                    Debug.Log("■■■■■■■■■■■■■■■■■■■存在しない進化タイプです■■■■■■■■■■■■■■■■■■■");
                    break;
            }
            return voice;
        }
        IEnumerator coPlayVoice(string voice)
        {
            // Playback waits for the asset bundle download and runs inside its completion
            // callback.
            yield return StartCoroutine(AssetBundleManger.instance.coAssetBundleDownload(voice, () =>
            {
                SoundManager.instance.playVoiceByAssetBundlep(voice);
            }));
        }

		/// <summary>
		/// Rarity 3 or lower hides the button. If no owned copy can take another rebirth, or the
		/// pool-card query returns nothing, the button is left in place but made non-interactive.
		/// Only when both checks pass is it shown and wired.
		/// </summary>
		private IEnumerator ViewRarityButton(UserCard uc)
		{
			if(uc.GetRarity() <= LvRestriction) rebitrhButton.gameObject.SetActive(false);
			else
			{
				if(!Check(uc))
					rebitrhButton.GetComponent<Button>().interactable = false;
				else
				{
					// The query fills OtherData.poolcards, which is read right after it finishes.
					yield return StartCoroutine(APIManager.instance.APIGetPoolCard(uc.cardId));
					if(Singleton<OtherData>.instance.poolcards.Count < 1)
						rebitrhButton.GetComponent<Button>().interactable = false;
					else
					{
						rebitrhButton.gameObject.SetActive(true);
						rebitrhButton.onClick.AddListener(() =>
						{
							// The limit-break dialog takes this object's name and is placed under
							// the front layer without keeping world position.
							GameObject obj = Instantiate(limitbreak);
							obj.GetComponent<LimitBreakDialog>().Setup(uc);
							obj.name = this.name;
							obj.transform.SetParent(ScreenManager.instance.GetFront().transform.transform, false);
						});
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Gathers every owned copy with the same cardId, including this one, and returns true if
		/// any has fewer than 4 rebirths. Copies at 4 and 2 return true; a single copy at 4 returns
		/// false.
		/// </summary>
		private bool Check(UserCard uc)
		{
			List<UserCard> list = new List<UserCard>();
			for(int i=0; i<Singleton<UserData>.instance.userCards.Count; ++i)
			{
				if(Singleton<UserData>.instance.userCards[i].cardId == uc.cardId)
				{
					list.Add(Singleton<UserData>.instance.userCards[i]);
				}
			}
			bool bo = false;
			for(int i=0; i<list.Count; ++i)
			{
				if(list[i].rebirthCount < 4)
					bo = true;
			}
			return bo;
		}

        /// <summary>
        /// Plays the cancel sound, shrinks the panel over 0.2 seconds and destroys it once the
        /// tween completes.
        /// </summary>
        public void CloseDialog()
        {
            SoundManager.instance.playSe(SE.CANCEL);
            mBase.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// The zoom view is created under the dialog layer and reads uc, so a setup method must
        /// have run first.
        /// </summary>
        public void SetCardZoom()
        {
            SoundManager.instance.playSe(SE.ENTER);
            CardZoom mCard = Utility.Instantiate(mCardZoom, ScreenManager.instance.DialogBase).GetComponent<CardZoom>();
            mCard.SetSprite(uc);
        }
		#region rebirthdialog


        /// <summary>
        /// The preview branch applies when rarity is 4 or more and isupdate is false. isExchange
        /// only blocks the rebirth-button check there. isupdate also picks evolution stars and the
        /// evolution voice over the base ones.
        /// </summary>
        public void SetCardDetailForRebirth(int id, EVOLUTION evolution, bool isupdate = false, bool isExchange = false, Action action = null)
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);
            UserData userData = Singleton<UserData>.instance;
            MasterData masterData = Singleton<MasterData>.instance;
            uc = userData.GetCardkById(id);
            BL.MD.Card cd = masterData.GetCardById(uc.cardId);
			// The button starts hidden; only ViewRarityButton in the preview branch can show it
			// again.
			rebitrhButton.gameObject.SetActive(false);

            if (4 <= cd.rarity && !isupdate)
            {
                BL.MD.Skill sk = masterData.GetSkillById(cd.skillId);
                BL.MD.LeaderSkill lsk = masterData.GetLeaderSkillById(cd.leaderSkillId);
                
                StartCoroutine(Utility.AssetBundle.coSetSprite(mImageCharacter, uc.cardId, Utility.CardType.LARGE, uc.evolution));
                if (!isExchange)
                {
                    StartCoroutine(ViewRarityButton(uc));
                }

                mTextName.text = string.Format("{0}", cd.name);
                var chara = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId);
                mTextCharacterName.text = chara.GetFullName();
                mTextCharacterNameRoman.text = chara.name_roman;
                mImageCharacterIcon.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", chara.id - 1));

                int rebirth = 0;
                // The preview shows level 1 against the level cap for zero rebirths, together with
                // the master default HP, ATK and DEF.
                mTextLv.text = string.Format("<size=40>{0}</size>/ {1}", 1, uc.GetMaxLevelByRebirthCount(rebirth));
                mTextHP.text = string.Format("{0}", cd.defaultHp);
                mTextAtk.text = string.Format("{0}", cd.defaultAtk);
                mTextDef.text = string.Format("{0}", cd.defaultDef);
                mTextTree.text = string.Format("{0}%", 0);

                mTextLeaderSkill.text = string.Format("{0}", lsk.name);
                mTextLeaderSkillExplain.text = string.Format("{0}", lsk.flavor);
                mTextBattleSkill.text = string.Format("{0}", sk.name);
                mTextBattleSkillExplain.text = string.Format("{0}", sk.flavor);

                mTextBattleSkillLv.text = string.Format("Lv{0}", uc.skillLevel);

                var current = masterData.GetCardExpByLevel(1, cd.rarity);
                // The remaining exp compares the card's own exp with master exp for level 2,
                // floored at 0, while the bar is fixed at empty.
                var next = masterData.GetCardExpByLevel(2, cd.rarity);
                var needExp = next - uc.exp;
                if (needExp < 0)
                {
                    needExp = 0;
                }
                mTextExp.text = string.Format("{0}", needExp);
                mSliderLv.value = 0;

                for (int i = 0; i < 4; i++)
                {
                    // The preview clears every mark, whatever the card's real rebirth count.
                    mListLimitBreak[i].SetActive(false);
                }
            }
            else
            {
                BL.MD.Skill sk = masterData.GetSkillById(cd.skillId);
                BL.MD.LeaderSkill lsk = masterData.GetLeaderSkillById(cd.leaderSkillId);
                StartCoroutine(Utility.AssetBundle.coSetSprite(mImageCharacter, uc.cardId, Utility.CardType.LARGE, uc.evolution));

                mTextName.text = string.Format("{0}", cd.name);
                var chara = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId);
                mTextCharacterName.text = chara.GetFullName();
                mTextCharacterNameRoman.text = chara.name_roman;
                mImageCharacterIcon.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", chara.id - 1));


                // Same current-state display as SetCardDetail, but the exp bar runs without the
                // level-cap check.
                mTextLv.text = string.Format("<size=40>{0}</size>/ {1}", uc.GetLevel(), uc.GetMaxLevel());
                mTextHP.text = string.Format("{0}", uc.GetHp());
                mTextAtk.text = string.Format("{0}", uc.GetAtk());
                mTextDef.text = string.Format("{0}", uc.GetDef());
                mTextTree.text = string.Format("{0}%", (int)(uc.GetTreeProgress() * 100));
                mTextBattleSkillLv.text = string.Format("Lv{0}", uc.skillLevel);

                mTextLeaderSkill.text = string.Format("{0}", lsk.name);
                mTextLeaderSkillExplain.text = string.Format("{0}", lsk.flavor);
                mTextBattleSkill.text = string.Format("{0}", sk.name);
                mTextBattleSkillExplain.text = string.Format("{0}", sk.flavor);

                var current = masterData.GetCardExpByLevel(uc.level, uc.GetRarity());
                var next = masterData.GetCardExpByLevel(uc.level + 1, uc.GetRarity());
                var needExp = next - uc.exp;
                if (needExp < 0)
                {
                    needExp = 0;
                }
                mTextExp.text = string.Format("{0}", needExp);
                mSliderLv.value = (float)(uc.exp - current) / (float)(next - current);

                for (int i = 0; i < 4; i++)
                {
                    mListLimitBreak[i].SetActive(i < uc.rebirthCount);
                }
            }
            if (mTypeIcon != null)
            {
                mTypeIcon.sprite = mTypeIconList[(int)cd.attribute - 1];
            }

            for (int i = 0; i < cd.rarity; i++)
            {
                Image rare = Utility.Instantiate(mRare, mRareParent).GetComponent<Image>();

                // Only an update shows evolution-colored stars; any other call uses the base star
                // sprite.
                if (isupdate)
                {
                    switch (uc.evolution)
                    {
                        case EVOLUTION.FRIEND:
                            rare.sprite = mListSpriteRare[3];
                            break;
                        case EVOLUTION.SEME_BEFORE:
                        case EVOLUTION.SEME:
                            rare.sprite = mListSpriteRare[2];
                            break;
                        case EVOLUTION.UKE_BEFORE:
                        case EVOLUTION.UKE:
                            rare.sprite = mListSpriteRare[1];
                            break;
                        case EVOLUTION.NORMAL:
                            rare.sprite = mListSpriteRare[0];
                            break;
                        default:
                            rare.sprite = mListSpriteRare[0];
                            break;
                    }
                }
                else
                {
                    rare.sprite = mListSpriteRare[0];
                }
            }

            if (cd.voice != string.Empty)
            {
                mButtonVoice.gameObject.SetActive(Singleton<UserData>.instance.GetCharacterByCharacterId(uc.partnerId).voice);
                mButtonVoice.onClick.AddListener(() =>
                {
                    // Outside update mode the base card voice plays without stopping the current
                    // one. In update mode the current voice is stopped first.
                    if (!isupdate)
                    {
                        StartCoroutine(coPlayVoice(cd.voice));
                    }
                    else
                    {
                        SoundManager.StopVoice();
                        var voice = GetEvolutionVoice(uc);
                        StartCoroutine(coPlayVoice(voice));
                    }

                });
            }
            else
            {
                mButtonVoice.gameObject.SetActive(false);
            }
            if (action != null)
            {
                mButtonDecide.gameObject.SetActive(true);
                mButtonDecide.onClick.AddListener(() =>
                {
                    action();
                    mBase.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                });
            }
            else
            {
                mButtonDecide.gameObject.SetActive(false);
            }
            mBase.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            mBase.localScale = Vector3.zero;
        }

        /// <summary>
        /// Hides every mark in the list, whatever the card's rebirth count.
        /// </summary>
        public void LimitBreakNumClear()
        {
            foreach(var b in mListLimitBreak)
                b.SetActive(false);
        }

		#endregion
    }
}
