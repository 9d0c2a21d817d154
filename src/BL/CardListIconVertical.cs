/*
 * Fills and drives one vertical card icon in a list. SetInformation or SetStockInformation copies
 * a user card and its master card record into the serialized UI fields: art, level, names,
 * attribute icon, rarity marks, limit-break markers, event bonus badge and release-type icon. They
 * also store the card's unique and character ids, which the properties and the Setup(Action<int>)
 * click handler read later. SetSprites and SetFreeText switch a status overlay that also sets
 * whether the button can be pressed. SetAllNumber and ChangeView adjust the deck-position badge
 * and which layout groups are visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UiEffect;

namespace BL
{
	public class CardListIconVertical : MonoBehaviour
	{
		public enum TypeSprite
		{
			NONE = 0,
			CHOOSING = 1,
			DECKIN = 2,
			CANT_SELECT = 3,
			EXPEDITION = 4,
			DECKIN_CHOOSING = 5,
		}

		public GameObject FreeText { get { return mFreeText; } }

		public int UniqueId
		{
			get { return this.uniqueId; }
		}

		public int CharacterId
		{
			get { return this.characterId; }
		}

		public enum Type2Sprite
		{
			NONE = 0,
			REBIRTH = 1,
		}

		[SerializeField] private List<GameObject> mListStatusIcon = new List<GameObject>();
		[SerializeField] private GameObject mType1;
		[SerializeField] private GameObject mType2;
		[SerializeField] private ButtonExtention mButton;
		[SerializeField] private UnityEngine.UI.Image mReleaseType;
		[SerializeField] private UnityEngine.UI.Image mCardIcon;
		[SerializeField] private UnityEngine.UI.Text mTextLv;
		[SerializeField] private UnityEngine.UI.Text mTextHP;
		[SerializeField] private UnityEngine.UI.Text mTextAtk;
		[SerializeField] private UnityEngine.UI.Text mTextDef;
		[SerializeField] private UnityEngine.UI.Text mTextCharName;
		[SerializeField] private UnityEngine.UI.Text mTextCardName;
		[SerializeField] private GameObject mSprites;
		[SerializeField] private GameObject mRare;
		[SerializeField] private Transform mRareParent;
		/// <summary>
		/// Indexed 0 to 3 by evolution in SetInformation, so it needs at least four sprites.
		/// </summary>
		[SerializeField] private List<UnityEngine.Sprite> mListSpriteRare;
		[SerializeField] private GameObject mFreeText;
		[SerializeField] private UnityEngine.UI.Text mTextFreeText;
		[SerializeField] private UnityEngine.UI.Outline mOutlineFreeText;
		/// <summary>
		/// Indexed 0 to 2 by the status overlay cases, so it needs at least three sprites.
		/// </summary>
		[SerializeField] private List<UnityEngine.Sprite> mTypeFreeText;
		[SerializeField] private UnityEngine.UI.Image mImageFreeText;
		[SerializeField] private UnityEngine.UI.Image mTypeIcon;
		[SerializeField] private List<UnityEngine.Sprite> mTypeIconList;
		// 全体表示
		[SerializeField] private GameObject mAllNumber;
		[SerializeField] private UnityEngine.UI.Text mTextAllNumber;
		[SerializeField] private UnityEngine.UI.Image mImageNumberPanel;
		[SerializeField] private GradientColor mGradientColor;
		/// <summary>
		/// Frame sprites for the position badge: index 0 is the default and index 1 is used only
		/// for position 2.
		/// </summary>
		[SerializeField] private List<UnityEngine.Sprite> listSpriteFrame;
		// 特効
		[SerializeField] private CanvasGroup mTokkouCanvasGroup;
		[SerializeField] private UnityEngine.UI.Text mTextTokkou;
		// ツリー
		[SerializeField] private UnityEngine.UI.Text mTextTree;
		// 限界突破
		[SerializeField] private List<GameObject> mListLimitBreak;

		//上書きストック用
		[SerializeField] private UnityEngine.UI.Image mGrayOutStockCard;
		[SerializeField] private CanvasGroup mSpriteStock;
		[SerializeField] private UnityEngine.UI.Text mTextStock;
		[SerializeField] private UnityEngine.Sprite spriteLimitBreak;

		/// <summary>
		/// Written by SetInformation and SetStockInformation. Both stay 0 until one of them runs.
		/// </summary>
		private int uniqueId, characterId;

		/// <summary>
		/// Listeners are added, not replaced, so calling this twice makes one click fire both
		/// actions. Either action may be null, because the null test runs at click time.
		/// </summary>
		public void Setup(Action action, Action longAction = null)
		{
			mButton.onClick.AddListener(() =>
				{
					if (action != null)
					{
						action();
					}
				});

			mButton.onLongPress.AddListener(() =>
				{
					if (longAction != null)
					{
						longAction();
					}
				});
		}

		/// <summary>
		/// The action must not be null. uniqueId is read when the click happens, so the handler
		/// reports whatever card was set most recently, even if it was set after this call.
		/// </summary>
		public void Setup(Action<int> action)
		{
			mButton.onClick.AddListener(() =>
				{
					action(uniqueId);
				});
		}

		/// <summary>
		/// The attribute lookup expects attribute values starting at 1: attribute 1 uses
		/// mTypeIconList[0].
		/// </summary>
		public void SetInformation(UserCard uc, MD.Card cd, QuestDeckSelect.CharaViewType type = QuestDeckSelect.CharaViewType.Type1)
		{
			if (mCardIcon != null)
			{
				// The art depends on the card's evolution. If no sprite is found, the existing
				// sprite stays.
				var sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.TALL, uc.evolution);
				if (sprite != null)
					mCardIcon.sprite = sprite;
			}
			this.uniqueId = uc.uniqueId;
			this.characterId = cd.characterId;
		
			// Level
			mTextLv.text = string.Format("Lv{0}/{1}", uc.GetLevel(), uc.GetMaxLevelByRebirthCount(uc.rebirthCount));

			// Char Name
			mTextCharName.text = Singleton<MasterData>.instance.GetCharacterById(uc.partnerId).GetFullName();

			// Card Name
			mTextCardName.text = cd.name;

			if (mTypeIcon != null)
			{
				mTypeIcon.sprite = mTypeIconList[(int)cd.attribute - 1];
			}

			// Rare
			mTextTree.text = string.Format("{0}%", (int)(uc.GetTreeProgress() * 100f));
			// Each call adds cd.rarity new copies of mRare under mRareParent. For example, rarity
			// 3 with evolution UKE adds three marks using mListSpriteRare[1].
			for (int i = 0; i < cd.rarity; i++)
			{
				var obj = Utility.Instantiate(mRare, mRareParent, true, string.Empty);
				var image = obj.GetComponent<UnityEngine.UI.Image>();

				switch (uc.evolution)
				{
				case EVOLUTION.FRIEND:	
					image.sprite = mListSpriteRare [3];
					break;
				case EVOLUTION.SEME_BEFORE:
				case EVOLUTION.SEME:
					image.sprite = mListSpriteRare [2];
					break;
				case EVOLUTION.UKE_BEFORE:
				case EVOLUTION.UKE:
					image.sprite = mListSpriteRare [1];
					break;
				case EVOLUTION.NORMAL:
				default:
					image.sprite = mListSpriteRare [0];
					break;
				}
			}

			// LimitBreak
			for (int i = 0; i < 4; i++)
			{
				if (i < uc.rebirthCount)
				{
					mListLimitBreak[i].GetComponent<UnityEngine.UI.Image>().sprite = spriteLimitBreak;
				}
			}

			ChangeView(type);

			// 特攻演出
			mTokkouCanvasGroup.gameObject.SetActive(false);
			// The bonus badge is considered only while at least one event is open. Then the card's
			// first event id is checked against the current raid area, and its second id only if
			// the first does not match.
			var openEventIdList = Singleton<MasterData>.instance.GetOpenEventIds();

			if (openEventIdList.Count > 0)
			{
				// 特効光らせる
				if (cd.tokkou_event_id == Singleton<UserData>.instance.GetRaidAreaID()) 
				{
					// The badge is switched on before the tween starts and then set to the user's
					// view setting. The tween fades alpha from its current value to 0 over one
					// second and back, looping without end (-1 loops).
					mTokkouCanvasGroup.gameObject.SetActive(true);
					(DOTween.To(() => mTokkouCanvasGroup.alpha, 
						(alpha) => mTokkouCanvasGroup.alpha = alpha, 0.0f, 1.0f))
						.SetLoops(-1, LoopType.Yoyo);	
					mTextTokkou.text = string.Format("{0}%", cd.tokkou_percent);
					// 設定用
					mTokkouCanvasGroup.gameObject.SetActive(Singleton<OtherData>.instance.isTokkouView);
				} else if(cd.tokkou_event_id2 == Singleton<UserData>.instance.GetRaidAreaID())
				{
					mTokkouCanvasGroup.gameObject.SetActive(true);
					(DOTween.To(() => mTokkouCanvasGroup.alpha, 
						(alpha) => mTokkouCanvasGroup.alpha = alpha, 0.0f, 1.0f))
						.SetLoops(-1, LoopType.Yoyo);	
					mTextTokkou.text = string.Format("{0}%", cd.tokkou_percent2);
					// 設定用
					mTokkouCanvasGroup.gameObject.SetActive(Singleton<OtherData>.instance.isTokkouView);
				}
			}
			// 0 hides the release-type image, 1 to 3 load a sprite by resource path, and any other
			// value leaves the image as it was.
			switch (uc.GetUkeSeme())
			{
			case 0:
				mReleaseType.enabled = false;
				break;
			case 1:
				mReleaseType.sprite = BL.Utility.GetSprite ("Textures/Icon/Card/card_icon_uke");
				break;
			case 2:
				mReleaseType.sprite = BL.Utility.GetSprite ("Textures/Icon/Card/card_icon_seme");
				break;
			case 3:
				mReleaseType.sprite = BL.Utility.GetSprite ("Textures/Icon/Card/card_icon_yujo");
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Looks up the master card by uc.cardId and uses the default Type1 view.
		/// </summary>
		public void SetInformation(UserCard uc)
		{
			MD.Card cd = Singleton<MasterData>.instance.GetCardById(uc.cardId);
			SetInformation(uc, cd);
		}

		/// <summary>
		/// Clears every onClick listener, including those added by either Setup overload, but not
		/// onLongPress. The id comes from the GameObject's name: a name such as "1024" calls
		/// action(1024), and a name that is not an integer makes the click do nothing.
		/// </summary>
		public void SetUpReturnCardId(Action<int> action)
		{
			mButton.onClick.RemoveAllListeners();
			mButton.onClick.AddListener(() =>
				{
					var returnValue = 0;
					if (!int.TryParse(this.gameObject.name, out returnValue))
						return;
					action(returnValue);
				});
		}

		public void SetSprites(TypeSprite typeSprite)
		{
			// Hides every child of mSprites first, so only the new state's overlay settings apply.
			GameObjectExtentions.SetActiveChildren(mSprites, false);
			SetActiveSpriteByTypeSprite(typeSprite, true);
		}

		/// <summary>
		/// The old state is cleared before the new one is applied. Both calls write the button
		/// state and mFreeText, so the second call decides the final values.
		/// </summary>
		public void SetSprites(TypeSprite oldSprite, TypeSprite newSprite)
		{
			SetActiveSpriteByTypeSprite(oldSprite, false);
			SetActiveSpriteByTypeSprite(newSprite, true);
		}

		/// <summary>
		/// With active false, the button is re-enabled and mFreeText hidden, but the case still
		/// rewrites the label, outline and image. NONE always hides the overlay and enables the
		/// button, whatever active is.
		/// </summary>
		private void SetActiveSpriteByTypeSprite(TypeSprite oldSprite, bool active)
		{
			mButton.SetInteractable(!active);
			mFreeText.SetActive(active);
			switch (oldSprite)
			{
			case TypeSprite.NONE:
				mFreeText.SetActive(false);
				mButton.SetInteractable(true);
				break;
			case TypeSprite.CHOOSING:
				mTextFreeText.text = "選択中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#cd1034");
				mImageFreeText.sprite = mTypeFreeText[0];
				break;
			case TypeSprite.DECKIN:
				mTextFreeText.text = "編成中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#cd1034");
				mImageFreeText.sprite = mTypeFreeText[0];
				break;
			case TypeSprite.CANT_SELECT:
				mTextFreeText.text = "同メンバー不可";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#eb470e");
				mImageFreeText.sprite = mTypeFreeText[2];
				break;
			case TypeSprite.EXPEDITION:
				mTextFreeText.text = "探索中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#00797a");
				mImageFreeText.sprite = mTypeFreeText[1];
				break;
			case TypeSprite.DECKIN_CHOOSING:
				mTextFreeText.text = "編成＆選択中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#cd1034");
				mImageFreeText.sprite = mTypeFreeText[0];
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Same switching as SetActiveSpriteByTypeSprite, but public and shown by default. An
		/// active overlay makes the button non-interactable.
		/// </summary>
		public void SetFreeText(TypeSprite typeSprite, bool active = true)
		{
			mButton.SetInteractable(!active);
			mFreeText.SetActive(active);
			switch (typeSprite)
			{
			case TypeSprite.NONE:
				mFreeText.SetActive(false);
				mButton.SetInteractable(true);
				break;
			case TypeSprite.CHOOSING:
				mTextFreeText.text = "選択中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#cd1034");
				mImageFreeText.sprite = mTypeFreeText[0];
				break;
			case TypeSprite.DECKIN:
				mTextFreeText.text = "編成中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#cd1034");
				mImageFreeText.sprite = mTypeFreeText[0];
				break;
			case TypeSprite.CANT_SELECT:
				mTextFreeText.text = "同メンバー不可";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#eb470e");
				mImageFreeText.sprite = mTypeFreeText[2];
				break;
			case TypeSprite.EXPEDITION:
				mTextFreeText.text = "探索中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#00797a");
				mImageFreeText.sprite = mTypeFreeText[1];
				break;
			case TypeSprite.DECKIN_CHOOSING:
				mTextFreeText.text = "編成＆選択中";
				mOutlineFreeText.effectColor = Utility.GetRgbColor("#cd1034");
				mImageFreeText.sprite = mTypeFreeText[0];
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// The panel width and frame are reset to 117 and frame 0 on every call, even when hiding,
		/// so the wider 165 set for position 2 does not carry over. Numbers outside 1 to 5 leave
		/// the text empty and both colours white.
		/// </summary>
		public void SetAllNumber(bool isActive, int number = 1)
		{
			mAllNumber.SetActive(isActive);

			string textNumber = string.Empty;
			Color color1 = Color.white;
			Color color2 = Color.white;
			RectTransform rectTran = mImageNumberPanel.GetComponent<RectTransform>();
			rectTran.sizeDelta = new Vector2(117, rectTran.sizeDelta.y);

			Image numberIcon = mAllNumber.GetComponent<Image>();
			numberIcon.sprite = listSpriteFrame [0];			

			switch (number)
			{
			case 1:
				textNumber = "LEADER";
				color1 = Utility.GetRgbColor("#c43cd9");
				color2 = Utility.GetRgbColor("#8732d9");
				break;
			case 2:
				textNumber = "SUB LEADER";
				color1 = Utility.GetRgbColor("#fa77fa");
				color2 = Utility.GetRgbColor("#bb47ee");
				numberIcon.sprite = listSpriteFrame [1];
				rectTran.sizeDelta = new Vector2(165, rectTran.sizeDelta.y);
				break;
			case 3:
				textNumber = "3rd";
				color1 = Utility.GetRgbColor("#9173f3");
				color2 = Utility.GetRgbColor("#6d4bdd");
				break;
			case 4:
				textNumber = "4th";
				color1 = Utility.GetRgbColor("#6c77fa");
				color2 = Utility.GetRgbColor("#4c53e3");
				break;
			case 5:
				textNumber = "5th";
				color1 = Utility.GetRgbColor("#3aade3");
				color2 = Utility.GetRgbColor("#3a83ea");
				break;
			default:
				break;
			}

			// The panel takes the top colour, and the gradient runs from color1 at the top to
			// color2 at the bottom.
			mImageNumberPanel.color = color1;
			mGradientColor.colorTop = color1;
			mGradientColor.colorBottom = color2;


			mTextAllNumber.text = textNumber;
		}

		public void SetInteractable(bool _interactable)
		{
			mButton.SetInteractable(_interactable);
		}

		/// <summary>
		/// Type1 shows only mType1 and Type2 shows both. Other values leave both as they are. Null
		/// checks let icons without one of the groups use this too.
		/// </summary>
		public void ChangeView(QuestDeckSelect.CharaViewType type)
		{
			switch (type)
			{
			case QuestDeckSelect.CharaViewType.Type1:
				if(mType1 != null)
				{
					mType1.SetActive(true);
				}
				if(mType2 != null)
				{
					mType2.SetActive(false);
				}
				break;
			case QuestDeckSelect.CharaViewType.Type2:
				if(mType1 != null)
				{
					mType1.SetActive(true);
				}
				if(mType2 != null)
				{
					mType2.SetActive(true);
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// The card is looked up from user data by uniqueId. uu supplies only the current level
		/// shown, while the cap uses the looked-up card at rebirth count 0.
		/// </summary>
		public void SetStockInformation(int uniqueId, UserCard uu, QuestDeckSelect.CharaViewType type = QuestDeckSelect.CharaViewType.Type2)
		{
			mGrayOutStockCard.gameObject.SetActive(true);

			var ud = Singleton<UserData>.instance;
			var md = Singleton<MasterData>.instance;

			UserCard uc = ud.GetCardkById(uniqueId);
			MD.Card cd = md.GetCardById(uc.cardId);

			if (mCardIcon != null)
			{
				// Stock cards always show the NORMAL evolution art, whatever the card's evolution.
				var sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.TALL, EVOLUTION.NORMAL);
				if (sprite != null)
					mCardIcon.sprite = sprite;
			}

			// Disables the Button component on this GameObject itself, which is separate from
			// mButton.
			GetComponent<UnityEngine.UI.Button>().interactable = false;

			mReleaseType.gameObject.SetActive(false);
			mTokkouCanvasGroup.gameObject.SetActive(false);
			mSpriteStock.gameObject.SetActive(true);
			mTextStock.text = string.Format("{0}", "限界突破用\nストック");


			this.uniqueId = uc.uniqueId;
			this.characterId = cd.characterId;
		
			// Level
			mTextLv.text = string.Format("Lv{0}/{1}", uu.level, uc.GetMaxLevelByRebirthCount(0));

			foreach (var i in mListStatusIcon)
			{
				i.SetActive(false);
			}

			mReleaseType.enabled = false;
			mTextHP.enabled = false;
			mTextAtk.enabled = false;
			mTextDef.enabled = false;

			// Char Name
			mTextCharName.text = Singleton<MasterData>.instance.GetCharacterById(cd.characterId).GetFullName();

			// Card Name
			mTextCardName.text = cd.name;

			string fullName = md.GetCharacterById(cd.characterId).GetFullName();

			if (mTypeIcon != null)
			{
				mTypeIcon.sprite = mTypeIconList[(int)cd.attribute - 1];
			}

			// Rare
			for (int i = 0; i < cd.rarity; i++)
			{
				var obj = Utility.Instantiate(mRare, mRareParent, true, string.Empty);
				var image = obj.GetComponent<UnityEngine.UI.Image>();
				// Stock cards always use the first rarity sprite, unlike SetInformation, which
				// picks one by evolution.
				image.sprite = mListSpriteRare[0];
			}
			// LimitBreak
			for (int i = 0; i < 4; i++)
			{
				if (i < uc.rebirthCount)
				{
					mListLimitBreak[i].GetComponent<UnityEngine.UI.Image>().sprite = spriteLimitBreak;
				}
			}

			// Defaults to Type2, so both layout groups are shown unless the caller passes another
			// view.
			ChangeView(type);

			mReleaseType.enabled = false;
		}
	}
}
