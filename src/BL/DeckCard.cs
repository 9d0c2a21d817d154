/*
 * Fills one deck slot on the deck screen from a user card, or sets it up as an empty slot when no
 * card is given. SetUp reads the card's stats and master card data and picks the portrait size
 * from the slot number. It marks partners that are on an expedition, builds one rarity icon per
 * rarity point, and shows a blinking bonus-percent badge when the card's bonus event matches the
 * current raid area. Both the slot button and the portrait button pass clicks to the same action
 * supplied by the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BL;
using BL.MD;
using DG.Tweening;

namespace BL
{
    public class DeckCard : MonoBehaviour
    {
        [SerializeField]
        private Text mTextLevel;

        [SerializeField]
        private Text mTextHp;

        [SerializeField]
        private Text mTextAtk;

        [SerializeField]
        private Text mTextDef;

        [SerializeField]
        private Image mImageCard;

        [SerializeField]
        private GameObject mImageBase;

        [SerializeField]
        private GameObject mMutation;

        [SerializeField]
        private GameObject mExpedition;

        [SerializeField]
        private Text mTextCharName;

        [SerializeField]
        private Text mTextCardName;

        [SerializeField]
        private GameObject mRare;

        [SerializeField]
        private Transform mRareParent;

        /// <summary>
        /// Rarity icon sprites indexed by evolution: 0 for normal or unknown, 1 for the UKE stages,
        /// 2 for the SEME stages, 3 for FRIEND, so at least four entries are needed.
        /// </summary>
        [SerializeField]
        private List<Sprite> mListSpriteRare;

        [SerializeField]
        private Image mTypeIcon;

        /// <summary>
        /// Attribute icons, indexed by card attribute minus one.
        /// </summary>
        [SerializeField]
        private List<Sprite> mTypeIconList;

        [SerializeField]
        private Button mButton;

        /// <summary>
        /// Its alpha blinks while the event bonus badge is shown.
        /// </summary>
        [SerializeField]
        private CanvasGroup mTokkouCanvasGroup;

        [SerializeField]
        private Text mTextTokkou;

        [SerializeField]
        private Button mButtonPartnerLevel;

        [SerializeField]
        private GameObject mWhite;

        /// <summary>
        /// A null uc marks an empty slot; no is the slot index and decides the portrait size.
        /// </summary>
        public void SetUp(int no, UserCard uc, System.Action action, bool isTutorial)
        {
            if (uc != null)
            {
                BL.MD.Card card = Singleton<MasterData>.instance.GetCardById(uc.cardId);

                // Shows the current level over the cap for the card's rebirth count, e.g. Lv35/50.
                mTextLevel.text = string.Format("Lv{0}/{1}", uc.GetLevel(), uc.GetMaxLevelByRebirthCount(uc.rebirthCount));
                mTextHp.text = string.Format("{0}", uc.GetHp());
                mTextAtk.text = string.Format("{0}", uc.GetAtk());
                mTextDef.text = string.Format("{0}", uc.GetDef());

                // Slots 0 to 2 take the TALL portrait, and slot 3 and later take the MIDDLE one.
                if (no >= 3)
                {
                    mImageCard.sprite = Utility.AssetBundle.GetSprite(uc.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, uc.evolution);
                }
                else
                {
                    mImageCard.sprite = Utility.AssetBundle.GetSprite(uc.cardId, Utility.ItemType.CARD, Utility.CardType.TALL, uc.evolution);
                }

                // The expedition mark turns on if the card's partner is either partner of any
                // expedition in progress; this loop never turns it off.
                if (Singleton<UserData>.instance.userExpeditionProgresses != null)
                {
                    foreach (var u in Singleton<UserData>.instance.userExpeditionProgresses)
                    {
                        if (uc.partnerId == u.parnter_id1 || uc.partnerId == u.parnter_id2)
                        {
                            mExpedition.SetActive(true);
                        }
                    }
                }

                if (mTextCharName != null)
                {
                    mTextCharName.text = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId).GetFullName();
                }
                if (mTextCardName != null)
                {
                    mTextCardName.text = card.name;
                }
                if (mTypeIcon != null)
                {
                    // Attribute values start at 1, so attribute 1 picks the first icon; the
                    // attribute must be at least 1 and no larger than the list.
                    mTypeIcon.sprite = mTypeIconList[(int)card.attribute - 1];
                }
                // One icon is instantiated under mRareParent per rarity point, so a rarity of 4
                // gives four icons, all with the same evolution sprite.
                for (int i = 0; i < card.rarity; i++)
                {
                    var rare = Utility.Instantiate(mRare, mRareParent).GetComponent<Image>();

                    switch (uc.evolution)
                    {
                        case EVOLUTION.FRIEND: rare.sprite = mListSpriteRare[3];
                            break;
                        // Pre-evolution stages share the sprite of their finished stage.
                        case EVOLUTION.SEME_BEFORE:
                        case EVOLUTION.SEME: rare.sprite = mListSpriteRare[2];
                            break;
                        case EVOLUTION.UKE_BEFORE:
                        case EVOLUTION.UKE: rare.sprite = mListSpriteRare[1];
                            break;
                        case EVOLUTION.NORMAL: rare.sprite = mListSpriteRare[0];
                            break;
                        default: rare.sprite = mListSpriteRare[0];
                            break;
                    }

                }

                // The badge starts hidden and is considered only while at least one event is open.
                mTokkouCanvasGroup.gameObject.SetActive(false);
                var eventLits = Singleton<MasterData>.instance.GetOpenEventIds();
                if (eventLits.Count > 0)
                {
                    // The first bonus event id is checked before the second, so if both match the
                    // raid area, the first percent is shown.
                    if (card.tokkou_event_id == Singleton<UserData>.instance.GetRaidAreaID())
                    {
                        // The object is made active before the tween starts, and its final
                        // visibility is set afterwards from the isTokkouView toggle, so the blink
                        // tween runs even while the badge is hidden.
                        mTokkouCanvasGroup.gameObject.SetActive(true);

                        // Fades alpha from its current value to 0 over one second and back,
                        // looping forever (-1 loops, yoyo).
                        DOTween.To(
                        () =>
                        {
                            return mTokkouCanvasGroup.alpha;
                        },
                            (float alpha) =>
                            {
                                mTokkouCanvasGroup.alpha = alpha;
                            }, 0f, 1f).SetLoops(-1, LoopType.Yoyo);

                        mTextTokkou.text = string.Format("{0}%", card.tokkou_percent);
                        mTokkouCanvasGroup.gameObject.SetActive(Singleton<OtherData>.instance.isTokkouView);
                    }
                    else if (card.tokkou_event_id2 == Singleton<UserData>.instance.GetRaidAreaID())
                    {
                        mTokkouCanvasGroup.gameObject.SetActive(true);

                        DOTween.To(
                        () =>
                        {
                            return mTokkouCanvasGroup.alpha;
                        },
                            (float alpha) =>
                            {
                                mTokkouCanvasGroup.alpha = alpha;
                            }, 0f, 1f).SetLoops(-1, LoopType.Yoyo);

                        mTextTokkou.text = string.Format("{0}%", card.tokkou_percent2);
                        mTokkouCanvasGroup.gameObject.SetActive(Singleton<OtherData>.instance.isTokkouView);
                    }
                   
                }

                mWhite.SetActive(true);
            }
            else
            {
                // Empty slot: the portrait is hidden, and the partner-level button loses its
                // hover, its shine effect and its interactivity.
                mImageCard.gameObject.SetActive(false);

                mButtonPartnerLevel.GetComponent<MouseHover>().enabled = false;
                mButtonPartnerLevel.GetComponent<_2dxFX_Shiny_Reflect>().enabled = false;
                mButtonPartnerLevel.interactable = false;

                mWhite.SetActive(false);
            }

            // Added in both branches, so an empty slot's button still calls action.
            mButton.onClick.AddListener(() =>
            {
                action();
            });

            mImageCard.GetComponent<Button>().onClick.AddListener(() =>
            {
                action();
            });
        }
    }
}
