/*
 * Shows one selectable card in the tutorial gacha. SetInformation fills in the icon, name, type
 * icon, rarity stars and uke/seme icon, and records the character id that CharacterId returns.
 * Setup attaches the click callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    /// <summary>
    /// チュートリアルガチャ時、カードを選択する際に表示されるTemplate
    /// </summary>
    public class TutorialSelectCard : MonoBehaviour
    {
        [SerializeField]
        private Button mButton = null;

        [SerializeField]
        private Image mCardIcon = null;

        [SerializeField]
        private Text mTextCharName = null;

        [SerializeField]
        private GameObject mRare = null;

        [SerializeField]
        private Transform mRareParent = null;

        /// <summary>キャラクターのタイプ</summary>
        [SerializeField]
        private Image mTypeIcon = null;

        /// <summary>キャラクターのタイプ両毛リスト</summary>
        [SerializeField]
        private List<Sprite> mTypeIconList = null;

        /// <summary>受け&攻めアイコン表示項目</summary>
        [SerializeField]
        private Image mReleaseType = null;

        /// <summary>
        /// Stays 0 until SetInformation copies the master card's characterId.
        /// </summary>
        private int characterId = 0; //キャラクターナンバー     


        public int CharacterId { get { return characterId; } }

        /// <summary>
        /// チュートリアルガチャ時、カードを選択する際に表示されるTemplateの情報のセットアップ
        /// </summary>
        public void Setup(Action action = null)
        {
            // Each Setup call adds another listener, and with a null action a click does nothing.
            mButton.onClick.AddListener(() =>
            {
                if (action != null) action();
            });
        }

        /// <summary>
        /// チュートリアルガチャ時、カードを選択する際に表示されるTemplateの情報の反映
        /// </summary>
        public void SetInformation(MD.Card cd)
        {
            if (mCardIcon != null)
            {
                // The prefab's existing sprite stays if the lookup returns null.
                var sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.TALL, EVOLUTION.NORMAL);
                if (sprite != null)
                {
                    this.mCardIcon.sprite = sprite;
                }
            }

            this.characterId = cd.characterId;
            this.mTextCharName.text = Singleton<MasterData>.instance.GetCharacterById(cd.characterId).GetFullName();

            // attribute is 1-based, so attribute 1 uses element 0, and the list needs an entry for
            // every attribute value.
            if (this.mTypeIcon != null)
                this.mTypeIcon.sprite = this.mTypeIconList[(int)cd.attribute - 1];

            // One copy of mRare is added under mRareParent per rarity point, e.g. rarity 3 gives
            // three stars.
            for (int i = 0; i < cd.rarity; i++)
            {
                var star = Utility.Instantiate(mRare, this.mRareParent, true, string.Empty).GetComponent<Image>();
            }

            // Enabling first means the branches below only have to disable it.
            mReleaseType.enabled = true;

            // Only rarity 2 or 3 cards with treeId 2–5 keep the icon: trees 3 and 5 get the seme
            // sprite and trees 2 and 4 the uke sprite. For example, rarity 3 with tree 4 shows
            // uke, while rarity 4 hides the icon.
            if (cd.rarity == 2 || cd.rarity == 3)
            {
                switch (cd.treeId)
                {
                    case 3: case 5:
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
                        break;
                    case 2: case 4:
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
                        break;
                    default:
                        mReleaseType.enabled = false;
                        break;
                }
            }
            else
            {
                mReleaseType.enabled = false;
            }                
        }
    }
}
