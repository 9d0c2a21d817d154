/*
 * Shows a character's owned-card stats for a raid area: the combined HP+ATK+DEF of all its owned
 * cards and, when any owned copy is boosted in that area, a blinking boost badge with the summed
 * percent. Awake hides both and clears their texts. SetInfromation reads owned cards from the
 * UserData singleton and card definitions from MasterData, then drives the private helpers;
 * ViewNoReleaseImage toggles a separate overlay on its own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


namespace BL
{
    public class CharaIconData : MonoBehaviour
    {
        [SerializeField]
        private GameObject mCardPowerIcon;

        [SerializeField]
        public GameObject TokkouIcon;

        [SerializeField]
        private Text mTextCardPower;

        [SerializeField]
        private CanvasGroup mCanvasGroup;

        [SerializeField]
        public Text mTokkouPercent;

        [SerializeField]
        private GameObject mImageNoRelease;

        /// <summary>
        /// Starting blank means an icon whose SetInfromation returns early, or finds no boosted
        /// copy, shows neither the power nor the badge.
        /// </summary>
        private void Awake()
        {

            mCardPowerIcon.SetActive(false);
            TokkouIcon.SetActive(false);

            mTextCardPower.text = string.Empty;
            mTokkouPercent.text = string.Empty;
        }

        public void SetInfromation(int charaid,int raid_area_id)
        {
            var openEvent = Singleton<MasterData>.instance.GetOpenEventIds();
            // With no open event ids nothing is shown, so both icons stay as Awake left them.
            if (openEvent.Count < 1)
            {
                return;
            }
            // The power total appears whenever an event is open, even for a character with no
            // owned cards, in which case it reads 0.
            ViewThisCardPower(charaid);
            foreach (var item in Singleton<UserData>.instance.userCards)
            {
                var card = Singleton<MasterData>.instance.GetCardById(item.cardId);
                if (card.characterId != charaid) {
                    continue;
                }

                // A copy counts as boosted when either of its two event id fields equals
                // raid_area_id.
                if (card.tokkou_event_id != raid_area_id && card.tokkou_event_id2 != raid_area_id)
                {
                    continue;
                }

                // This runs once for every owned card of the character that is boosted in this
                // area; each call adds another endless fade tween and rewrites the percent text
                // with the character's total.
                ViewTokkouIcon();
                InputTokkouPercent(item, raid_area_id);
            }
        }

        private void ViewTokkouIcon()
        {
            TokkouIcon.gameObject.SetActive(true);
            // Tweens the canvas group alpha from its current value to 0 over one second;
            // SetLoops(-1, Yoyo) repeats this forever, fading back and forth.
            DOTween.To(()=> mCanvasGroup.alpha, (float alpha) => mCanvasGroup.alpha = alpha, 0f, 1f).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// Sums the boost of every owned card of uc's character; each copy adds its base percent plus
        /// the rising value times its rebirth count. Example: two copies at 10% with rising value 5
        /// and rebirths 0 and 2 give 10 + 20 = 30% UP.
        /// </summary>
        private void InputTokkouPercent(UserCard uc,int raidAreaId = 0)
        {
            // countedIds holds uniqueIds already summed, so the same owned card is never added
            // twice.
            var countedIds = new List<int>();
            var powerList = new List<int>();
            int AllPoint = 0;
            var card = Singleton<MasterData>.instance.GetCardById(uc.cardId);
            foreach (var item in Singleton<UserData>.instance.userCards) {
                var media = Singleton<MasterData>.instance.GetCardById(item.cardId);
                if (card.characterId != media.characterId) {
                    continue;
                }
                if (countedIds.Contains(item.uniqueId)) {
                    continue;
                }
                countedIds.Add(item.uniqueId);

                // The first id field wins: a copy whose two ids both match adds only
                // tokkou_percent, and tokkou_percent2 is used only when just the second id
                // matches.
                if (media.tokkou_event_id == raidAreaId)
                {
                    powerList.Add(media.tokkou_percent + Singleton<UserData>.instance.GetTokkouRisingValue() * item.rebirthCount);

                }
                else if (media.tokkou_event_id2 == raidAreaId)
                {
                    Debug.Log("PowerList");
                    powerList.Add(media.tokkou_percent2 + Singleton<UserData>.instance.GetTokkouRisingValue() * item.rebirthCount);

                }
            }

            foreach (var item in powerList)
            {
                AllPoint += item;
            }

            mTokkouPercent.text = string.Format("{0}% UP!", AllPoint);
        }

        public void ViewNoReleaseImage(bool isView)
        {
            mImageNoRelease.SetActive(isView);
        }

        private void ViewThisCardPower(int charaid)
        {
            mCardPowerIcon.SetActive(true);
            mTextCardPower.text = string.Format("{0}", GetThisCardPower(charaid));
        }

        /// <summary>
        /// Adds HP, ATK and DEF of every owned card of the character, e.g. copies at 100/50/30 and
        /// 80/40/20 give 180 + 140 = 320.
        /// </summary>
        private int GetThisCardPower(int charaid) {
            int power = 0;
            foreach (var item in Singleton<UserData>.instance.userCards) {
                var card = Singleton<MasterData>.instance.GetCardById(item.cardId);
                if (card.characterId != charaid) {
                    continue;
                }
                power += item.GetHp() + item.GetAtk() + item.GetDef();
            }
            return power;
        }
    }
}
