/*
 * Drives the character power-up screen, where mix items are chosen as materials for the card whose
 * id is in `UserData.selectTrainingCardId`. `ScreenStart` snapshots the card into `beforestatus`,
 * then builds the card panel and the item list. `ViewDate` re-derives the projected experience,
 * level, stats and coin cost from the selected materials, and refreshes the button states.
 * Confirming sends the item ids to `APIMixItem` in `coMixItem`, may play a success animation, and
 * then opens the result panel. `coExp` animates the experience bar from the snapshot to the
 * updated card. Closing the result re-snapshots the card, so the next mix is measured from the new
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BL.MD;
using DG.Tweening;

namespace BL
{
    public class CharaMix : ScreenBase
    {
        #region SerializeField
        [SerializeField]
        Button clearbutton;
        [SerializeField]
        Button okbutton;
        [SerializeField]
        GameObject imageBase;
        [SerializeField]
        GameObject mCardIcon;
        [SerializeField]
        Transform mContents;
        [SerializeField]
        Transform mMatrials;
        [SerializeField]
        Text mTextCardName;
        [SerializeField]
        GameObject mMixResult;
        [SerializeField]
        Text mTextMixResultHp;
        [SerializeField]
        Text mTextMixResultAtk;
        [SerializeField]
        Text mTextMixResultDef;
        [SerializeField]
        Text mTextMixResultLevel;
        [SerializeField]
        GameObject mMixResultNormalSuccess;
        [SerializeField]
        GameObject mMixResultGreatSuccess;
        [SerializeField]
        Text mTextMixOldMaxLv;
        [SerializeField]
        Text mTextMixNewMaxLv;
        [SerializeField]
        Text mTextNowExp;
        [SerializeField]
        Text mTextNextExp;
        [SerializeField]
        Slider mExpSlider;

        CardInformation baseCardinformation;
        /// <summary>
        /// Result record shown by `Calculation`; cleared on screen start and when the result panel
        /// closes.
        /// </summary>
        MixResult mixResult;
        /// <summary>
        /// Clone of the training card taken before a mix, used as the "old" side of every
        /// before/after comparison. It is refreshed only by `SetBeforeStatus`, which runs from
        /// `ScreenStart` and `OnMixResultCloseButton`, so it still holds the pre-mix values when
        /// `coMixItem` passes it to `SetBaseStatus`.
        /// </summary>
        public UserCard beforestatus;
        #endregion SerializeField
        [SerializeField]
        GameObject itemobj;
        /// <summary>
        /// Playback speed applied to the success animation's `Animator` in `coMixItem`; values
        /// above 1 shorten it, so 1.2 plays it about 17% faster.
        /// </summary>
        float animespeed = 1.2f;
        [SerializeField]
        GameObject Contentsozai;
        [SerializeField]
        GameObject sozai;
        /// <summary>
        /// Level table rows with rarity 1, collected once in `ScreenStart`.
        /// </summary>
        List<LevelCard> listexp = new List<LevelCard>();

        [SerializeField]
        GameObject mMixDialog;
        public List<int> selectMaterialCardList = new List<int>();
        /// <summary>
        /// Clones of the user's items, built by `ViewItem` in the same order as
        /// `UserData.userItems`; each list button's name is its index into this list.
        /// </summary>
        public List<UserItem> tempitem;
        [SerializeField]
        Text TextGetExp;
        [SerializeField]
        Text TextMoneyCost;
        [SerializeField]
        Text TextNextLv;

        [SerializeField]
        Text TextBaseLv;
        [SerializeField]
        Text TextLv;
        [SerializeField]
        Text TextHp;
        [SerializeField]
        Text TextAtk;
        [SerializeField]
        Text TextDef;

        [SerializeField]
        Text TextBaseHp;
        [SerializeField]
        Text TextBaseAtk;
        [SerializeField]
        Text TextBaseDef;

        [SerializeField]
        Slider mSliderExp;
        [SerializeField]
        Image mImageSliderExp;

        [SerializeField]
        Slider mSliderExpAdd;
        [SerializeField]
        Image mImageSliderExpAdd;

        Item Items;

        #region CountResult
        [SerializeField]
        Text TextNewLv;
        [SerializeField]
        Text TextNewHp;
        [SerializeField]
        Text TextNewAtk;
        [SerializeField]
        Text TextNewDef;
        [SerializeField]
        Image mImageCard;
        #endregion CountResult

        [SerializeField]
        GameObject mPowerUpSuccessAnimation;
        [SerializeField]
        GameObject mPowerUpBigSuccessAnimation;
        [SerializeField]
        Transform mTransformLevelUpAnimationParent;
        [SerializeField]
        GameObject mUpAnimation;

        [SerializeField]
        GameObject mResultAnimationSkip;

        /// <summary>
        /// Percentage read from master config; an item whose attribute equals the card's has its
        /// exp multiplied by this value / 100.
        /// </summary>
        int attributeMatchBonus;
        /// <summary>
        /// Upper bound on selected materials; the item-button and `GetSozaiCount` checks compare
        /// the child count of `Contentsozai` against it.
        /// </summary>
        const int SELECTSOZAIMAX = 10;

        /// <summary>
        /// Uses `Clone` so later changes to the live card in `UserData` do not alter the snapshot.
        /// </summary>
        void SetBeforeStatus()
        {
            UserCard userCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            beforestatus = (UserCard)userCard.Clone();
        }

        /// <summary>
        /// Setup order matters: the snapshot must exist before any result can be compared, and
        /// `mixResult` is created only after the item list. The two asset coroutines run last, so
        /// the screen is already usable while the partner's resources download.
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            clearbutton.interactable = false;

            // Keeps only rarity-1 rows from the whole level table.
            for (int i = 0; i < Singleton<MasterData>.instance.levelCards.Count; i++)
            {
                if (Singleton<MasterData>.instance.levelCards[i].rarity == 1)
                {
                    listexp.Add(Singleton<MasterData>.instance.levelCards[i]);
                }
            }

            // Read once here; `ViewDate` and `CheckUpperLimitLevel` reuse the cached value on
            // every refresh.
            attributeMatchBonus = Singleton<MasterData>.instance.GetConfigByTypeInt(BL.MD.Config.TYPE.MIX_ITEM_ATTRIBUTE_MATCH_BONUS);

            SetBeforeStatus();

            string scenename = "能力上昇";
            // The side-menu back action replaces this screen with `CharaGrowChara` instead of
            // popping the screen stack.
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(
             SideMenu.SideMenuType.TRAINING, scenename, () =>
             {
                 SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(
                 ScreenName.CharaGrowChara);
             });

            SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu(true);

            CreateBaseCard();
            ViewItem();

            // The counters start at zero because no material is selected yet.
            mixResult = new MixResult();
            mixResult.clear();
            TextGetExp.text = string.Format("{0}", 0);
            TextMoneyCost.text = string.Format("{0}", 0);

            SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(3);

            var uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            // First queues resources tied to the card's `partnerId`, then waits for the download
            // to finish before the coroutine ends.
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.StrengthenResourceList(uc.partnerId));
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
            yield break;
        }

        /// <summary>
        /// Fills both the current-stat texts and the preview texts with the card's present values.
        /// It also sets the exp bar from the level table and recomputes the clear button from the
        /// current selection count.
        /// </summary>
        void CreateBaseCard()
        {
            UserCard baseUserCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);

            Sprite sprite = Utility.AssetBundle.GetSprite(baseUserCard.cardId, Utility.ItemType.CARD, Utility.CardType.SMALL, baseUserCard.evolution);
            if (sprite != null) mImageCard.sprite = sprite;

            TextBaseLv.text = string.Format("<size=27>{0}</size>/{1}", baseUserCard.GetLevel(), baseUserCard.GetMaxLevel());
            TextLv.text = string.Empty;
            TextHp.text = string.Format("{0}", baseUserCard.GetHp());
            TextAtk.text = string.Format("{0}", baseUserCard.GetAtk());
            TextDef.text = string.Format("{0}", baseUserCard.GetDef());

            TextBaseHp.text = string.Format("{0}", baseUserCard.GetHp());
            TextBaseAtk.text = string.Format("{0}", baseUserCard.GetAtk());
            TextBaseDef.text = string.Format("{0}", baseUserCard.GetDef());

            // `nowExp` is the cumulative exp at which the current level starts, and `nextexp` is
            // where the next level starts. For example, with thresholds 100 and 250 and card exp
            // 175, the bar shows (175-100)/(250-100) = 0.5, and `TextNextLv` shows 75.
            int nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(baseUserCard.level, baseUserCard.GetRarity());
            int nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(baseUserCard.level + 1, baseUserCard.GetRarity());
            int ans = nextexp - baseUserCard.exp;
            // Clamped so exp already past the next threshold shows 0 rather than a negative count.
            if (ans < 0) ans = 0;
            mSliderExp.value = (float)(baseUserCard.exp - nowExp) / (float)(nextexp - nowExp);

            TextNextLv.text = string.Format("{0}", ans);
            JudgeClearButtonActive();
        }

        /// <summary>
        /// Rebuilds the item list from `UserData.userItems`, appending a clone of each item that
        /// has master data to `tempitem`. Only `MIX` items get a button, but `c` advances for every
        /// cloned item, so `tempitem[c]` always matches the current item. The list is not cleared
        /// here; `OnClearButton` clears it before calling again.
        /// </summary>
        public void ViewItem()
        {
            mContents.transform.DestroyChildren();
            int c = 0;
            foreach (UserItem s in Singleton<UserData>.instance.userItems)
            {
                if (s.masterItem != null)
                {
                    BL.MD.Item ite = s.masterItem;
                    tempitem.Add((UserItem)s.Clone());
                    if (ite.type == Item.Type.MIX)
                    {
                        GameObject Item = Instantiate<GameObject>(itemobj);
                        // Items with no stock still appear, but their button starts
                        // non-interactable.
                        if (s.num <= 0)
                        {
                            Item.GetComponent<Button>().interactable = false;
                        }
                        Item.transform.SetParent(mContents.transform, false);
                        // Each button is bound to the cloned entry in `tempitem` rather than the
                        // live `UserItem`, so counts changed by selection do not touch `UserData`
                        // until the server mix.
                        Item.GetComponent<ItemInformation>().SetInformation(tempitem[c], Singleton<MasterData>.instance.GetItemById(tempitem[c].itemId));
                        Item.GetComponent<ItemInformation>().SetUpSozai(Item.GetComponent<ItemInformation>().CreateSelectSozai);
                        // The name is the index into `tempitem`, so a button can be mapped back to
                        // its item later.
                        Item.name = c.ToString();
                    }
                    c++;
                }
            }
        }

        /// <summary>
        /// Returns the item's raw exp value, without the attribute bonus.
        /// </summary>
        public int SetInformation(BL.MD.Item cd)
        {
            int exp = cd.exp;
            return exp;
        }

        /// <summary>
        /// Recomputes the whole preview from the materials under `mMatrials`. It sums each item's
        /// exp (with the attribute bonus) and coin cost, then shows the level and stats the card
        /// would have at exp + sum, along with the exp bars and the remaining exp to the next
        /// level. It ends by refreshing the clear button and the item buttons, so it is the usual
        /// entry point after any change to the selection.
        /// </summary>
        public void ViewDate()
        {
            int ex = 0;
            int moneys = 0;
            UserCard baseUserCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            // `GetComponentInChildren<Transform>` returns `mMatrials`' own Transform, so the loop
            // visits its direct children; each one is expected to carry a `DragObject`.
            Transform trans = mMatrials.GetComponentInChildren<Transform>();
            foreach (Transform o in trans)
            {
                DragObject d = o.GetComponent<DragObject>();
                // Materials flagged `isDestroy` are skipped, so a material being removed no longer
                // counts toward exp or cost.
                if (d.isDestroy == false)
                {
                    BL.MD.Item item = Singleton<MasterData>.instance.GetItemById(d.itemid.itemId);
                    int ep = item.exp;
                    // Example: an item with exp 75 and a bonus of 150 gives (int)(75 × 1.5) = 112,
                    // because the fractional part is truncated.
                    if ((int)baseUserCard.GetAttribute() == item.attribute)
                    {
                        ep = (int)(ep * (attributeMatchBonus / 100f));
                    }
                    ex += ep;
                    moneys += Singleton<MasterData>.instance.GetItemById(d.itemid.itemId).need_coin;
                }
            }

            TextMoneyCost.text = string.Format("{0}", moneys);

            // With no materials, the level preview is blank, and the stats fall back to the
            // current values in a smaller size.
            if (ex > 0)
                TextLv.text = string.Format("<size=27>{0}</size>/{1}", baseUserCard.GetLevel(baseUserCard.exp + ex), baseUserCard.GetMaxLevel());
            else
                TextLv.text = string.Format("{0}", string.Empty);

            if (ex > 0)
                TextHp.text = string.Format("<color=#F80784>{0}</color>", baseUserCard.GetHp(baseUserCard.exp + ex));
            else
                TextHp.text = string.Format("<size=22>{0}</size>", baseUserCard.GetHp());
            if (ex > 0)
                TextAtk.text = string.Format("<color=#F80784>{0}</color>", baseUserCard.GetAtk(baseUserCard.exp + ex));
            else
                TextAtk.text = string.Format("<size=22>{0}</size>", baseUserCard.GetAtk());
            if (ex > 0)
                TextDef.text = string.Format("<color=#F80784>{0}</color>", baseUserCard.GetDef(baseUserCard.exp + ex));
            else
                TextDef.text = string.Format("<size=22>{0}</size>", baseUserCard.GetDef());

            // `ts` is the projected level. The exp figures below are measured against that level's
            // thresholds, so `ans` is the exp still missing to reach `ts + 1`.
            int ts = baseUserCard.GetLevel(baseUserCard.exp + ex);
            int nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(ts, baseUserCard.GetRarity());
            int nowexpa = (baseUserCard.exp + ex) - nowExp;

            int nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(ts + 1, baseUserCard.GetRarity());
            int ans = nextexp - (baseUserCard.exp + ex);
            if (ans < 0) ans = 0;

            Debug.Log(string.Format("1:{0}   2:{1}", baseUserCard.GetLevel(), ts));
            TextGetExp.text = string.Format("{0}", ex);

            // If the selection would raise the level, the base bar is filled and tinted red.
            // Otherwise it shows current progress in white, and `mSliderExpAdd` shows progress
            // including the gain. For example, with thresholds 100 and 250, exp 130 and a gain of
            // 60, the bars read 0.2 and 0.6.
            if (baseUserCard.GetLevel() != ts)
            {
                mSliderExp.value = 1f;
                mImageSliderExp.color = Utility.GetRgbColor("#FF4D4D");
            }
            else
            {
                mImageSliderExp.color = Utility.GetRgbColor("#FFFFFF");
                mSliderExp.value = (float)(baseUserCard.exp - nowExp) / (float)(nextexp - nowExp);
                mSliderExpAdd.value = (float)(baseUserCard.exp - nowExp + ex) / (float)(nextexp - nowExp);
            }

            TextNextLv.text = string.Format("{0}", ans);

            JudgeClearButtonActive();

            // Runs last, so the max-level check can override the enablement set by earlier
            // refreshes.
            CheckMatrialButton();
        }

        /// <summary>
        /// Replaces the level preview with the plain current level.
        /// </summary>
        public void saibyouga()
        {
            UserCard baseUserCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            TextLv.text = string.Format("{0}", baseUserCard.GetLevel());
        }

        /// <summary>
        /// 対象のカードのレベルを上げるために必要なの経験値を導く
        /// </summary>
        public int GetCardLevelByExp(int exp)
        {
            // Returns the gap to the first entry in table order whose exp exceeds `exp`, across
            // all rarities. With rows 100, 250, 450 and exp 180, it returns 70. At or past the
            // last row it returns 0.
            foreach (BL.MD.LevelCard lv in Singleton<MasterData>.instance.levelCards)
            {
                if (exp < lv.exp)
                {
                    return lv.exp - exp;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reorders the selected-material objects under `Contentsozai` by ascending integer value
        /// of their names. Every child name must parse as an int, or `int.Parse` throws.
        /// </summary>
        public void SortSelectSozai()
        {
            List<Transform> sortList = new List<Transform>();

            foreach (Transform o in Contentsozai.transform)
            {
                sortList.Add(o.transform);
            }

            // Bubble sort that carries the smallest remaining name to position `i` on each pass;
            // for example, names 3, 1, 2 become 1, 2, 3.
            for (int i = 0; i < sortList.Count - 1; i++)
            {
                for (int j = sortList.Count - 1; j > i; j--)
                {
                    if (int.Parse(sortList[j].gameObject.name) < int.Parse(sortList[(j - 1)].gameObject.name))
                    {
                        Transform trandTrans = sortList[j];
                        sortList[j] = sortList[(j - 1)];
                        sortList[(j - 1)] = trandTrans;
                    }
                }
            }

            // Applies the sorted order to the hierarchy, which sets the display order of the
            // children.
            int num = 0;
            foreach (Transform t in sortList)
            {
                t.SetSiblingIndex(num);
                num++;
            }
        }

        /// <summary>
        /// Fills `mixResult` with "new" values from the live card and "old" values from the
        /// `beforestatus` snapshot, then shows the result panel.
        /// </summary>
        public void Calculation()
        {
            UserCard baseUserCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);

            mixResult.newLevel = baseUserCard.level;
            mixResult.oldLevel = beforestatus.level;

            mixResult.newAtk = baseUserCard.atk;
            mixResult.oldAtk = beforestatus.atk;

            mixResult.newDef = baseUserCard.def;
            mixResult.oldDef = beforestatus.def;

            mixResult.newHp = baseUserCard.hp;
            mixResult.oldHp = beforestatus.hp;

            OnMixAnimationButton();
        }

        /// <summary>
        /// Shows the result panel and exactly one success banner based on `successType`. For any
        /// other value, both banners keep their previous active state.
        /// </summary>
        public void OnMixAnimationButton()
        {
            mMixResult.SetActive(true);

            switch (mixResult.successType)
            {
                case MixResult.SuccessType.NORMAL:
                    mMixResultNormalSuccess.SetActive(true);
                    mMixResultGreatSuccess.SetActive(false);
                    break;
                case MixResult.SuccessType.GREAT:
                    mMixResultNormalSuccess.SetActive(false);
                    mMixResultGreatSuccess.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called with the pre-mix snapshot, compared against the live card (`baseUserCard2`). It
        /// writes the old stats into the result and "new" texts, plays the level-up voice only when
        /// the level changed, and starts `coExp` to count up to the new values. It then refreshes
        /// the main panel.
        /// </summary>
        public void SetBaseStatus(UserCard baseUserCard)
        {
            mTextCardName.text = baseUserCard.GetName();
            mTextMixResultLevel.text = string.Format("{0}", baseUserCard.level);
            mTextMixResultHp.text = string.Format("{0}", baseUserCard.GetHp());
            mTextMixResultAtk.text = string.Format("{0}", baseUserCard.GetAtk());
            mTextMixResultDef.text = string.Format("{0}", baseUserCard.GetDef());

            TextNewLv.text = mTextMixResultLevel.text;
            TextNewHp.text = mTextMixResultHp.text;
            TextNewAtk.text = mTextMixResultAtk.text;
            TextNewDef.text = mTextMixResultDef.text;

            UserCard baseUserCard2 = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            // The max-level label uses the live card's rebirth count for both old and new, so both
            // labels always show the same cap.
            mTextMixOldMaxLv.text = string.Format("/{0}", baseUserCard.GetMaxLevelByRebirthCount(baseUserCard2.rebirthCount));
            mTextMixNewMaxLv.text = mTextMixOldMaxLv.text;

            int ex = int.Parse(TextGetExp.text);
            if (baseUserCard.level != baseUserCard2.level)
            {
                SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.LVUP,baseUserCard2.partnerId);
            }

            // `mixResultSuccess` is set by the mix API: 0 shows the normal banner and 1 shows the
            // great banner. Other values leave both banners as they were.
            switch (Singleton<UserData>.instance.mixResultSuccess)
            {
                case 0:
                mMixResultNormalSuccess.SetActive(true);
                mMixResultGreatSuccess.SetActive(false);
                break;
                case 1:
                mMixResultNormalSuccess.SetActive(false);
                mMixResultGreatSuccess.SetActive(true);
                ex += ex / 2;
                break;
                default:
                break;
            }
            // The coroutine runs synchronously up to its first yield before `ViewDate` and
            // `CreateBaseCard` refresh the main panel, so the result texts are already initialised
            // from the old card.
            StartCoroutine(coExp(baseUserCard,baseUserCard2));
            ViewDate();
            CreateBaseCard();
        }
        /// <summary>
        /// Set by the skip button and polled once per frame by `coExp`.
        /// </summary>
        bool isSkip = false;
        /// <summary>
        /// Counts experience from `oldUserCard.exp` to `userCard.exp`, one point per frame. Each
        /// time the bar reaches the next threshold, it recomputes the level, thresholds and stats
        /// and spawns a level-up effect. It stops at max level, at the target exp, or when skipped,
        /// and hides the skip button in every case.
        /// </summary>
        IEnumerator coExp(UserCard oldUserCard,UserCard userCard)
        {
            isSkip = false;
            mResultAnimationSkip.SetActive(true);

            mTransformLevelUpAnimationParent.DestroyChildren();
            float oldExp = oldUserCard.exp;
            int endExp = userCard.exp;
            int maxLevel = userCard.GetMaxLevel();

            // The level and thresholds start from the snapshot, so the bar begins where the card
            // stood before the mix.
            int viewLevel = oldUserCard.GetLevel();
            int nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(oldUserCard.level, oldUserCard.GetRarity());
            int nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel+1, oldUserCard.GetRarity());
            int ans = nextexp - oldUserCard.exp;

            if (ans < 0) ans = 0;
            mTextNowExp.text = string.Format("{0}", oldUserCard.exp - nowExp);
            mTextNextExp.text = string.Format("{0}", nextexp - nowExp);

            // A card already at the cap shows a full bar with zero counts and final stats, with no
            // animation.
            if (maxLevel == viewLevel)
            {
                mExpSlider.value = 1f;
                mTextNowExp.text = string.Format("{0}", 0);
                mTextNextExp.text = string.Format("{0}", 0);
                TextNewHp.text = string.Format("{0}", userCard.GetHp());
                TextNewAtk.text = string.Format("{0}", userCard.GetAtk());
                TextNewDef.text = string.Format("{0}", userCard.GetDef());
                mResultAnimationSkip.SetActive(false);
                yield break;
            }

            // Example: old exp 180, target 300, and thresholds 100/250/450 → the first 70 frames
            // fill the bar to 250 and level up; the next 50 frames bring it to (300-250)/(450-250)
            // = 0.25.
            while (true)
            {
                // Skipping jumps straight to the level and stats for `endExp`. The max-level
                // branch shows the same full-bar state as the early exit.
                if (isSkip)
                {
                    viewLevel = userCard.GetLevel(endExp);
                    TextNewLv.text = string.Format("{0}", viewLevel);
                    nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel, oldUserCard.GetRarity());
                    nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel + 1, oldUserCard.GetRarity());
                    TextNewHp.text = string.Format("{0}", userCard.GetHp(endExp));
                    TextNewAtk.text = string.Format("{0}", userCard.GetAtk(endExp));
                    TextNewDef.text = string.Format("{0}", userCard.GetDef(endExp));

                    if (maxLevel == viewLevel)
                    {
                        mExpSlider.value = 1f;
                        mTextNowExp.text = string.Format("{0}", 0);
                        mTextNextExp.text = string.Format("{0}", 0);
                        TextNewHp.text = string.Format("{0}", userCard.GetHp());
                        TextNewAtk.text = string.Format("{0}", userCard.GetAtk());
                        TextNewDef.text = string.Format("{0}", userCard.GetDef());
                        mResultAnimationSkip.SetActive(false);
                        break;
                    }
                    ans = nextexp - (int)oldExp;
                    if (ans < 0) ans = 0;
                    mTextNowExp.text = string.Format("{0}", endExp - nowExp);
                    mTextNextExp.text = string.Format("{0}", nextexp - endExp);
                    mResultAnimationSkip.SetActive(false);
                    break;
                }
                // `oldExp` is a float but only grows by whole steps; it is cast to int for display
                // and threshold maths.
                oldExp++;
                ans--;
                mTextNowExp.text = string.Format("{0}", (int)oldExp - nowExp);
                mTextNextExp.text = string.Format("{0}", nextexp - (int)oldExp);
                float percent = (float)((int)oldExp - nowExp) / (float)(nextexp - nowExp);

                mExpSlider.value = percent;

                // Reaching `nextexp` means a level boundary. `viewLevel`, `nowExp` and `nextexp`
                // move to the new level, so the next frame's percent restarts near 0.
                if (percent >= 1f)
                {
                    viewLevel = oldUserCard.GetLevel((int)oldExp);
                    TextNewLv.text = string.Format("{0}", viewLevel);
                    nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel, oldUserCard.GetRarity());
                    nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel + 1, oldUserCard.GetRarity());
                    TextNewHp.text = string.Format("{0}", userCard.GetHp((int)oldExp));
                    TextNewAtk.text = string.Format("{0}", userCard.GetAtk((int)oldExp));
                    TextNewDef.text = string.Format("{0}", userCard.GetDef((int)oldExp));

                    // One level-up effect is spawned per level gained; earlier effects were
                    // cleared at the start under the same parent.
                    GameObject a = Utility.Instantiate(mUpAnimation, mTransformLevelUpAnimationParent, true, string.Empty);

                    if (maxLevel == viewLevel)
                    {
                        mExpSlider.value = 1f;
                        mTextNowExp.text = string.Format("{0}", 0);
                        mTextNextExp.text = string.Format("{0}", 0);
                        TextNewHp.text = string.Format("{0}", userCard.GetHp());
                        TextNewAtk.text = string.Format("{0}", userCard.GetAtk());
                        TextNewDef.text = string.Format("{0}", userCard.GetDef());
                        mResultAnimationSkip.SetActive(false);
                        break;
                    }
                    ans = nextexp - (int)oldExp;
                    if (ans < 0) ans = 0;
                    mTextNowExp.text = string.Format("{0}", (int)oldExp - nowExp);
                    mTextNextExp.text = string.Format("{0}", nextexp - nowExp);
                }
                // Checked after the level-up step, so a target that lands exactly on a threshold
                // still shows the new level before stopping.
                if (oldExp >= endExp)
                {
                    mTextNowExp.text = string.Format("{0}",   endExp - nowExp);
                    mTextNextExp.text = string.Format("{0}",  nextexp -endExp);

                    mExpSlider.value = (float)(oldExp - nowExp) / (float)(nextexp - nowExp);
                    mResultAnimationSkip.SetActive(false);
                    break;
                }

                // Yields one frame, so the animation length in frames equals the exp gained.
                yield return 0;
            }
        }

        /// <summary>
        /// The coroutine applies the skip on its next frame; the button is hidden immediately.
        /// </summary>
        public void OnClickResultAnimationSkip()
        {
            isSkip = true;
            mResultAnimationSkip.SetActive(false);
        }

        /// <summary>
        /// `n` is subtracted from the number of selected materials. This lets a caller check
        /// against fewer selections than are still attached. At the limit, every item button is
        /// disabled. Below it, buttons with stock are enabled, and buttons with a count below 1 are
        /// left unchanged.
        /// </summary>
        public void CheckItemButton(int n = 0)
        {
            Transform trans = mContents.GetComponent<Transform>();
            foreach (Transform o in trans)
            {
                if (SELECTSOZAIMAX <= Contentsozai.transform.childCount - n)
                {

                    o.GetComponent<Button>().interactable = false;
                }
                else if(Contentsozai.transform.childCount - n < SELECTSOZAIMAX)
                {
                    // Reads the count on the bound `tempitem` clone, not on `UserData`.
                    if (1 <= o.GetComponent<ItemInformation>().item.num)
                    {
                        o.GetComponent<Button>().interactable = true;
                    }
                     
                }
            }
        }

        /// <summary>
        /// Enables OK only while at least one selected material remains after discounting `n`.
        /// </summary>
        public void CheckOkButton(int n)
        {
            if (0 < Contentsozai.transform.childCount - n)
            {
                okbutton.GetComponent<Button>().interactable = true;
            }
            else
            {
                okbutton.GetComponent<Button>().interactable = false;
            }
        }

        /// <summary>
        /// True while fewer than `SELECTSOZAIMAX` materials are selected, i.e. one more can be
        /// added.
        /// </summary>
        public bool GetSozaiCount()
        {
            bool m_f = (Contentsozai.transform.childCount < SELECTSOZAIMAX) ? true : false;
            return m_f;
        }

        /// <summary>
        /// Same rule as `CheckOkButton`, with `minus` defaulting to 0.
        /// </summary>
        public void JudgeOkButtonActive(int minus = 0)
        {
            okbutton.GetComponent<Button>().interactable = (1 <= (Contentsozai.transform.childCount - minus)) ? true : false;
            Debug.Log("=== " + Contentsozai.transform.childCount);
        }

        /// <summary>
        /// Enables Clear while at least one material remains after discounting `minus`.
        /// </summary>
        public void JudgeClearButtonActive(int minus = 0)
        {
            clearbutton.interactable = (1 <= (Contentsozai.transform.childCount - minus)) ? true : false;
        }

        /// <summary>
        /// If the selected materials already bring the card to its max level, every item button is
        /// disabled. Otherwise the count limit applies. At exactly `SELECTSOZAIMAX` neither branch
        /// runs, so buttons keep their current state.
        /// </summary>
        private void CheckMatrialButton()
        {
            if (CheckUpperLimitLevel())
            {
                SetMatrialInteractable(false);
            }
            else
            {
                Transform trans = mContents.GetComponent<Transform>();
                foreach (Transform o in trans)
                {
                    if (SELECTSOZAIMAX < Contentsozai.transform.childCount)
                    {

                        o.GetComponent<Button>().interactable = false;
                    }
                    else if (Contentsozai.transform.childCount < SELECTSOZAIMAX)
                    {
                        if (1 <= o.GetComponent<ItemInformation>().item.num)
                        {
                            o.GetComponent<Button>().interactable = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats `ViewDate`'s exp sum, with the same `isDestroy` skip and attribute bonus, but
        /// without the coin cost. It reports whether the projected level reaches the card's max
        /// level.
        /// </summary>
        private bool CheckUpperLimitLevel()
        {
            int exp = 0;
            Transform trans = mMatrials.GetComponentInChildren<Transform>();
            UserCard baseUserCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            foreach (Transform o in trans)
            {
                DragObject d = o.GetComponent<DragObject>();
                if (d.isDestroy == false)
                {
                    BL.MD.Item item = Singleton<MasterData>.instance.GetItemById(d.itemid.itemId);
                    int ep = item.exp;
                    if ((int)baseUserCard.GetAttribute() == item.attribute)
                    {
                        ep = (int)(ep * (attributeMatchBonus / 100f));
                    }
                    exp += ep;
                }
            }
            return (baseUserCard.GetMaxLevel() <= baseUserCard.GetLevel(baseUserCard.exp + exp)) ? true : false;
        }

        /// <summary>
        /// Applies one interactable value to every button in the item list, regardless of stock.
        /// </summary>
        private void SetMatrialInteractable(bool active = false)
        {
            Transform trans = mContents.GetComponent<Transform>();
            foreach (Transform o in trans)
            {
                o.GetComponent<Button>().interactable = active;
            }
        }
        #region OnClick
        /// <summary>
        /// Advances the tutorial to step 5 and opens the mix confirmation dialog on the front
        /// layer. The dialog gets the item id of each selected material; duplicates stay, so an
        /// item picked twice is sent twice. Confirming starts `coMixItem` with the same list.
        /// </summary>
        public void OnViewGouseiDialog()
        {

            SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(5);
            GameObject parent = Utility.Instantiate(
                mMixDialog,
                SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform,
                true
                );

            List<int> matrials = new List<int>();
            // Returns `Contentsozai`'s own Transform, so the loop reads its direct children in
            // sibling order.
            Transform trans = Contentsozai.GetComponentInChildren<Transform>();
            foreach (Transform o in trans)
            {
                matrials.Add(o.GetComponent<DragObject>().itemid.itemId);
            }

            // The confirm callback captures `matrials`, so the ids sent are those listed when the
            // dialog opened. The third argument is null.
            parent.GetComponent<MixDialog>().SetUp(
                matrials,
                () => StartCoroutine(coMixItem(matrials)),
                null
            );


        }

        /// <summary>
        /// Waits for the server mix and then reads the updated card. For `mixResultSuccess` 1 or 2,
        /// it plays the power-up animation to the end. It then shows the result panel with the card
        /// image and runs `SetBaseStatus` against the pre-mix snapshot. Finally it clears the
        /// selection.
        /// </summary>
        IEnumerator coMixItem(List<int> matrials)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIMixItem(
                Singleton<UserData>.instance.selectTrainingCardId,
                matrials
            ));
            SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(6);
            
            var uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            // With a result of 0 the animation is skipped and the result panel opens directly.
            if (Singleton<UserData>.instance.mixResultSuccess == 1 || Singleton<UserData>.instance.mixResultSuccess == 2)
            { 
                GameObject go = null;
                // Both 1 and 2 select the big-success animation prefab.
                switch (Singleton<UserData>.instance.mixResultSuccess)
                {
                    case 0:
                        go = Utility.Instantiate(
                            mPowerUpSuccessAnimation,
                            SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform,
                            true
                            );
                        break;
                    case 1:
                        go = Utility.Instantiate(
                            mPowerUpBigSuccessAnimation,
                            SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform,
                            true
                            );
                        break;
                    case 2:
                        go = Utility.Instantiate(
                            mPowerUpBigSuccessAnimation,
                            SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform,
                            true
                            );
                        break;
                    default:
                        go = Utility.Instantiate(
                            mPowerUpSuccessAnimation,
                            SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform,
                            true
                            );
                        break;
                }

                SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_LEVELUP);
                {

                    // Places the card graphic in two slots of the animation prefab,
                    // `BaseCard/Card` and `BaseCard/CardEffect`, scaled to each slot.
                    var Bcc = go.transform.Find("BaseCard/Card").gameObject;
                    var Bcc_cb = Utility.Instantiate(imageBase, Bcc.gameObject.transform, true);
                    Bcc_cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(uc, Bcc);
                    Bcc_cb.GetComponent<ImageBaseCard>().SetImageBaseScale(Bcc.gameObject);

                    var Bcce = go.transform.Find("BaseCard/CardEffect").gameObject;
                    var Bcce_cb = Utility.Instantiate(imageBase, Bcce.gameObject.transform, true);
                    Bcce_cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(uc, Bcce);
                    Bcce_cb.GetComponent<ImageBaseCard>().SetImageBaseScale(Bcce.gameObject);

                    Animator animator = go.GetComponent<Animator>();

                    animator.speed = animespeed;
                    // Ensures the reinforcement voice plays at most once per animation.
                    bool f_aisatu = false;

                    while (true)
                    {
                        var animInfo = animator.GetCurrentAnimatorStateInfo(0);
                        // The voice starts while the `Text/02` image is fading, meaning its alpha
                        // is above 0 and below 1.
                        if (go.transform.Find("Text/02").GetComponent<Image>().color.a > 0)
                        {
                            if (go.transform.Find("Text/02").GetComponent<Image>().color.a < 1&&!f_aisatu)
                            {
                                f_aisatu = true;

                                SoundManager.instance.PlayVoiceByAssetBundle
                                    (SoundManager.VOICETYPE.REINFORCEMENT, uc.partnerId);
                                    
                                
                            }
                        }
                        // Waits frame by frame until layer 0's current state reaches normalized
                        // time 1, i.e. one full play of that state.
                        if (animInfo.normalizedTime < 1.0f)
                        {
                            yield return null;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // The animation object is destroyed before the result panel opens.
                Destroy(go);
            }
            mMixResult.SetActive(true);
            GameObject baseParent = mMixResult.transform.Find("CharImage").gameObject;
            var cb = Utility.Instantiate(imageBase, baseParent.transform, true);
            cb.GetComponent<ImageBaseCard>().SetCardGraphic_User(uc, baseParent);
            cb.GetComponent<ImageBaseCard>().SetImageBaseScale(baseParent.gameObject);
            // Moves the panel onto the front layer so it shows above the rest of the screen.
            mMixResult.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);

            // Must run before `OnMixResultCloseButton` refreshes `beforestatus`, or old and new
            // would be the same card.
            SetBaseStatus(beforestatus);
            

            // Resets the selection and item list to match the server's updated inventory.
            OnClearButton();
        }

        public void OnOkButton()
        {
        }

        /// <summary>
        /// Plays the confirm sound and removes all selected materials. It disables OK and rebuilds
        /// the item list from `UserData` after clearing `tempitem`, so the list indexes restart at
        /// 0. It then recomputes the preview.
        /// </summary>
        public void OnClearButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            Contentsozai.DestroyChildren();
            tempitem.Clear();
            okbutton.GetComponent<Button>().interactable = false;
            mContents.transform.DestroyChildren();
            ViewItem();
            ViewDate();
        }

        public void OnDummyBackButton()
        {
            SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
        }

        /// <summary>
        /// Advances the tutorial to step 7 and closes the result panel. It re-snapshots the card,
        /// so the next mix compares against the state after this one, then refreshes the preview
        /// and item buttons.
        /// </summary>
        public void OnMixResultCloseButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(7);

            SetBeforeStatus();
            mMixResult.SetActive(false);
            mixResult.clear();
            ViewDate();
            CheckItemButton();

            UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
            // At the level cap, an OK dialog is shown, and its action resets the flow to the
            // `CharaGrowChara` screen.
            if (uc.level >= uc.GetMaxLevel())
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
                    "能力上昇", "Lvが上限に達しました", "OK",
                    () => SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.CharaGrowChara),
                    IXVEBEXManager.ModalDialogType.BROWSER
                    );
            }
        }
        #endregion OnClick

        static System.Action cfx;
    }
}
