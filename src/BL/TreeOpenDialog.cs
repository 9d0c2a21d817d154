/*
 * Builds and runs a modal dialog for unlocking one tree cell of a card. SetOpenDialog fills
 * material rows, money before and after, ticket info and the reward label, and decides which
 * buttons can be pressed from the cell state and the user's holdings. It also wires the Yes, No
 * and ticket buttons; each one that unlocks goes through closeAction, which shrinks the panel and
 * then plays the unlock animation on the panel passed to SetSelectPanel before invoking the
 * callback. Setup and SetupUseTicket replace those button handlers, so they must be called after
 * SetOpenDialog to take effect. TreeMaterial carries one material's required and owned counts into
 * the dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using BL.MD;
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace BL
{
    /// <summary>
    /// Unity component placed on the dialog prefab; one instance handles one cell and destroys its
    /// own GameObject when closed.
    /// </summary>
    public class TreeOpenDialog : MonoBehaviour
    {
        [SerializeField] private Image baseImage;
        [SerializeField] private Transform mBaseMaterialTransform;
        [SerializeField] private GameObject mBaseMaterial;

        [SerializeField] private Text mRequireCp;
        [SerializeField] private Text mNowCp;
        [SerializeField] private Text mAfterCp;
        [SerializeField] private Button mButtonYes;
        [SerializeField] private Text mTextButtonYes;
        [SerializeField] private Button mButtonNo;

        [SerializeField] private GameObject mConfirmationDialog;

        /// <summary>
        /// Collects master items whose required count exceeds the owned count during SetOpenDialog;
        /// it is handed to MissingItemDialog by the Yes button and emptied by the No button.
        /// </summary>
        [HideInInspector] public List<BL.MD.Item> missingItems = new List<BL.MD.Item>();

        /// <summary>
        /// Copy of the state passed to SetOpenDialog, read later by the Yes button listener to
        /// decide between the missing-item flow and unlocking.
        /// </summary>
        private TreeMapIcon.IconState iconState;

        [SerializeField] private Text mTextTicketButton;
        [SerializeField] private Text mTextTicketNum;
        [SerializeField] private Button mButtonTicket;

        [SerializeField] private Text mTextDialogTitle;

        public TreeData treeData;

        [SerializeField] private Text TextLv;
        [SerializeField] private Text TextHp;
        [SerializeField] private Text TextAtk;
        [SerializeField] private Text TextDef;
        [SerializeField] private Text TextLimitBreak;
        [SerializeField] private Text TextSkillLevel;

        [SerializeField] private Text TextNewLv;
        [SerializeField] private Text TextNewHp;
        [SerializeField] private Text TextNewAtk;
        [SerializeField] private Text TextNewDef;
        [SerializeField] private Text TextNewLimitBreak;
        [SerializeField] private Text TextNewSkillLevel;
        [SerializeField] private TreeMapIcon mTreeMapIcon;
        [SerializeField] private Text mTextValue;

        /// <summary>
        /// Input-blocking image that is moved to the front screen while the unlock animation
        /// finishes, then destroyed together with the dialog.
        /// </summary>
        [SerializeField] private Image donttoucharea;

        /// <summary>
        /// Controller assigned at close time to the Animator under the selected panel's "Icon"
        /// child to play the unlock animation.
        /// </summary>
        [SerializeField] private RuntimeAnimatorController openAnimController;
        [SerializeField] private Animation openAnimation;


        [SerializeField] private GameObject mEvolutionAlert;
        [SerializeField] private Text mTextEvolutionAlert;
        [SerializeField] private Transform mTransformIcon;
        /// <summary>
        /// Disabled as soon as closing starts, so a second close cannot be started during the
        /// shrink tween.
        /// </summary>
        [SerializeField] private Button mButtonCloseBG;

        private int stageCount = 0;
        private int timeStageCount = 0;

        /// <summary>
        /// Map panel registered by SetSelectPanel; coCheckAnimEnd needs it, so it must be set
        /// before any unlock action can close the dialog.
        /// </summary>
        private GameObject selectpanel;

        private AudioSource source;

        /// <summary>
        /// Sets up the whole dialog for one cell; the three callbacks receive treeData only when
        /// the player confirms an unlock and the close animation has finished, and yesAction or
        /// ticketAction may be null.
        /// </summary>
        public void SetOpenDialog(TreeData _treeData, List<TreeMaterial> listTreeMaterial, UserCard userCard, TreeMapIcon.IconState _iconState, Action<TreeData> yesAction = null, Action<TreeData> noAction = null,Action<TreeData> ticketAction = null)
        {
            SoundManager.instance.playSe(SE.WINDOW_OPEN);

            treeData = _treeData;
            stageCount = 0;
            timeStageCount = 0;
            // The title stays empty for START, END, POSSIBLE and IMPOSSIBLE; the switch below sets
            // an explanation text only for the blocking states.
            mTextDialogTitle.text = string.Empty;

            iconState = _iconState;

            switch (_iconState)
            {
                case TreeMapIcon.IconState.START:
			        break;
		        case TreeMapIcon.IconState.END:

			        break;
		        case TreeMapIcon.IconState.POSSIBLE:

			        break;

		        case TreeMapIcon.IconState.IMPOSSIBLE:
			
                    break;
		        case TreeMapIcon.IconState.NO_LV:
                    mTextDialogTitle.text = "必要レベルを満たしていません";
			        break;

		        case TreeMapIcon.IconState.NO_REBITH:
                    mTextDialogTitle.text = "限界突破数が足りません";
			        break;

		        case TreeMapIcon.IconState.NO_PARENT:
                    mTextDialogTitle.text = "隣接したマスが解放されていません";
			        break;
	            	
		        case TreeMapIcon.IconState.NO_SEME:
                    mTextDialogTitle.text = "進化タイプが異なります";
			        break;
	            	
		        case TreeMapIcon.IconState.NO_UKE:
                    mTextDialogTitle.text = "進化タイプが異なります";
			        break;
	            	
                case TreeMapIcon.IconState.NO_ITEM:
                    mTextDialogTitle.text = "素材が足りません";
                    break;

                case TreeMapIcon.IconState.NO_MONEY:
                    mTextDialogTitle.text = "マニーが足りません";
                    break;

		        default:
			        break;				
            }

            // The evolution alert appears only for an unevolved card of rarity 4 or above on the
            // cell whose info is "第３話"; the text is set only for the two adventure types, and the
            // icon is shrunk to 0.7 and moved while the alert is shown.
            if (userCard.rarity >= 4 && _treeData.info == "第３話" && (int)userCard.evolution == 0)
            {
                mEvolutionAlert.SetActive(true);
                if (_treeData.type == TreeMapIcon.IconType.UKE_ADVENTURE)
                {
                    mTextEvolutionAlert.text = "この物語を選択すると、『開受進化』のみ進化可能になります。\n『開攻進化』は行えなくなりますので、ご注意ください。";
                }
                else if (_treeData.type == TreeMapIcon.IconType.SEME_ADVENTURE)
                {
                    mTextEvolutionAlert.text = "この物語を選択すると、『開攻進化』のみ進化可能になります。\n『開受進化』は行えなくなりますので、ご注意ください。";
                }
                mTransformIcon.localScale = new Vector3(0.7f, 0.7f, 1f);
                mTransformIcon.SetPosY(269);
            }

            // Clears rows from an earlier setup so material rows are not duplicated when the
            // dialog is set up again.
            mBaseMaterialTransform.DestroyChildren();

            // Becomes false as soon as any material is short or gold is below the coin cost; it is
            // the base value for the Yes button's interactable state.
            bool interable = true;
            foreach (var obj in listTreeMaterial)
            {
                // Each row comes from the mBaseMaterial template and must have "Num" and "Icon"
                // children; the text shows required count, then the owned count formatted through
                // UpperLimit_Item.
                GameObject buf = Utility.Instantiate(mBaseMaterial.gameObject, mBaseMaterialTransform, true);
                Text num = buf.transform.Find("Num").GetComponent<Text>();
                num.text = string.Format("{0}/{1}", obj.requireNum, Singleton<UserData>.instance.UpperLimit_Item(obj.havingNum, ColorType.YELLOW));

                Image icon = buf.transform.Find("Icon").GetComponent<Image>();
                Sprite image = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(Singleton<MasterData>.instance.GetItemById(obj.item_id).image);
                // If the asset bundle gives no sprite, the icon keeps the sprite already on the
                // template.
                if (image != null)
                {
                    icon.sprite = image;
                }

                // Example: requireNum 3 with havingNum 1 disables unlocking, adds the item to
                // missingItems and colours "3/1" pink.
                if (obj.requireNum > obj.havingNum)
                {
                    interable = false;
                    BL.MD.Item itemBuf = Singleton<MasterData>.instance.GetItemById(obj.item_id);
                    missingItems.Add(itemBuf);
                    num.color = Utility.GetRgbColor("#f80784");
                }
            }

            if (Singleton<UserData>.instance.gold < _treeData.coin)
            {
                interable = false;
            }
            mRequireCp.text = string.Format("必要マニー:<color=#5DBDAD>{0}</color>", _treeData.coin);
            // When gold covers the cost, the current amount is formatted through UpperLimit_Money;
            // otherwise the raw gold is shown in pink to mark the shortage.
            mNowCp.text = (Singleton<UserData>.instance.gold >= _treeData.coin) ? string.Format("{0}", Singleton<UserData>.instance.UpperLimit_Money(Singleton<UserData>.instance.gold,ColorType.YELLOW)) : string.Format("<color=#f80784>{0}</color>", Singleton<UserData>.instance.gold);
            // Example: gold 500 and cost 200 pass the remainder 300 to isLimitOver_Money, which
            // picks between the capped format and a pink raw number; gold 100 and cost 200 show a
            // pink dash instead.
            if (Singleton<UserData>.instance.gold >= _treeData.coin)
            {
                if (Singleton<UserData>.instance.isLimitOver_Money(Singleton<UserData>.instance.gold - _treeData.coin))
                {
                    mAfterCp.text = Singleton<UserData>.instance.UpperLimit_Money(Singleton<UserData>.instance.gold - _treeData.coin,ColorType.YELLOW);
                }
                else
                {
                    mAfterCp.text = string.Format("<color=#f80784>{0}</color>", (Singleton<UserData>.instance.gold - _treeData.coin));
                }
            }
            else
            {
                mAfterCp.text = "<color=#f80784>-</color>";
            }
            mButtonYes.interactable = interable;
            // Yes is greyed to half alpha unless every material and the money are enough and the
            // cell state is POSSIBLE.
            if (!interable || _iconState != TreeMapIcon.IconState.POSSIBLE)
            {
                mButtonYes.interactable = false;
                mTextButtonYes.color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
            }

            // NO_ITEM overrides the greying above: Yes stays pressable with the label "探しに行く" and
            // full alpha, and its listener then opens the missing-item dialog instead of
            // unlocking.
            if (iconState == TreeMapIcon.IconState.NO_ITEM)
            {
                mButtonYes.interactable = true;
                mTextButtonYes.text = "探しに行く";
                mTextButtonYes.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
            }

            // Only the first entry of ticket is used; the ticket button is shown only when the
            // list has entries, which keeps the ticket[0] reads in its listener in range.
            if (_treeData.ticket.Count > 0)
            {
                mButtonTicket.gameObject.SetActive(true);
                mTextTicketNum.text = string.Format("必要数:{0} 所持数:{1}", _treeData.ticket[0].count, Singleton<UserData>.instance.UpperLimit_Item(Singleton<UserData>.instance.GetCountByItemId(_treeData.ticket[0].item_id),ColorType.YELLOW));
                // isOk picks the label suffix: "で解放" when enough tickets are owned, "を購入" when
                // they must be bought, matching the branch TicketAction takes on click.
                bool isOk = (_treeData.ticket[0].count <= Singleton<UserData>.instance.GetCountByItemId(_treeData.ticket[0].item_id));
                string text = isOk ? "で解放" : "を購入";
                mButtonTicket.transform.Find("TextItem").GetComponent<Text>().text = "アイテム" + text;
                BL.MD.Item item = Singleton<MasterData>.instance.GetItemById(_treeData.ticket[0].item_id);
                mTextTicketButton.text = string.Format("{0}", item.name);

                // For evolution-type mismatch, missing neighbour or missing limit-break states,
                // the ticket button stays visible but cannot be pressed.
                if (_iconState == TreeMapIcon.IconState.NO_SEME || 
                    _iconState == TreeMapIcon.IconState.NO_UKE ||
                    _iconState == TreeMapIcon.IconState.NO_PARENT ||
                    _iconState == TreeMapIcon.IconState.NO_REBITH)
                {
                    mButtonTicket.interactable = false;
                }
            }
            else
            {
                mButtonTicket.gameObject.SetActive(false);
            }

            // No clears the collected missing items and plays the cancel sound, but closes the
            // dialog only when tutorialStep is 99.
            mButtonNo.onClick.AddListener(() => {
                if (missingItems.Count > 0)
                {
                    missingItems.Clear();
                }
                SoundManager.instance.playSe(SE.CANCEL);
                if (Singleton<UserData>.instance.tutorialStep == 99)
                {
                    closeAction(null);
                }
            });

            // Listeners are added, not replaced, so any handler already on the button also runs;
            // Setup removes them all when its own action is needed.
            mButtonYes.onClick.AddListener(() => {

                if (iconState == TreeMapIcon.IconState.NO_ITEM)
                {
                    GameObject buf = Utility.Instantiate(mConfirmationDialog, SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, true);
                    buf.GetComponent<MissingItemDialog>().SetUp(missingItems);
                }
                else
                {
                    SoundManager.instance.playSe(SE.ENTER);
                    // For an unevolved card of rarity 4 or above, the third-story cell and the
                    // SEME and UKE evolution cells first ask for confirmation, since they decide
                    // which evolution path stays open; other cards and cells unlock at once.
                    if(userCard.rarity >= 4 && (int)userCard.evolution == 0)
                    {
                        //「第三話」のステージまたは受身進化、攻め進化の場合
                        if (_treeData.info == "第３話" || _treeData.type == TreeMapIcon.IconType.SEME || _treeData.type == TreeMapIcon.IconType.UKE)
                        {
                            string buf = string.Empty;

                            // The message is set only for the four evolution-related types; a
                            // third-story cell of any other type shows the confirmation with an
                            // empty message.
                            switch (_treeData.type)
                            {
                                case TreeMapIcon.IconType.UKE:
                                    buf = "『開受進化』を行うと、\n『開攻進化』の物語を解放することができなくなります。";
                                    break;
                                case TreeMapIcon.IconType.SEME:
                                    buf = "『開攻進化』を行うと、\n『開受進化』の物語を解放することができなくなります。";
                                    break;
                                case TreeMapIcon.IconType.UKE_ADVENTURE:
                                    buf = "この物語を選択すると、\n『開受進化』のみ進化可能になります。\n『開攻進化』は行えなくなります。";
                                    break;
                                case TreeMapIcon.IconType.SEME_ADVENTURE:
                                    buf = "この物語を選択すると、\n『開攻進化』のみ進化可能になります。\n『開受進化』は行えなくなります。";
                                    break;
                                default:
                                    break;
                            }

                            // OK starts the close with yesAction; Cancel does nothing, leaving
                            // this dialog open so the player can choose again.
                            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("解放確認", buf,
                            "OK", () =>
                            {
                                closeAction(yesAction);
                            },
                            "キャンセル", () =>
                            {
                            },
                            IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
                        }
                        else
                        {
                            closeAction(yesAction);
                        }
                    }
                    else
                    {
                        closeAction(yesAction);
                    }
                }
            });

            // The tutorial step call runs on every ticket press before any check; the ticket count
            // is read again at click time, not taken from the value shown when the dialog opened.
            mButtonTicket.onClick.AddListener(()=> {
                SingletonMonoBehaviour<TutorialManager>.instance.Tree2(2);
                SoundManager.instance.playSe(SE.ENTER);

                if (userCard.rarity >= 4 && (int)userCard.evolution == 0)
                {
                    //「第三話」のステージまたは受身進化、攻め進化の場合
                    if (_treeData.info == "第３話" || _treeData.type == TreeMapIcon.IconType.SEME || _treeData.type == TreeMapIcon.IconType.UKE)
                    {
                        string buf = string.Empty;
                        switch (_treeData.type)
                        {
                            case TreeMapIcon.IconType.UKE:
                                buf = "『開受進化』を行うと、\n『開攻進化』の物語を解放することができなくなります。";
                                break;
                            case TreeMapIcon.IconType.SEME:
                                buf = "『開攻進化』を行うと、\n『開受進化』の物語を解放することができなくなります。";
                                break;
                            case TreeMapIcon.IconType.UKE_ADVENTURE:
                                buf = "この物語を選択すると、\n『開受進化』のみ進化可能になります。\n『開攻進化』は行えなくなります。";
                                break;
                            case TreeMapIcon.IconType.SEME_ADVENTURE:
                                buf = "この物語を選択すると、\n『開攻進化』のみ進化可能になります。\n『開受進化』は行えなくなります。";
                                break;
                            default:
                                break;
                        }

                        SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("解放確認", buf,
                        "OK", () =>
                        {
                            TicketAction((_treeData.ticket[0].count <= Singleton<UserData>.instance.GetCountByItemId(_treeData.ticket[0].item_id)), ticketAction);
                        },
                        "キャンセル", () =>
                        {
                        },
                        IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
                    }
                    else
                    {
                        TicketAction((_treeData.ticket[0].count <= Singleton<UserData>.instance.GetCountByItemId(_treeData.ticket[0].item_id)), ticketAction);
                    }
                }
                else
                {
                    TicketAction((_treeData.ticket[0].count <= Singleton<UserData>.instance.GetCountByItemId(_treeData.ticket[0].item_id)), ticketAction);
                }

            });

            // The preview icon is always drawn with the START state, whatever the real state of
            // the cell.
            mTreeMapIcon.SetIcon(_treeData, TreeMapIcon.IconState.START);
            // Builds the reward label: stat types show "+value", story types show the card name
            // followed by the cell info, evolution types show a fixed name, and unknown types
            // leave the text as it was.
            switch (treeData.type)
            {
                case TreeMapIcon.IconType.HP:
                    mTextValue.text = string.Format("体力 +{0}", treeData.value);
                    break;

                case TreeMapIcon.IconType.ATK:
                    mTextValue.text = string.Format("攻撃 +{0}", treeData.value);
                    break;

                case TreeMapIcon.IconType.DEF:
                    mTextValue.text = string.Format("防御 +{0}", treeData.value);
                    break;

                case TreeMapIcon.IconType.SKILL:
                    mTextValue.text = string.Format("スキルレベル +{0}", treeData.value);
                    break;

                case TreeMapIcon.IconType.ADVENTURE:
                    mTextValue.text = string.Format("{0} {1}", userCard.GetName(), treeData.info);
                    break;

                case TreeMapIcon.IconType.START:
                    mTextValue.text = string.Empty;
                    break;
                case TreeMapIcon.IconType.UKE:
                    mTextValue.text = string.Format("開受進化");
                    break;

                case TreeMapIcon.IconType.SEME:
                    mTextValue.text = string.Format("開攻進化");
                    break;

                case TreeMapIcon.IconType.UKE_ADVENTURE:
                    mTextValue.text = string.Format("{0} {1}", userCard.GetName(), treeData.info);
                    break;

                case TreeMapIcon.IconType.SEME_ADVENTURE:
                    mTextValue.text = string.Format("{0} {1}", userCard.GetName(), treeData.info);
                    break;

                case TreeMapIcon.IconType.FRIEND:
                    mTextValue.text = string.Format("友情進化");
                    break;

                case TreeMapIcon.IconType.FRIEND_ADVENTURE:
                    mTextValue.text = string.Format("{0} {1}", userCard.GetName(), treeData.info);
                    break;

                default:
                    break;
            }
            // Resizes the label to its preferred size so the background fits text of any length.
            mTextValue.rectTransform.sizeDelta = new Vector2(mTextValue.preferredWidth, mTextValue.preferredHeight);

            RectTransform rt = baseImage.GetComponent<RectTransform>();
            // The scale is set to zero after the tween is created; the tween reads its start scale
            // when it begins running, so the panel grows from zero to full size over 0.2 seconds.
            rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            rt.localScale = Vector3.zero;
        }

        private void ButtonChangeListener()
        {

        }

        /// <summary>
        /// Background close handler; it does nothing outside tutorial step 99.
        /// </summary>
        public void OnClickClose()
        {
            if (Singleton<UserData>.instance.tutorialStep != 99)
            {
                return;
            }
            closeAction(null);
        }

        /// <summary>
        /// Shrinks the panel over 0.2 seconds; with a null action it clears the user's dialog flag
        /// and destroys the dialog, otherwise it hands the action to coCheckAnimEnd, which destroys
        /// the dialog after the unlock animation.
        /// </summary>
        private void closeAction(Action<TreeData> action)
        {
            mButtonCloseBG.enabled = false;
            RectTransform rt = baseImage.GetComponent<RectTransform>();
            rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
            {
                if (action != null)
                {
                    StartCoroutine(coCheckAnimEnd(action));
                }
                else
                {
                    // The IsDialog flag is reset only on this path; the action path leaves it to
                    // the callback.
                    Singleton<UserData>.instance.IsDialog = false;
                    Destroy(this.gameObject);
                }
            });
        }

        private IEnumerator coCheckAnimEnd(Action<TreeData> action)
        {
            // Needs SetSelectPanel to have been called and the panel to have an "Icon" child with
            // an Animator.
            Animator animObj = selectpanel.transform.Find("Icon").GetComponent<Animator>();
            animObj.enabled = true;

            animObj.runtimeAnimatorController = openAnimController;

            SoundManager.instance.playSeByAssetBundlep(AB_SE.MUTATION_OFF);

            bool finish = false;
            // Polls once per frame until layer 0's current state passes normalized time 1.0, i.e.
            // one full play of the animation.
            while (!finish)
            {
                var viewAnimStateInfo = animObj.GetCurrentAnimatorStateInfo(0);
                if (viewAnimStateInfo.normalizedTime > 1.0f)
                {
                    finish = true;
                }
                yield return null;
            }

            // Moving the blocker to the front screen keeps input blocked while the 0.1 second
            // delay below runs.
            donttoucharea.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);

            const float animTime = 0.1f;

            Sequence sequence = DOTween.Sequence();
            // After 0.1 seconds the blocker is removed, the unlock callback gets this dialog's
            // treeData, and the dialog is destroyed, in that order.
            sequence.InsertCallback(animTime, () =>
            {
                Destroy(donttoucharea.gameObject);
                action.Invoke(treeData);

                Destroy(this.gameObject);
            });
            sequence.Play();

            yield return null;
        }




        		
        /// <summary>
        /// Fills a before-and-after status view: current level, stats, skill level and limit-break
        /// text, then only the value changed by the cell type.
        /// </summary>
        private void SetGrowResultDialog(TreeData _treeData, List<TreeMaterial> listTreeMaterial, UserCard userCard)
        {
            treeData = _treeData;

            TextLv.text = string.Format("{0}", userCard.GetLevel());
            TextHp.text = string.Format("{0}", userCard.GetHp());
            TextAtk.text = string.Format("{0}", userCard.GetAtk());
            TextDef.text = string.Format("{0}", userCard.GetDef());
            TextSkillLevel.text = string.Format("{0}", userCard.skillLevel);
            BL.MD.Card card = Singleton<MasterData>.instance.GetCardById(userCard.cardId);
            TextLimitBreak.text = string.Format("{0}", card.GetLimitBreakString(card.rarity, userCard.rebirthCount));

            // Hides every "new" value first so only the one for the current cell type is shown.
            InvisibleNewStatus();

            switch (_treeData.type)
            {
                // Example: HP 1200 on an HP cell with value 50 shows 1250 as the new HP.
                case TreeMapIcon.IconType.HP:
                    TextNewHp.gameObject.SetActive(true);
                    TextNewHp.text = string.Format("{0}", userCard.GetHp() + _treeData.value);
                    break;

                case TreeMapIcon.IconType.ATK:
                    TextNewAtk.gameObject.SetActive(true);
                    TextNewAtk.text = string.Format("{0}", userCard.GetAtk() + _treeData.value);
                    break;

                case TreeMapIcon.IconType.DEF:
                    TextNewDef.gameObject.SetActive(true);
                    TextNewDef.text = string.Format("{0}", userCard.GetDef() + _treeData.value);
                    break;

                // LEADERSKILL writes the same sum into the skill-level field as SKILL, e.g. level
                // 3 plus value 1 gives 4.
                case TreeMapIcon.IconType.LEADERSKILL:
                    TextNewSkillLevel.text = string.Format("{0}", userCard.skillLevel + _treeData.value);
                    break;

                case TreeMapIcon.IconType.SKILL:
                    TextNewSkillLevel.gameObject.SetActive(true);
                    TextNewSkillLevel.text = string.Format("{0}", userCard.skillLevel + _treeData.value);
                    break;
                default:
                    break;
            }


        }

        private void InvisibleNewStatus()
        {
            TextNewHp.gameObject.SetActive(false);
            TextNewAtk.gameObject.SetActive(false);
            TextNewDef.gameObject.SetActive(false);
            TextNewSkillLevel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Removes every Yes listener, including the one SetOpenDialog added, so called afterwards
        /// the Yes button only invokes this action with treeData, skipping the state and
        /// confirmation checks.
        /// </summary>
        public void Setup(Action<TreeData> action)
        {
            mButtonYes.onClick.RemoveAllListeners();
            mButtonYes.onClick.AddListener(()=>
            {
                action.Invoke(treeData); 
            });
        }

        /// <summary>
        /// Same replacement for the ticket button: all earlier ticket handlers are dropped and the
        /// action receives treeData as it is at click time.
        /// </summary>
        public void SetupUseTicket(Action<TreeData> action)
        {
            mButtonTicket.onClick.RemoveAllListeners();
            mButtonTicket.onClick.AddListener(() =>
            {
                action.Invoke(treeData);
            });
        }

        public void SetSelectPanel(GameObject _obj)
        {
            selectpanel = _obj;
        }

        /// <summary>
        /// With enough tickets and a callback, closes the dialog and runs the unlock; in every
        /// other case, including a null callback, it moves to the item shop screen and leaves this
        /// dialog open.
        /// </summary>
        private void TicketAction(bool isOk,Action<TreeData> ticketAction=null)
        {
            if (isOk && ticketAction != null)
            {
                closeAction(ticketAction);
            }
            else
            {
                SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyItem, null);
                return;
            }
        }
    }

    /// <summary>
    /// Display data for one material row: requireNum and havingNum drive the "required/owned" text
    /// and the shortage check, and item_id is used to look up the master item's image and entry.
    /// </summary>
    public class TreeMaterial
    {
        public string name;
        public int requireNum = 0;
        public int havingNum = 0;
        public int item_id;

        /// <summary>
        /// Stores the values as given; no range checks, so a havingNum below requireNum is what
        /// marks a material as missing in SetOpenDialog.
        /// </summary>
        public TreeMaterial(string _name, int _requireNum, int _havingNum, int _item_id)
        {
            name = _name;
            requireNum = _requireNum;
            havingNum = _havingNum;
            item_id = _item_id;
        }
    }
}
