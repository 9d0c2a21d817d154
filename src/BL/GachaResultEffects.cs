/*
 * Plays the gacha result presentation: an envelope the player taps open, then either a spread of
 * face-down cards flipped one by one or a single card reveal, followed by card detail dialogs,
 * voice lines and dialogs for non-card prizes. Control passes through coroutines that poll the
 * Animator's normalized time, freeze it at set points and resume it on taps, with callbacks from
 * GachaResultAnimation and CardGet instances linking each stage. The lineup's flip coroutine stop2
 * shares cntM, openresultcard and isNewCard with the dialogs built in CreateCharaPaper, and those
 * dialogs restart stop2 when a new card's dialog is closed. ConditionCount and the PlayerPrefs
 * gacha category decide how many results count as cards. The skip button sets OtherData's
 * isResultend, builds the static result view through CreateCard and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BL;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace BL
{
    public class GachaResultEffects : MonoBehaviour
    {
        private enum SKIPSTATUS
        {
            ANIME,
            END
        }

        [SerializeField]
        List<Toggle> filebuttons;
        [SerializeField]
        private Image skippanel;
        [SerializeField]
        private GameObject cardparent;
        [SerializeField]
        private GameObject cardparent2;
        [SerializeField]
        private GameObject resultcard;
        [SerializeField]
        private Text textname;
        [SerializeField]
        private Text textrare;
        [SerializeField]
        private Text texthp;
        [SerializeField]
        private Text textatk;
        [SerializeField]
        private Text textdef;
        [SerializeField]
        private Text textleaderskill;
        [SerializeField]
        private Text textskill;
        [SerializeField]
        private Button ButtonSkip;
        [SerializeField]
        private GameObject gachaenvelope;
        [SerializeField]
        private Button envelopebutton;
        [SerializeField]
        private GameObject gachaenvelopeopen;
        GameObject openenvelope;
        [SerializeField]
        private GameObject gachadistribute;
        [SerializeField]
        Image resultbackborund;
        [SerializeField]
        private CanvasGroup buttonGroup;
        [SerializeField]
        private GameObject mUserCardDetail;
        [SerializeField]
        private GameObject mGachaDistribute_02;

        /// <summary>
        /// Holds the CardGet clones made by GetCardAnimation in creation order; InVisibleCardResult
        /// shows the last one and aChangeShowCard steps back through the rest.
        /// </summary>
        private List<GameObject> listresultcard = new List<GameObject>();
        /// <summary>
        /// Card ids whose new-card dialog has already been shown, so coViewPaper shows a new card's
        /// paper once even if the same id is drawn again.
        /// </summary>
        private List<int> mDeleteList = new List<int>();
        /// <summary>
        /// The lineup animation instance from MultipleLineupAnimation; CreateCharaPaper's dialog
        /// click resumes stop2 on it, so it must exist before any lineup card dialog opens.
        /// </summary>
        private GameObject resultanime;

        /// <summary>
        /// Index of the next lineup card to flip, counted from the end of gacharesults (see
        /// coViewPaper); advanced in stop2 and read by the dialog click to resume flipping there.
        /// </summary>
        private int cntM = 0;
        /// <summary>
        /// Set by coViewPaper when the flipped card is new; while it is true stop2 does not chain
        /// to the next card, and the new-card dialog's click clears it and restarts stop2.
        /// </summary>
        private bool isNewCard = false;
        /// <summary>
        /// Makes the lineup tap action armed in coStop run only once; later taps return at once.
        /// </summary>
        private bool isCardOpenStart = false;
        /// <summary>
        /// Number of lineup cards stop2 has begun to flip; compared with the card count (results
        /// minus items and scenarios) to know when every card is open.
        /// </summary>
        private int openresultcard;
        /// <summary>
        /// Lets the induction and item dialogs in s run only once, since s is started from several
        /// paths.
        /// </summary>
        private bool isSample = false;
        /// <summary>
        /// Makes the single-card tap action in stops run only once.
        /// </summary>
        private bool isSingleCardTap = false;

        void Awake()
        {
            skippanel.gameObject.SetActive(false);
            // Starting at 0 lets the looping tween in CnangeAlpha fade the buttons in from fully
            // transparent.
            buttonGroup.alpha = 0;
        }

        void Start()
        {
            // Cleared here; the skip button, the lineup's SetUp callback and the single card's
            // dialog click set it back to true.
            Singleton<OtherData>.instance.isResultend = false;

            AppearEnvelope();
            // The skip listener is registered in Start, so skipping works while the envelope is
            // still closed.
            Skip();
        }

        //封筒を生成
        private void AppearEnvelope()
        {
            Debug.Log("封筒ＳＥ jin_gacha_1");
            SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_1);
            // The click destroys the closed envelope and swaps in the opening animation; the
            // callback given to its SetUp is what starts ResultAnime.
            envelopebutton.onClick.AddListener(() =>
            {
                //ＳＥ再生
                Debug.Log("開封ＳＥ jin_gacha_2");
                SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_2);

                //クリックしたら開封用のアニメーションを表示
                Destroy(gachaenvelope.gameObject);
                GameObject senvelope = Instantiate(gachaenvelopeopen);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // this object instead of its world placement.
                senvelope.transform.SetParent(this.transform, false);
                senvelope.GetComponent<GachaResultAnimation>().SetFileOpenLight();
                senvelope.GetComponent<GachaResultAnimation>().SetUp(() =>
                {
                    //アニメーション開始
                    ResultAnime();
                });
            });
        }

        //ガチャの結果で表示するものを判定
        private void ResultAnime()
        {
            // ConditionCount already returns 0 for category 1, and the branch below zeroes items
            // for categories 0 and 2, so items are only subtracted in other categories.
            int item = ConditionCount(Utility.ItemType.ITEM);
            int scenario = ConditionCount(Utility.ItemType.CARD_SCENARIO);
            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 0 || PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 2)
            {
                item = 0;
            }
            // Scenario results are not subtracted here. Example: category 0 with one card and one
            // item gives 2, which takes the lineup path; category 3 with 10 results including one
            // item gives 9.
            int gachacount = Singleton<OtherData>.instance.gacharesults.Count - item;

            if (1 < gachacount)
            {
                MultipleLineupAnimation();
            }
            else
            {
                // At most one counted result: CreateCard2 plays the single-card reveal for a card,
                // or goes straight to s for a lone non-card result.
                CreateCard2();
            }
        }

        //複数枚のアニメーション
        private void MultipleLineupAnimation()
        {
            //スキップボタン変更
            effectskippanel.SetActive(true);
            CnangeAlpha(effectskippanel);
            //「封筒から出る」スキップボタンのアニメーションを削除
            Destroy(effectskippanel.gameObject);

            //アニメ遷移
            resultanime = Instantiate(gachadistribute);
            // Shrinks the lineup to 81% and sets local y to 58 before parenting; SetParent with
            // false keeps these as local values under this object.
            resultanime.transform.localScale = new Vector2(resultanime.transform.localScale.x * 0.81f, resultanime.transform.localScale.y * 0.81f);
            resultanime.transform.localPosition = new Vector2(resultanime.transform.localPosition.x, 58);
            resultanime.GetComponent<GachaResultAnimation>().SetCardBackImage();
            resultanime.transform.SetParent(this.transform, false);
            Debug.Log("★カード配置ＳＥ jin_gacha_a");

            SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_b1);
            //複数枚結果画面-----------------------------開始

            StartCoroutine(coStop(resultanime));
            // When GachaResultAnimation invokes this callback, isResultend is set so other code
            // can see the lineup has ended.
            resultanime.GetComponent<GachaResultAnimation>().SetUp(() =>
            {
                //そくげんアニメーション終了
                Singleton<OtherData>.instance.isResultend = true;
            });
        }

        /// <summary>
        /// Polls the lineup Animator every frame; once layer 0 passes 45% of its state it freezes
        /// with the cards laid out, removes the result background and arms a tap that resumes the
        /// animation and starts flipping at card cntM.
        /// </summary>
        private IEnumerator coStop(GameObject obj)
        {
            Animator animator = obj.GetComponent<Animator>();
            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (0.45f < animInfo.normalizedTime)
                {
                    animator.speed = 0;
                    Destroy(resultbackborund.gameObject);
                    //カードを表示
                    obj.GetComponent<GachaResultAnimation>().SetTapPanelInteractable(true);
                    obj.GetComponent<GachaResultAnimation>().SetTapAction2(() =>
                    {
                        if (isCardOpenStart)
                        {
                            return;
                        }
                        isCardOpenStart = true;
                        animator.speed = 1;
                        //めくる演出
                        StartCoroutine(stop2(obj, cntM));
                    });
                    // Leaving the loop here means the tap action is registered only once.
                    break;
                }
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Counts results whose type equals itemtype; in PlayerPrefs gacha category 1 the count is
        /// forced to 0, so no result is excluded as a non-card. Example: 10 results with 2 items
        /// give 2, or 0 in category 1.
        /// </summary>
        private int ConditionCount(Utility.ItemType itemtype)
        {
            int g_cnt = 0;
            foreach (BL.MD.GachaResult gr in Singleton<OtherData>.instance.gacharesults)
            {
                if (gr.type == (int)itemtype)
                {
                    g_cnt++;
                }
            }
            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 1)
            {
                g_cnt = 0;
            }
            return g_cnt;
        }

        /// <summary>
        /// Flips lineup card cnt0: waits for its cardback to be disabled, then for the animation to
        /// reach that card's point, freezes while coViewPaper shows any new-card dialog, then
        /// chains a stop2 for the next card or lets the animation run on after the last one.
        /// </summary>
        private IEnumerator stop2(GameObject obj, int cnt0 = 0)
        {
            Animator animator = obj.GetComponent<Animator>();
            animator.speed = 1;
            // Counted on entry, so it already includes the card this call is about to flip.
            openresultcard++;
            int resultcardmax = Singleton<OtherData>.instance.gacharesults.Count;
            int notcardcount = ConditionCount(Utility.ItemType.ITEM);
            int scenariocount = ConditionCount(Utility.ItemType.CARD_SCENARIO);

            while (true)
            {
                // Checked every 5 ms until the cardbacks entry at cnt0 reports enabled false.
                if (obj.GetComponent<GachaResultAnimation>().cardbacks[cnt0].enabled == false)
                {
                    AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                    // Each card opens 0.04 later in normalized time: card 0 at 0.45, card 3 at
                    // 0.57.
                    while (animInfo.normalizedTime < 0.45f + 0.04f * cnt0)
                    {
                        yield return new WaitForSeconds(0.001f);
                        animInfo = animator.GetCurrentAnimatorStateInfo(0);
                    }
                    StartCoroutine(obj.GetComponent<GachaResultAnimation>().OpenSE(cnt0)); //　★★★★★★★ カードがめくれたらコールＳＥ遷移
                    // Frozen so the flipped card stays in view while coViewPaper runs; for a card
                    // that is not new coViewPaper finds no match and returns without waiting.
                    animator.speed = 0;
                    yield return StartCoroutine(coViewPaper(cnt0));
                    obj.GetComponent<GachaResultAnimation>().SetTapPanelInteractable(true);

                    // Example: 10 results with one counted item and no scenarios give 9 cards;
                    // when the ninth stop2 starts, openresultcard is 9 and the animation is left
                    // running to its end.
                    if (openresultcard >= resultcardmax - notcardcount - scenariocount)
                    {
                        animator.speed = 1;
                    }
                    // The shared index moves on only when this call is flipping the card cntM
                    // points at.
                    if (cnt0 == cntM)
                    {
                        // True while cnt0 is at or below the last card index; with 9 cards, cnt0
                        // values 0 to 8 pass.
                        if (cnt0 <= Singleton<OtherData>.instance.gacharesults.Count - 1 - notcardcount - scenariocount)
                        {
                            cnt0 = cnt0 + 1;
                            cntM++;
                            // A new card stops the chain here; its dialog's click in
                            // CreateCharaPaper restarts stop2 at cntM instead.
                            if (!isNewCard)
                            {
                                if (openresultcard < resultcardmax - notcardcount - scenariocount)
                                {
                                    // The next card's back object is deactivated and a stop2 for
                                    // it is started, with the tap panel disabled while the chain
                                    // runs.
                                    obj.GetComponent<GachaResultAnimation>().cardbacks[cnt0].gameObject.SetActive(false);
                                    StartCoroutine(stop2(obj, cnt0));
                                    obj.GetComponent<GachaResultAnimation>().SetTapPanelInteractable(false);
                                }
                            }
                        }
                    }
                    break;
                }
                yield return new WaitForSeconds(0.005f);
            }

            // s(true) returns early until all cards have opened, so only the last call goes on to
            // the closing dialogs.
            StartCoroutine(s(true));
            yield return null;
        }

        /// <summary>
        /// Runs the closing dialogs: waits in one-second steps until the front screen has fewer
        /// than two children, then, once per instance, shows the high-rarity induction dialog and a
        /// dialog for each non-card result.
        /// </summary>
        private IEnumerator s(bool isMultiple = false)
        {
            int resultcardmax = Singleton<OtherData>.instance.gacharesults.Count;
            int notcardcount = ConditionCount(Utility.ItemType.ITEM);
            int scenariocount = ConditionCount(Utility.ItemType.CARD_SCENARIO);
            if (isMultiple)
            {
                if (openresultcard < resultcardmax - notcardcount - scenariocount)
                {
                    //複数枚印の場合は繰り返しを防ぐ
                    yield break;
                }
            }
            while (true)
            {
                yield return(new WaitForSeconds(1));
                // Dialogs such as CreateCharaPaper's are parented to the front screen, so this
                // waits until they have closed before item dialogs appear.
                if (SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform.childCount < 2) break;
            }
            if (!isSample)
            {
                isSample = true;
                CreateInductionDialog();
                foreach (BL.MD.GachaResult gr in Singleton<OtherData>.instance.gacharesults)
                {
                    //スクロール通常ガチャかゴールドガチャの時カードは表示しない 
                    if (gr.type == (int)Utility.ItemType.CARD)
                    {
                        continue;
                    }
                    // In category 2 with isMultiple, non-card results get no dialog from this
                    // loop.
                    if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 2)
                    {
                        if (isMultiple)
                        {
                            continue;
                        }
                    }
                    // ViewItemDialog applies its own category and type checks, so some of these
                    // calls show nothing.
                    ViewItemDialog(gr.type);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Shows one reward dialog for a non-card result, skipping categories 1, 3 and 4 and card
        /// results; closing it returns categories 0 and 2 to the gacha screen and clears the front
        /// screen's children.
        /// </summary>
        void ViewItemDialog(int itemtype)
        {
            Debug.Log("■■■■■■■■■■■■■■■■■  おまけ  ■■■■■■■■■■■■■■■■■■■■■");
            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 1)
            {
                return;
            }
            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 3)
            {
                return;
            }
            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 4)
            {
                return;
            }
            if (itemtype ==(int)Utility.ItemType.CARD)
            {
                return;
            }
            // Instantiates the serialized dialog prefab field; the local variable shadows that
            // field.
            var dialog = Instantiate(this.dialog);
            string str = string.Empty;
            if (itemtype == (int)Utility.ItemType.CARD_SCENARIO)
            {
                dialog.GetComponent<GachaDialog>().Scenario();
                str = "物語を獲得しました";
            }
            else
            {
                Debug.Log("Result Not Scenario");
                dialog.GetComponent<GachaDialog>().Item();
                str = string.Format("{0}を獲得しました", ItemTypeExt.ItemTypeName((Utility.ItemType)itemtype));
            }
            dialog.GetComponent<GachaDialog>().SetMessage(str);
            dialog.GetComponent<GachaDialog>().AfterClosing(() =>
            {
                if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 0)
                {
                    SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Gacha);
                }
                if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 2)
                {
                    SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.Gacha);
                }
                // Runs for every category, after the optional screen replace.
                SingletonMonoBehaviour<ScreenManager>.instance.GetFront().DestroyChildren();
            });
        }

        /// <summary>
        /// Goes on only when every result is a card; it then needs a non-scenario card of rarity 4
        /// or higher and IsViewInduction to allow the GACHA type before the dialog is set.
        /// </summary>
        private void CreateInductionDialog()
        {
            if (Singleton<OtherData>.instance.gacharesults.Any(elem => elem.type != (int)Utility.ItemType.CARD))
            {
                Debug.Log("gacha_return");
                return;
            }

            if (Singleton<OtherData>.instance.gacharesults.Any(
                    elem => elem.type != (int)Utility.ItemType.CARD_SCENARIO &&
                            (Singleton<MasterData>.instance.GetCardById(elem.cardId).rarity >= 4)) &&
                InductionData.IsViewInduction(InductionData.TYPE.GACHA))
            {
                InductionData.SetDialog(InductionData.TYPE.GACHA, InductionData.GetURL(),
                    IXVEBEXManager.ModalDialogType.OS);            
            }
        }

        // めくり演出
        private IEnumerator coViewPaper(int cnt0)
        {
            // Lineup card cnt0 maps to gacharesults counted from the end: with 10 results, cnt0 0
            // is index 9 and cnt0 3 is index 6. Only a gachanewcards entry matching that card and
            // not yet in mDeleteList triggers the voice and the CreateCharaPaper dialog.
            foreach (BL.MD.GachaResult gr in Singleton<OtherData>.instance.gachanewcards)
            {
                if (mDeleteList.Contains(gr.cardId))
                {
                    continue;
                }
                int resultnum = Singleton<OtherData>.instance.gacharesults.Count - 1;
                if (gr.cardId != Singleton<OtherData>.instance.gacharesults[resultnum - cnt0].cardId)
                {
                    continue;
                }
                //カードが新しく入手したものなら下記に入ってくる
                if (gr.cardId == Singleton<OtherData>.instance.gacharesults[resultnum - cnt0].cardId)
                {
                    isNewCard = true;
                    // Recorded before the dialog opens, so a later draw of the same id is not
                    // shown as new again.
                    mDeleteList.Add(gr.cardId);
                    yield return StartCoroutine(coCardVoice(gr.cardId));
                    yield return new WaitForSeconds(0.6f);
                    yield return StartCoroutine(CreateCharaPaper(Singleton<OtherData>.instance.gacharesults[resultnum - cnt0]));
                }
            }
        }

        /// <summary>
        /// Waits for the voice asset bundle download and, in its completion callback, plays it only
        /// if the user's character with characterId has voice turned on.
        /// </summary>
        private IEnumerator coPlayVoice(string voice, int characterId)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coAssetBundleDownload(voice, () =>
            {
                // ガチャ時ボイスセッティング
                if (Singleton<UserData>.instance.GetCharacterByCharacterId(characterId).voice)
                {
                    SoundManager.instance.playVoiceByAssetBundlep(voice);
                }
            }));
        }

        // カードクリエイト
        private void CreateCard2()
        {
            // Used when at most one result counts (see ResultAnime): each card result fills the
            // status texts and gets its own single-card reveal, and a lone non-card result goes
            // directly to s.
            foreach (BL.MD.GachaResult gr in Singleton<OtherData>.instance.gacharesults)
            {
                //カードの場合
                if (gr.type == (int)Utility.ItemType.CARD)
                {
                    //////カードの取得-------詳細
                    InputResultCardStatus(gr);
                    ////カードの取得-------アニメーション
                    AppearSingleCardAnime(gr);
                }
                else
                {
                    // With more than one result, non-card entries are left for s, which CardOpen
                    // starts after the card dialog.
                    if (Singleton<OtherData>.instance.gacharesults.Count == 1)
                    {
                        StartCoroutine(s());
                    }
                    continue;
                }
            }
        }
        // カードを単発で生成
        private void AppearSingleCardAnime(BL.MD.GachaResult uc)
        {
            // The single-card animation is parented, scaled to 66% and set to local y 57, then
            // stops waits for its pause point.
            GameObject scarneanime = Instantiate(mGachaDistribute_02);
            scarneanime.GetComponent<GachaResultAnimation>().SetCardBackImage();
            scarneanime.transform.SetParent(this.transform, false);
            scarneanime.transform.localScale = new Vector2(scarneanime.transform.localScale.x * 0.66f, scarneanime.transform.localScale.y * 0.66f);
            scarneanime.transform.localPosition = new Vector2(scarneanime.transform.localPosition.x, 57);
            StartCoroutine(stops(scarneanime, uc));
        }

        /// <summary>
        /// Checks every 0.05 s; the state is read before the wait, so the 0.6 test uses a value up
        /// to one step old. At 0.6 it freezes, hides the result background and arms a one-time tap
        /// that plays the open sound and resumes into CardOpen.
        /// </summary>
        private IEnumerator stops(GameObject obj, BL.MD.GachaResult uc)
        {
            Animator animator = obj.GetComponent<Animator>();

            SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_b1);

            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                yield return new WaitForSeconds(0.05f);

                if (animInfo.normalizedTime >= 0.6f)
                {
                    animator.speed = 0;
                    resultbackborund.gameObject.SetActive(false);
                    //カードを表示

                    obj.GetComponent<GachaResultAnimation>().SetTapPanelInteractable(true);
                    obj.GetComponent<GachaResultAnimation>().SetTapAction2(() =>
                    {
                        if (isSingleCardTap)
                        {
                            return;
                        }
                        isSingleCardTap = true;

                        StartCoroutine(obj.GetComponent<GachaResultAnimation>().OpenSE(0));

                        animator.speed = 1;

                        //めくる演出
                        StartCoroutine(CardOpen(obj, uc));
                    });
                    break;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Plays the flip at five times speed until normalizedTime 1.5, then at normal speed;
        /// normalizedTime keeps rising past 1, so the card dialog and s start once two full lengths
        /// of the state have played.
        /// </summary>
        private IEnumerator CardOpen(GameObject obj, BL.MD.GachaResult uc)
        {
            Animator animator = obj.GetComponent<Animator>();
            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime < 1.5f)
                {
                    animator.speed = 5;
                }
                else
                {
                    animator.speed = 1;
                }

                if (2.00f <= animInfo.normalizedTime)
                {
                    yield return StartCoroutine(CreateCharaPaper(uc));
                    yield return StartCoroutine(s());
                    break;
                }
                yield return (new WaitForSeconds(0.03f));
            }
            yield return null;
        }

        /// <summary>
        /// Shows the card detail dialog for uc on the front screen and wires its close: in the
        /// lineup the click resumes stop2 at cntM, and for a single card the voice plays and the
        /// click ends the presentation through the induction dialog or s.
        /// </summary>
        private IEnumerator CreateCharaPaper(BL.MD.GachaResult uc)
        {
            // The template is deactivated before Instantiate so the clone starts inactive, is
            // parented and only then activated; the template is reactivated once SetInfromaiton
            // finishes.
            cardget.SetActive(false);
            var dialog = Instantiate(cardget);
            dialog.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
            dialog.SetActive(true);
            yield return StartCoroutine(dialog.GetComponent<CardGet>().SetInfromaiton(uc, true));
            cardget.SetActive(true);

            int notcardcount = ConditionCount(Utility.ItemType.ITEM);
            int scenariocount = ConditionCount(Utility.ItemType.CARD_SCENARIO);
            //複数結果 --------------※ここでガチャアニメーションを複数回行うかを判定-----
            if (1 < Singleton<OtherData>.instance.gacharesults.Count - notcardcount - scenariocount)
            {
                dialog.AddComponent<Button>();
                dialog.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SoundManager.StopVoice();
                    isNewCard = false;
                    // Restarts flipping only while cntM is still a valid card index; after the
                    // last card the click only closes the dialog.
                    if (cntM <= Singleton<OtherData>.instance.gacharesults.Count - 1 - notcardcount - scenariocount)
                    {
                        StartCoroutine(stop2(resultanime, cntM));
                    }
                    Destroy(dialog.gameObject);
                });
                yield break;
            }
            ////複数結果-ここまで--
            ////単発結果--続き-----
            resultbackborund.gameObject.SetActive(true);
            // A Button is added at runtime so tapping the background clears everything under the
            // front screen.
            resultbackborund.gameObject.AddComponent<Button>();
            resultbackborund.GetComponent<Button>().onClick.AddListener(() =>
            {
                //戻る
                SingletonMonoBehaviour<ScreenManager>.instance.GetFront().DestroyChildren();
            });
            // The voice plays after the background button is armed but before the dialog's own
            // button is added.
            yield return StartCoroutine(coCardVoice(uc.cardId));

            dialog.AddComponent<Button>();
            dialog.GetComponent<Button>().onClick.AddListener(() =>
            {
                // isBonusItem is true when no item or scenario results are counted, so the flow
                // ends here; otherwise s shows their dialogs.
                if (isBonusItem())
                {
                    /*
                     * ボーナスアイテム
                     */
                    Singleton<OtherData>.instance.isResultend = true;
                    dialog.SetActive(false);
                    Destroy(dialog.gameObject);
                    SingletonMonoBehaviour<ScreenManager>.instance.GetFront().DestroyChildren();
                    CreateInductionDialog();
                }
                else
                {
                    //現金アニメーション終了
                    Singleton<OtherData>.instance.isResultend = true;
                        dialog.SetActive(false);
                        // s is started on this object before the dialog is destroyed.
                        StartCoroutine(s());
                        Destroy(dialog.gameObject);
                }
            });
            yield return null;
        }

        // カードボイス
        private IEnumerator coCardVoice(int id)
        {
            // A card with an empty voice plays nothing and leaves any current voice running;
            // otherwise the current voice is stopped first.
            MasterData md = Singleton<MasterData>.instance;
            BL.MD.Card cd = md.GetCardById(id);
            if (cd.voice == string.Empty)
            {
                yield break;
            }
            SoundManager.StopVoice();
            yield return StartCoroutine(coPlayVoice(cd.voice, cd.characterId));
        }

        //　スクロールやゴールドガチャのさかい目となるやつ
        private bool isBonusItem()
        {
            // Example: category 0 with a card and an item forces notcardcount to 0 and returns
            // true; category 3 with an item returns false, as does any counted scenario.
            int notcardcount = ConditionCount(Utility.ItemType.ITEM);
            int scenariocount = ConditionCount(Utility.ItemType.CARD_SCENARIO);
            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == 0)
            {
                notcardcount = 0;
            }
            return notcardcount == 0 && scenariocount == 0;
        }

        // スキップボタンを作る
        private void Skip()
        {
            // Moved to last among its siblings so it is drawn over them.
            animeskip.transform.SetAsLastSibling();
            CnangeAlpha(animeskip.gameObject);
            // Skipping marks the presentation ended, builds the static result view and destroys
            // this object, which also stops the coroutines this component started.
            animeskip.onClick.AddListener(() =>
            {
                //現金アニメーション終了
                Singleton<OtherData>.instance.isResultend = true;

                CreateCard();
                Destroy(this.gameObject);  //画面から消す!(スキップ)
            });
        }
        // カードを描写する
        private void CreateCard()
        {
            // Builds the result view without animation: a single non-card result gets its item
            // dialog, and when the first result is a card every card result gets a detail clone
            // with the last one shown. A first result that is not a card, with further results,
            // shows nothing here.
            CreateInductionDialog();

            if (Singleton<OtherData>.instance.gacharesults[0].type != (int)Utility.ItemType.CARD)
            {
                if (Singleton<OtherData>.instance.gacharesults.Count == 1)
                {
                    //「おまけ」以外
                    ViewItemDialog(Singleton<OtherData>.instance.gacharesults[0].type);
                }
            }
            else
            {
                foreach (BL.MD.GachaResult gr in Singleton<OtherData>.instance.gacharesults)
                {
                    //「おまけ」以外 && カード
                    if (gr.type != (int)Utility.ItemType.CARD)
                    {
                        //All以外
                        continue;
                    }
                    //////カードの取得-------詳細
                    InputResultCardStatus(gr);
                    ////カードの取得-------アニメーション
                    GetCardAnimation(gr);
                }
                // Needs at least one card clone in listresultcard.
                InVisibleCardResult();
            }
        }

        //カードの時、カード一覧の詳細を表示
        private void InputResultCardStatus(BL.MD.GachaResult gr)
        {
            // Each call overwrites the shared text fields, so in CreateCard's loop they end up
            // showing the last card result.
            BL.MD.Card cd = Singleton<MasterData>.instance.GetCardById(gr.cardId);
            BL.MD.Skill sd = Singleton<MasterData>.instance.GetSkillById(cd.skillId);
            BL.MD.LeaderSkill ld = Singleton<MasterData>.instance.GetLeaderSkillById(cd.leaderSkillId);
            textname.text = string.Format("{0}", cd.name);
            textrare.text = string.Format("{0}", cd.GetRarityString(cd.rarity));
            texthp.text = string.Format("{0}", cd.defaultHp);
            textatk.text = string.Format("{0}", cd.defaultAtk);
            textdef.text = string.Format("{0}", cd.defaultDef);
            textleaderskill.text = string.Format("{0}", ld.name);
            textskill.text = string.Format("{0}", sd.name);
        }

        //カードの表示を変更する
        public void aChangeShowCard()
        {
            // The first RemoveAll drops clones destroyed on earlier calls; Destroy is deferred to
            // the end of the frame, so the card destroyed here is still counted and count - 2 is
            // the card beneath it. Example with A, B, C: calls destroy C and show B, then destroy
            // B and show A, then destroy A and, with count 1, this object.
            listresultcard.RemoveAll((GameObject s) => s == null);
            int count = listresultcard.Count;
            Destroy(listresultcard[count - 1].gameObject);
            listresultcard.RemoveAll((GameObject s) => s == null);
            count = listresultcard.Count;
            if (1 < count && !listresultcard[count - 2].gameObject.activeSelf)
            {
                listresultcard[count - 2].gameObject.SetActive(true);
            }
            if (count < 2)
            {
               Destroy(this.gameObject);
            }
        }
        private void InVisibleCardResult()
        {
            // Activates the clone added last, the first one aChangeShowCard removes.
            int count = listresultcard.Count;
            listresultcard[count - 1].SetActive(true);
        }

        [SerializeField]
        private GameObject changecardpanel;
        [SerializeField]
        private GameObject effectskippanel;
        [SerializeField]
        private GameObject skipbutton;
        [SerializeField]
        private GameObject cardget;
        [SerializeField]
        private GameObject dialog;
        [SerializeField]
        private Button animeskip;
        [SerializeField]
        private GameObject gachafolder;
        [SerializeField]
        private Image resultbackground;
        /// <summary>
        /// Set by SkipAnime; the GachaFolderAnimation callback checks it so CreateCard does not run
        /// again after a skip.
        /// </summary>
        private bool isSkipfolderanimation = false;
        /// <summary>
        /// Jumps the folder animation to its finished view, builds the card list and replaces the
        /// skip effect with changecardpanel.
        /// </summary>
        public void SkipAnime()
        {
            isSkipfolderanimation = true;

            //封筒を表示後の詳細情報表示前の画角で止まるように設定
            GachaFolderAnimation();

            //カード情報（初見は情報確認をさせる）
            CreateCard();

            //スキップボタン表示
            changecardpanel.SetActive(true);

            //「封筒から出る」スキップボタンのアニメーションを削除
            Destroy(effectskippanel.gameObject);
        }

        //結果一覧画面から遷移した時のスキップボタン
        public void OnClickSkipButton()
        {
            // Destroying the object also stops every coroutine this component started.
            Destroy(this.gameObject);
        }

        //階層から出てきたアニメーション
        private void GachaFolderAnimation()
        {
            // Both branches reparent the instance under cardparent2; when skipping it is set
            // straight to its end state, otherwise the SetUp2 callback does the card setup unless
            // a skip has happened in the meantime.
            GameObject animationresult = Instantiate(gachafolder);
            animationresult.GetComponent<GachaResultAnimation>().InVisivlePaper();
            animationresult.transform.SetParent(this.transform, false);

            if (isSkipfolderanimation)
            {
                //スキップ時は観賞済み画角に合わせる
                animationresult.transform.SetParent(cardparent2.transform, false);
                animationresult.GetComponent<GachaResultAnimation>().ViewAnimationEnd();
                animationresult.GetComponent<GachaResultAnimation>().CheckFileDelete();
            }
            else if (!isSkipfolderanimation)
            {
                animationresult.transform.SetParent(cardparent2.transform, false);
                animationresult.GetComponent<GachaResultAnimation>().SetUp2(() =>
                {
                    //スキップ
                    if (!isSkipfolderanimation)
                    {
                        //詳細表示
                        CreateCard();
                        animationresult.GetComponent<GachaResultAnimation>().CheckFileDelete();
                        changecardpanel.SetActive(true);

                        //過階層から出てくるスキップボタンを削除
                        Destroy(effectskippanel.gameObject);
                    }
                });
            }
        }

        /// <summary>
        /// Makes one CardGet detail clone for uc with the same inactive-template step as
        /// CreateCharaPaper, runs SetInfromaiton on the clone so the coroutine belongs to it, adds
        /// it to listresultcard under cardparent2 and names it by card id when that id is in
        /// gachastock.
        /// </summary>
        private void GetCardAnimation(BL.MD.GachaResult uc)
        {
            //カードの取得アニメーション
            cardget.SetActive(false);
            var dialog = Instantiate(cardget);
            dialog.transform.SetParent(this.transform, false);
            dialog.SetActive(true);
            dialog.GetComponent<CardGet>().StartCoroutine(dialog.GetComponent<CardGet>().SetInfromaiton(uc, false));
            cardget.SetActive(true);

            //リストに追加
            listresultcard.Add(dialog);
            dialog.transform.SetParent(cardparent2.transform, false);
            dialog.GetComponent<GachaResultAnimation>().SetUpResult(() =>
            {
            });

            //プレイヤーデータ
            for (int i = 0; i < Singleton<OtherData>.instance.gachastock.Count; i++)
            {
                // return stops at the first match; when the id is not in gachastock the clone
                // keeps its instantiated name.
                if (Singleton<OtherData>.instance.gachastock[i] == uc.cardId)
                {
                    dialog.name = uc.cardId.ToString();
                    return;
                }
            }
        }

        /// <summary>
        /// Tweens buttonGroup's alpha through Num towards 1 over one second, linear, after a
        /// one-second delay; loops of -1 repeat without end and Yoyo fades it back each time.
        /// </summary>
        private void CnangeAlpha(GameObject obj)
        {
            DOTween.To(() => Num, (float n) => Num = n, 1f, 1f)
                .SetEase(Ease.Linear)
                .SetDelay(1f)  //オブジェクトが生成された後
                .SetLoops(-1, LoopType.Yoyo); //アニメーションをループする
        }

        /// <summary>
        /// Getter and setter that DOTween reads and writes on each step, mapped straight to
        /// buttonGroup.alpha.
        /// </summary>
        private float Num { get { return buttonGroup.alpha; } set { buttonGroup.alpha = value; } }
    }
}
