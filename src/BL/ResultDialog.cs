/*
 * Drives one result dialog holding several panels: mutation release, rank up, trophies, event
 * points, bonus rewards, scenario release and missions. Each public Set method activates its own
 * panel, writes the shared header text, fills the panel from its arguments and the UserData and
 * MasterData singletons, then pops the dialog in by scaling it from zero to one over 0.2 seconds.
 * The two AP panels also start coroutines after a short delay that move sliders and text a little
 * each frame. closeAction hides the whole object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;


namespace BL
{
    public class ResultDialog : MonoBehaviour
    {
        #region inspector
        [SerializeField]
        private GameObject mMutationRelease;

        [SerializeField]
        private GameObject mRankUp;

        [SerializeField]
        private GameObject mTrophy;

        [SerializeField]
        private GameObject mEventPoint;

        [SerializeField]
        private GameObject mBonus;

        [SerializeField]
        private GameObject mRelease;

        [SerializeField]
        private GameObject mMission;


        [SerializeField]
        private GameObject mResultMutationCard;

        [SerializeField]
        private Transform mMutation;

        [SerializeField]
        private Text mAp;

        [SerializeField]
        private Slider mApSlider;

        [SerializeField]
        private Slider mApBgSlider;
    	[SerializeField]
    	private Slider mApSliderR18;

    	[SerializeField]
    	private Slider mApBgSliderR18;

        // ヘッダータイトル
        [SerializeField]
        private Text mTextHeadder;

    	//ランクアップ
        [SerializeField]
        private Text mTextNowRank;

        [SerializeField]
        private Text mTextAfterRank;

        [SerializeField]
        private Text mRankUpTextAp;

        [SerializeField]
        private Slider mRankUpApSlider;

        [SerializeField]
        private Slider mRankUpApSliderR18;

        [SerializeField]
        private GameObject mRankUpPerticle;

    	// トロフィー
        [SerializeField]
        private Text mTextCondition1;

        [SerializeField]
        private Text mTextCondition2;

        [SerializeField]
        private Text mTextCondition3;



        [SerializeField]
        private GameObject mTrophyOn1;

        [SerializeField]
        private GameObject mTrophyOn2;

        [SerializeField]
        private GameObject mTrophyOn3;

        [SerializeField]
        private GameObject mTrophyOff1;

        [SerializeField]
        private GameObject mTrophyOff2;

        [SerializeField]
        private GameObject mTrophyOff3;

    	//トロフィー報酬
        [SerializeField]
        private GameObject mItemIconVertical;

        [SerializeField]
        private Transform mItemIcon1;

        [SerializeField]
        private Transform mItemIcon2;

        [SerializeField]
        private Transform mItemIcon3;

    	//イベントポイント
        [SerializeField]
        private Text mTextGetPoint;

        [SerializeField]
        private Text mTextAfterEventPoint;

        [SerializeField]
        private Text mTextNowEventPoint;

        [SerializeField]
        private Text mTextNextEventPoint;

        [SerializeField]
        private GameObject mGameObjectNextEventPoint;

        [SerializeField]
        private Text mTextPointType;


    	//キミニドキドキ報酬
        [SerializeField]
        private GameObject mDialogItemBonus;

        [SerializeField]
        private Transform mBonusItemBase;

        [SerializeField]
        private Transform mBonusItemBaseOverCount;

        [SerializeField]
        private Text mTextBonus;

    	//開放
        [SerializeField]
        private Text mTextReleaseMiddle;

        [SerializeField]
        private Text mTextReleaseunder;

        [SerializeField]
        private Button mButtonGoScenario;
        #endregion
    	/// <summary>
    	/// Builds one ResultMutationCard per card in the selected deck, then drains the AP display
    	/// from ap_battle to ap_mutation.
    	/// </summary>
    	public void SetMutationRelease(string header, List<int> mutationList, int ap_battle, int ap_mutation)
    	{
    		mMutationRelease.SetActive (true);

            mTextHeadder.text = header;

    		float delta = 0f;
    		// Deck slots hold card uniqueIds; 0 marks an empty slot and is skipped.
    		foreach (var item in Singleton< UserData >.instance.userDecks[Singleton< UserData >.instance.selectdeck].cards) {
    			if (item != 0) {
    				var userCard = Singleton<UserData>.instance.GetCardkById (item);
    				var character = Singleton<MasterData>.instance.GetCharacterById (userCard.partnerId);
    				bool judge = mutationList.Contains (item);
    				GameObject go = Utility.Instantiate (mResultMutationCard, mMutation);
    				go.GetComponent<ResultMutationCard> ().Set (item, character.GetFullName (), judge, delta);
    				// Only mutated cards push the delay, so they reveal one after another: first
    				// mutated card at 0 s, second at 0.3 s, third at 0.6 s; an unmutated card
    				// takes whatever delay has built up so far.
    				if (judge) {
    					delta += 0.3f;
    				}
    			}
    		}
    		// The AP animation waits 0.75 seconds so the card reveals start first.
    		DOVirtual.DelayedCall (0.75f, () => {
                StartCoroutine(coMutationRelease(ap_battle, ap_mutation));
    		});
            RectTransform rt = GetComponent<RectTransform>();
            // DOScale reads its start value when the tween first runs, so zeroing the scale right
            // after creating it still makes the dialog grow from zero; every Set method ends with
            // this same pop-in.
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
    		rt.localScale = Vector3.zero;
        }
        /// <summary>
        /// Lowers AP in two passes, first the front slider and text, then the background slider,
        /// each by a fixed step per frame until the value is at or below ap_mutation.
        /// </summary>
        IEnumerator coMutationRelease(int ap_battle, int ap_mutation)
        {
            // Sliders show AP as a fraction of maxStamina, e.g. 8 of 10 is 0.8.
            int maxAP = Singleton<UserData>.instance.maxStamina;
            float startAP = (float)ap_battle;
            int goalAP = ap_mutation;
            // A zero ap_battle makes the first pass start from 3; the second pass restarts from
            // the real ap_battle.
            if (startAP == 0)
            {
                startAP = 3;
            }

            // The isR18 flag picks which front slider is shown and steps by 0.2 instead of 0.1,
            // e.g. 10 down to 8 takes about 10 frames per pass against about 20 otherwise.
            if (SingletonMonoBehaviour<APIManager>.instance.isR18)
            {
                mApSliderR18.gameObject.SetActive(true);
                mApSlider.gameObject.SetActive(false);
                // The background slider stays at the old AP during the first pass, so the gap
                // between the two sliders shows what was spent until the second pass closes it.
                mApBgSliderR18.value = startAP / maxAP;
                while (true)
                {
                    startAP -= 0.2f;
                    // The text shows the value truncated to an int over maxStamina, e.g. 9.7
                    // prints 9.
                    mAp.text = string.Format("<color=#efedaa>{0}</color>/{1}", (int)startAP, maxAP);
                    mApSliderR18.value = startAP / maxAP;
                    if (startAP <= goalAP)
                    {
                        break;
                    }
                    yield return 0;
                }
                startAP = (float)ap_battle;
                while (true)
                {
                    startAP -= 0.2f;
                    mApBgSliderR18.value = startAP / maxAP;
                    if (startAP <= goalAP)
                    {
                        break;
                    }
                    yield return 0;
                }

            }
            else
            {
                mApSliderR18.gameObject.SetActive(false);
                mApSlider.gameObject.SetActive(true);
                mApBgSlider.value = startAP / maxAP;
                while (true)
                {
                    startAP -= 0.1f;
                    mAp.text = string.Format("<color=#efedaa>{0}</color>/{1}", (int)startAP, maxAP);
                    mApSlider.value = startAP / maxAP;
                    if (startAP <= goalAP)
                    {
                        break;
                    }
                    yield return 0;
                }
                startAP = (float)ap_battle;
                while (true)
                {
                    startAP -= 0.1f;
                    mApBgSlider.value = startAP / maxAP;
                    if (startAP <= goalAP)
                    {
                        break;
                    }
                    yield return 0;
                }
            }
        }

    	/// <summary>
    	/// Shows old and new rank, then after 0.2 seconds fills AP from ap_mutation up to
    	/// maxStamina.
    	/// </summary>
    	public void SetRankUp(string header, int nowRank, int afterRank, int nowAp, int afterAp, int ap_mutation)
        {
            // Hiding the particle first means it appears only when the delayed call turns it on
            // together with the fill.
            mRankUpPerticle.SetActive(false);
            mRankUp.SetActive(true);

            mTextHeadder.text = header;

            // {0:#,0} adds group separators, e.g. 12345 prints 12,345.
            mTextNowRank.text = string.Format("{0:#,0}", nowRank);
            mTextAfterRank.text = string.Format("{0:#,0}", afterRank);
            // This line holds afterAp over ap_mutation only until the coroutine's first frame
            // rewrites it.
            mRankUpTextAp.text = string.Format("<color=#efedaa>{0:#,0}</color>/{1:#,0}", afterAp, ap_mutation);

            DOVirtual.DelayedCall(0.2f, () => {
                mRankUpPerticle.SetActive(true);
                StartCoroutine(coRankUp(ap_mutation));
            });

            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

    	/// <summary>
    	/// Raises AP by 0.1 per frame until it reaches maxStamina, e.g. from 8 to 10 in about 20
    	/// frames; the isR18 flag picks which slider is shown.
    	/// </summary>
    	IEnumerator coRankUp(int ap_mutation)
        {
            int maxAP = Singleton<UserData>.instance.maxStamina;
            float startAP = ap_mutation;
            int goalAP = Singleton<UserData>.instance.maxStamina;

            if (SingletonMonoBehaviour<APIManager>.instance.isR18)
            {
                mRankUpApSliderR18.gameObject.SetActive(true);
                mRankUpApSlider.gameObject.SetActive(false);
                while (true)
                {
                    startAP += 0.1f;
                    mRankUpTextAp.text = string.Format("<color=#efedaa>{0}</color>/{1}", (int)startAP, maxAP);
                    mRankUpApSliderR18.value = startAP / maxAP;
                    if (startAP >= goalAP)
                    {
                        break;
                    }
                    yield return 0;
                }
            }
            else
            {
                mRankUpApSliderR18.gameObject.SetActive(false);
                mRankUpApSlider.gameObject.SetActive(true);
                while (true)
                {
                    startAP += 0.1f;
                    mRankUpTextAp.text = string.Format("<color=#efedaa>{0}</color>/{1}", (int)startAP, maxAP);
                    mRankUpApSlider.value = startAP / maxAP;
                    if (startAP >= goalAP)
                    {
                        break;
                    }
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Each trophy's achieved and unachieved markers come from separate flags, so a caller may
        /// show both, either or neither.
        /// </summary>
        public void SetTrophy(string header, string condition1, string condition2, string condition3,
        bool on1, bool on2, bool on3,
        bool off1, bool off2, bool off3,
        BL.MD.BattleStage battleStage
        )
        {
            mTrophy.SetActive(true);

            mTextHeadder.text = header;

            mTextCondition1.text = string.Format("{0}", condition1);
            mTextCondition2.text = string.Format("{0}", condition2);
            mTextCondition3.text = string.Format("{0}", condition3);

            mTrophyOn1.SetActive(on1);
            mTrophyOn2.SetActive(on2);
            mTrophyOn3.SetActive(on3);

            mTrophyOff1.SetActive(off1);
            mTrophyOff2.SetActive(off2);
            mTrophyOff3.SetActive(off3);

            // A reward icon is created in a slot only when MasterData has a reward for that trophy
            // type; the slot's on flag is passed to the icon too.
            var trophy = Singleton<MasterData>.instance.GetTrophyRewardId(battleStage.trophyType1);
            if (trophy != null)
            {
                GameObject go = Utility.Instantiate(mItemIconVertical, mItemIcon1);
                go.GetComponent<ItemIcon>().SetInformation(trophy.item_id, (BL.Utility.ItemType)trophy.type, trophy.count, on1, ItemDetail.DialogType.OS);
            }
            trophy = Singleton<MasterData>.instance.GetTrophyRewardId(battleStage.trophyType2);
            if (trophy != null)
            {
                GameObject go = Utility.Instantiate(mItemIconVertical, mItemIcon2);
                go.GetComponent<ItemIcon>().SetInformation(trophy.item_id, (BL.Utility.ItemType)trophy.type, trophy.count, on2, ItemDetail.DialogType.OS);
            }
            trophy = Singleton<MasterData>.instance.GetTrophyRewardId(battleStage.trophyType3);
            if (trophy != null)
            {
                GameObject go = Utility.Instantiate(mItemIconVertical, mItemIcon3);
                go.GetComponent<ItemIcon>().SetInformation(trophy.item_id, (BL.Utility.ItemType)trophy.type, trophy.count, on3, ItemDetail.DialogType.OS);
            }

            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        /// <summary>
        /// Shows points gained plus before and after totals; for EVENT_GACHA areas the totals come
        /// from the user's current eventp instead of the arguments.
        /// </summary>
        public void SetEventPoint(string header, int getEventPoint, int afterEventPoint, int nowEventPoint, int nextEventPoint, bool isViewNext, BL.MD.AreaType type = BL.MD.AreaType.EVENT,int tokkouPoint = 0,int tokkouPercent = 0 )
        {
            mEventPoint.SetActive(true);
            mGameObjectNextEventPoint.SetActive(isViewNext);
            mTextHeadder.text = header;

            mTextGetPoint.text = string.Format("獲得ポイント:<color=#00a38e>{0:#,0}</color>", getEventPoint);
            // A positive tokkouPoint appends the base points and boost percent to the gained line.
            if(tokkouPoint > 0) {
                mTextGetPoint.text += string.Format("({0}ポイント ＋ {1}%)",tokkouPoint,tokkouPercent );
            }


            if (isViewNext)
            {
                // A negative remaining amount is shown as 0.
                mTextNextEventPoint.text = string.Format("{0:#,0}", nextEventPoint > 0 ? nextEventPoint : 0);
            }

            // This branch hides the next-point row even when isViewNext is true and shows eventp
            // plus getEventPoint as the after value, e.g. 500 held and 120 gained show 620.
            if (type == BL.MD.AreaType.EVENT_GACHA)
            {
                mTextPointType.text = string.Format("{0}", "所持ポイント");
                mTextAfterEventPoint.text = string.Format("{0:#,0}", Singleton<UserData>.instance.eventp + getEventPoint);    
                mTextNowEventPoint.text = string.Format("{0:#,0}", Singleton<UserData>.instance.eventp);

                mGameObjectNextEventPoint.SetActive(false);
                mTextNextEventPoint.gameObject.SetActive(false);

            }
            else
            {
                mTextAfterEventPoint.text = string.Format("{0:#,0}", afterEventPoint);
                mTextNowEventPoint.text = string.Format("{0:#,0}", nowEventPoint);
            }
            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        public void SetBonus(string header, List<BL.MD.Reward> listReward, string freeText = "")
        {
            mBonus.SetActive(true);
            mTextHeadder.text = header;

            bool isRelease = false;

            // With more than five rewards, all of them go to the overflow row and its parent is
            // shown; with five or fewer all go to mBonusItemBase, e.g. six rewards put all six in
            // the overflow row.
            int maxLineItemCount = 5;
            mBonusItemBaseOverCount.parent.gameObject.SetActive(listReward.Count > maxLineItemCount);
            foreach (var item in listReward)
            {
                GameObject go = Utility.Instantiate(mDialogItemBonus, listReward.Count > maxLineItemCount ? mBonusItemBaseOverCount : mBonusItemBase);
                go.GetComponent<ItemIcon>().SetDialogItemBonus(item.item_id, (BL.Utility.ItemType)item.type, item.count, ItemDetail.DialogType.OS);

                // Any reward of type 5 switches the default message to the scenario-release one.
                if (item.type == 5)
                {
                    isRelease = true;
                }
                
            }

            // A non-empty freeText replaces the default message.
            if (string.IsNullOrEmpty(freeText))
            {
                mTextBonus.text = isRelease ? "シナリオが解放されました。" : "プレゼントボックスに送られました。";
            }
            else
            {
                mTextBonus.text = freeText;
            }
            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }
        /// <summary>
        /// Wraps a single reward in a list and reuses the list overload, so the type 5 and freeText
        /// rules still apply.
        /// </summary>
        public void SetBonus(string header, int itemId,int itemType,int itemCount, string freeText = "")
        {
            var list = new List<BL.MD.Reward>();
            BL.MD.Reward reward = new BL.MD.Reward();
            reward.item_id = itemId;
            reward.type = itemType;
            reward.count = itemCount;
            list.Add(reward);
            SetBonus(header,list,freeText);
        }

        /// <summary>
        /// Shows one event reward; the header is the title, the reward's point_group and a fixed
        /// suffix, and type 5 picks the same scenario-release message as SetBonus.
        /// </summary>
        public void SetEventBonus (string title, BattleResultEventReward battleResultEventReward)
        {
            mBonus.SetActive (true);
            mTextHeadder.text = string.Format (title + " {0} 達成報酬", battleResultEventReward.point_group);

            GameObject go = Utility.Instantiate (mDialogItemBonus, mBonusItemBase);
            go.GetComponent<ItemIcon> ().SetDialogItemBonus (battleResultEventReward.item_id, (BL.Utility.ItemType)battleResultEventReward.item_type, battleResultEventReward.item_count, ItemDetail.DialogType.OS);

            mTextBonus.text = battleResultEventReward.item_type == 5 ? "シナリオが解放されました。" : "プレゼントボックスに送られました。";
            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }
        public void SetRelease(string header, string middle, string under, Action action)
        {
            mRelease.SetActive(true);
            mTextHeadder.text = header;
            mTextReleaseMiddle.text = middle;
            mTextReleaseunder.text = under;
            // Each call adds another listener to the button; a null action makes the click do
            // nothing.
            mButtonGoScenario.onClick.AddListener(() =>
            {
                if (action != null)
                {
                    action();
                }
            });
            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }
        /// <summary>
        /// Only activates the mission panel and header; its content is whatever the panel already
        /// holds.
        /// </summary>
        public void SetMission(string header)
        {
            mMission.SetActive(true);
            mTextHeadder.text = header;
            RectTransform rt = GetComponent<RectTransform>();
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        /// <summary>
        /// Hides the whole dialog; panels activated earlier keep their own active state.
        /// </summary>
        public void closeAction()
        {
            gameObject.SetActive(false);
        }
    }
}
