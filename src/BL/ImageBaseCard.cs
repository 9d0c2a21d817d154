/*
 * Draws the frame around a card image: the base artwork, rarity stars in a colour, the stamp, the
 * attribute icon, the release-type icon and the character names. SetCardGraphic_Nomal draws all of
 * this from master card data and a given evolution. SetCardGraphic_User draws it from a user card,
 * using its evolution and the value from GetUkeSeme. Both choose a middle or large base image from
 * the size of the passed image's RectTransform. The remaining methods toggle parts, swap the
 * attribute icon, and scale this object to match an image.
 */
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
    public class ImageBaseCard : MonoBehaviour
    {
        [SerializeField]
        private Image mBase = null;
        [SerializeField]
        private Image mNameBase = null;
        [SerializeField]
        private Text mFullName = null;
        [SerializeField]
        private Text mNameRoman = null;
        [SerializeField]
        private GameObject mRareBox = null;
        [SerializeField]
        private Image[] mRare = null;
        [SerializeField]
        private Image mRarerityLevel = null;
        [SerializeField]
        private Image mAttribute = null;
        [SerializeField]
        private Image mReleaseType = null;
        /// <summary>
        /// Alternate attribute icons, indexed by the Attribute value minus one in ChangeTypeIcon.
        /// </summary>
        [SerializeField]
        private Sprite[] mTypeIconList = null;
        
        /// <summary>
        /// カードに関わるグラフィックをセットする
        /// </summary>
        /// <param name="_card">レポートマスタのカードデータ attribute cost富内容 limitation_of_attribute rarelity要素攻撃力HP防御力 senario_tips</param>
        public void SetCardGraphic_Nomal(Card _card, GameObject image, EVOLUTION baseevolution = EVOLUTION.NORMAL)
        {
            // Reads the size from the passed image's RectTransform. The name texts come from the
            // card's master character.
            RectTransform imageRect = image.GetComponent<RectTransform>();
            Character character = Singleton<MasterData>.instance.GetCharacterById(_card.characterId);

            //星レアリティ非表示
            foreach (var rare in mRare)
            {
                rare.enabled = false;
            }

            // Either dimension at or under the limit picks the middle image. For example, 200x400
            // gives middle here, while SetCardGraphic_User would use large for it.
            if (imageRect.rect.width <= 216 || imageRect.rect.height <= 354)
            {
                // ベースカードの設定
                Debug.Log("Size:MIDDLE");
                // The middle image is loaded synchronously and always in the normal evolution.
                mBase.sprite = Utility.AssetBundle.GetSprite(_card.id, Utility.ItemType.CARD, Utility.CardType.MIDDLE, EVOLUTION.NORMAL);
            }
            else
            {
                // ベースカードの設定
                Debug.Log("Size:LARGE");
                //その時の進化状態でセットする
                if (baseevolution == EVOLUTION.NORMAL)
                {
                    StartCoroutine(Utility.AssetBundle.coSetSprite(mBase, _card.id, Utility.CardType.LARGE, EVOLUTION.NORMAL));
                }
                if (baseevolution == EVOLUTION.SEME)
                {
                    StartCoroutine(Utility.AssetBundle.coSetSprite(mBase, _card.id, Utility.CardType.LARGE, EVOLUTION.SEME));
                }
                if (baseevolution == EVOLUTION.UKE)
                {
                    StartCoroutine(Utility.AssetBundle.coSetSprite(mBase, _card.id, Utility.CardType.LARGE, EVOLUTION.UKE));
                }
                if (baseevolution == EVOLUTION.FRIEND)
                {
                    StartCoroutine(Utility.AssetBundle.coSetSprite(mBase, _card.id, Utility.CardType.LARGE, EVOLUTION.FRIEND));
                }
            }

            // Defaults: white stars, the first stamp, and the release icon enabled. The cases
            // below override these.
            Sprite sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star");
            mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_01");
            mReleaseType.enabled = true;

            // 実際の進化段階でレア度判定を行う
            if (_card.rarity > 1 )
            {
                switch (baseevolution)
                {

                    // In the normal stage, only rarity 2 or 3 gets a release icon, taken from the
                    // master evolution for this card id. Stars and stamp keep their defaults.
                    case EVOLUTION.NORMAL:
                        //進化マーク
                        if(_card.rarity == 2 || _card.rarity == 3)
                        {
                            switch (Singleton<MasterData>.instance.GetEvolutionById(_card.id))
                            {
                                case EVOLUTION.FRIEND:
                                    mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");

                                    break;
                                case EVOLUTION.SEME_BEFORE:
                                case EVOLUTION.SEME:
                                    mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");

                                    break;
                                case EVOLUTION.UKE_BEFORE:
                                case EVOLUTION.UKE:
                                    mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");

                                    break;
                                default:
                                    mReleaseType.enabled = false;
                                    break;
                            }
                        }
                        else
                        {
                            // Rarity 4 and above in the normal stage show no release icon.
                            mReleaseType.enabled = false;
                        }
                        break;
                    case EVOLUTION.SEME_BEFORE:
                    case EVOLUTION.SEME:
                        //赤色に変更
                        sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star_red");
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
                        mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_02");
                        break;
                    case EVOLUTION.UKE_BEFORE:
                    case EVOLUTION.UKE:
                        //青色に変更
                        sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star_blue");
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
                        mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_03");
                        break;
                    case EVOLUTION.FRIEND:
                        //オレンジ色に変更
                        sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star_orange");
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");
                        mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_04");
                        break;
                    // Other evolutions keep the defaults, with the release icon left enabled on
                    // whatever sprite it already had.
                    default:
                        break;
                }

            }
            else
            {
                mReleaseType.enabled = false;
            }

            // 属性の設定
            switch (_card.attribute)
            {
                case Attribute.ATTACK:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_beast");
                    break;

                case Attribute.BALANCE:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_devil");
                    break;

                case Attribute.DEFENSE:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_oni");
                    break;

                case Attribute.HP:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_god");
                    break;
            }

            // テキスト情報の設定		
            mFullName.text = character.GetFullName();

            mNameRoman.text = character.name_roman;

            // 星の数
            for (int i = 0; i < _card.rarity; i++)
            {
                mRare[i].enabled = true;
                mRare[i].sprite = sprRareColor;
            }

        }


        public void SetCardGraphic_User(UserCard _baseUserCard, GameObject image)
        {
            // The name texts come from the user card's partner character.
            RectTransform imageRect = image.GetComponent<RectTransform>();
            Character character = Singleton<MasterData>.instance.GetCharacterById(_baseUserCard.partnerId);
            Card card = Singleton<MasterData>.instance.GetCardById(_baseUserCard.cardId);

            //星レアリティ非表示
            foreach (var rare in mRare)
            {
                rare.enabled = false;
            }

            // Only when both dimensions are within the limits is the middle image used; otherwise
            // the large one is.
            if (imageRect.rect.width <= 216 && imageRect.rect.height <= 354)
            {
                // ベースカードの設定
                Debug.Log("Size:MIDDLE");
                // On the present and gacha result screens, the middle image is forced to the
                // normal evolution.
                EVOLUTION ev = _baseUserCard.evolution;
                //ガチャ結果進化状態で変化しない対策
                if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
                {
                    ev = EVOLUTION.NORMAL;
                }
                if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
                {
                    ev = EVOLUTION.NORMAL;
                }
                mBase.sprite = Utility.AssetBundle.GetSprite(_baseUserCard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, ev);
            }
            else
            {
                // ベースカードの設定
                Debug.Log("Size:LARGE");
                EVOLUTION ev = _baseUserCard.evolution;
                //ガチャ結果進化状態で変化しない対策
                if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
                {
                    ev = EVOLUTION.NORMAL;
                }
                if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
                {
                    ev = EVOLUTION.NORMAL;
                }
                // The large image is loaded asynchronously in the user card's own evolution.
                StartCoroutine(Utility.AssetBundle.coSetSprite(mBase, _baseUserCard.cardId, Utility.CardType.LARGE, _baseUserCard.evolution));
            }

            // Same defaults as SetCardGraphic_Nomal: white stars, first stamp, release icon
            // enabled.
            Sprite sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star");
            mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_01");
            mReleaseType.enabled = true;

            // 実際の進化段階でレア判定する
            if ((_baseUserCard.rarity == 2 || _baseUserCard.rarity == 3) && _baseUserCard.evolution == EVOLUTION.NORMAL)
            {
                //進化マーク
                switch (_baseUserCard.GetUkeSeme())
                {
                    case 3:
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");
                        mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_04");

                        break;
                    case 2:
                    case -2:
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
                        mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_02");

                        break;
                    case 1:
                    case -1:
                        mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
                        mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_03");

                        break;
                    default:
                        mReleaseType.enabled = false;
                        break;
                }
            }
            else
            {
                // Every other card above rarity 1 also has its stars recoloured by the same
                // GetUkeSeme mapping. Here 0 hides the icon, and any unlisted value keeps the
                // defaults with the icon enabled.
                if (_baseUserCard.rarity > 1)
                {
                    switch (_baseUserCard.GetUkeSeme())
                    {
                        case 0:
                            mReleaseType.enabled = false;
                            break;
                        case 2:
                        case -2:
                            //赤色に変更
                            sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star_red");
                            mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
                            mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_02");
                            break;
                        case 1:
                        case -1:
                            //青色に変更
                            sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star_blue");
                            mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
                            mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_03");
                            break;
                        case 3:
                            //オレンジ色に変更
                            sprRareColor = Utility.GetSprite("Textures/Icon/Card/card_star_orange");
                            mReleaseType.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_yujo");
                            mRarerityLevel.sprite = Utility.GetSprite("Textures/Icon/Card/card_stamp_04");
                            break;
                    }
                }
                else
                {
                    mReleaseType.enabled = false;
                }
            }
            // 属性の設定
            switch (_baseUserCard.GetAttribute())
            {
                case Attribute.ATTACK:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_beast");
                    break;

                case Attribute.BALANCE:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_devil");
                    break;

                case Attribute.DEFENSE:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_oni");
                    break;

                case Attribute.HP:
                    mAttribute.sprite = Utility.GetSprite("Textures/Icon/Card/card_attribute_god");
                    break;
            }

            // テキスト情報の設定		
            mFullName.text = character.GetFullName();

            mNameRoman.text = character.name_roman;


            // 星の数
            for (int i = 0; i < _baseUserCard.rarity; i++)
            {
                mRare[i].enabled = true;
                mRare[i].sprite = sprRareColor;
            }

        }

        ///各グラフィックをセットアクティブする
        public void CardGraphicSetActive(bool IsCard, bool IsNames = true, bool IsAttribute = true, bool IsRelease = true)
        {
            //ベース初期化
            mBase.enabled = IsCard;

            // The card flag toggles only the base Image component. The names flag shows or hides
            // the name plate, the star box and the stamp together.
            mNameBase.gameObject.SetActive(IsNames);
            mRareBox.SetActive(IsNames);
            mRarerityLevel.gameObject.SetActive(IsNames);
            mAttribute.gameObject.SetActive(IsAttribute);
            mReleaseType.gameObject.SetActive(IsRelease);
        }

        // スキル表示タブ表示中は通常のアイコンを変更するもの
        public void ChangeTypeIcon(Attribute attribute)
        {
            // The attribute value minus one picks the icon, so the value 1 uses entry 0. A value
            // of 0, or one beyond the list, has no entry.
            mAttribute.sprite = mTypeIconList[(int)attribute - 1];
        }

        /// <summary>
        /// ベースカードに大きさを合わせる
        /// </summary>
        public void SetImageBaseScale(GameObject image)
        {
            // Scales this object by the ratio of the image's size to its own size.
            RectTransform imageRect = image.GetComponent<RectTransform>();
            RectTransform parentRect = this.gameObject.GetComponent<RectTransform>();
            float width = imageRect.rect.width / parentRect.rect.width;
            float height = imageRect.rect.height / parentRect.rect.height;
            // For example, a 216x354 image over a 432x708 frame gives a scale of 0.5 by 0.5.
            this.transform.localScale = new Vector3(width, height, 1);
        }

    }
}
