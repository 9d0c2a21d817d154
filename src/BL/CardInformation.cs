/*
 * Drives one card tile in the card lists. It fills the tile's texts, icons, rarity stars and
 * limit-break marks from a user card and its master-data card. It also switches between two stat
 * layouts, and shows status captions that also set whether the card button can be tapped. Callers
 * wire click and long-press actions through the Setup overloads or SetUpReturnCardId. Layout
 * changes can be pushed to every listening tile through the "CardInformation_ChangeView" message.
 * Hover shows a second stat panel, except on the gacha result screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BL.MD;
using com.ootii.Messages;
using DG.Tweening;
using System;

namespace BL
{
	public class CardInformation : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
	{
		/// <summary>
		/// Labels a card can carry. SetSprites and SetFreeText show each one as a caption in
		/// mFreeText, and NONE means no caption and a tappable button.
		/// </summary>
		public enum TypeSprite
		{
			NONE,
			BASE,
			LOCK,
			CHOOSING,
			DECKIN,
			CANT_SELECT,
			EXPEDITION,
		}

		/// <summary>
		/// Second badge layer used by SetSprites2, where only REBIRTH shows a child.
		/// </summary>
		public enum Type2Sprite
		{
			NONE,
			REBIRTH
		}

		[SerializeField]
		private ButtonExtention mButton;
		[SerializeField]
		private Image mCardIcon;
		[SerializeField]
		private GameObject mType1;
		[SerializeField]
		private GameObject mType2;
		[SerializeField]
		private GameObject mTypeHp;
		[SerializeField]
		private GameObject mTypeAtk;
		[SerializeField]
		private GameObject mTypeDef;
		[SerializeField]
		private Text mTextLv;
		[SerializeField]
		private Text mTextHP;
		[SerializeField]
		private Text mTextAtk;
		[SerializeField]
		private Text mTextDef;
		[SerializeField]
		private Text mTextCharName;
		[SerializeField]
		private Text mTextTree;
		[SerializeField]
		private GameObject mSprites;
		[SerializeField]
		private GameObject mBase;
		[SerializeField]
		private GameObject mLock;
		[SerializeField]
		private GameObject mChoosing;
		[SerializeField]
		private GameObject SpriteLock;
		[SerializeField]
		private GameObject SpriteMutation;
		[SerializeField]
		private GameObject SpriteVoice;
		/// <summary>
		/// SetInformation indexes both lists from 0 to 3, so each one needs at least four entries.
		/// </summary>
		[SerializeField]
		private List<GameObject> mListRare;
		[SerializeField]
		private List<GameObject> mListLimitBreak;

		/// <summary>
		/// Hover panel that repeats level and stats; OnPointerEnter and OnPointerExit toggle it.
		/// </summary>
		[SerializeField]
		private GameObject mOnMouse;
		[SerializeField]
		private Text mTextLvOnMuse;
		[SerializeField]
		private Text mTextHPOnMuse;
		[SerializeField]
		private Text mTextAtkOnMuse;
		[SerializeField]
		private Text mTextDefOnMuse;
		[SerializeField]
		private GameObject mDeckIn;
		[SerializeField]
		private GameObject mCantSelect;
		[SerializeField]
		private GameObject mFreeText;
		[SerializeField]
		private Text mTextFreeText;

		[SerializeField]
		private GameObject mSprites2;
		[SerializeField]
		private GameObject mRebirth;
		[SerializeField]
		private GameObject mVoice;

		[SerializeField]
		private Image mTypeIcon;
		[SerializeField]
		private List<Sprite> mTypeIconList;

		[SerializeField]
		private GameObject mAllNumber;
		[SerializeField]
		private Text mTextAllNumber;

		[SerializeField]
		private GameObject mSelect;

		/// <summary>
		/// Only SetInformation(UserCard, Card, ...) writes these; the UserFriend overload leaves
		/// them as they were.
		/// </summary>
		private int uniqueId;
		private int characterId;


		public GameObject Choosing
		{
			get
			{
				return mChoosing;
			}
		}

		public GameObject DeckIn
		{
			get
			{
				return mDeckIn;
			}
		}

		public GameObject CantSelect
		{
			get
			{
				return mCantSelect;
			}
		}

		public GameObject FreeText
		{
			get
			{
				return mFreeText;
			}
		}

		public int UniqueId
		{
			get
			{
				return uniqueId;
			}
		}

		public int CharacterId
		{
			get
			{
				return characterId;
			}
		}

		// Use this for initialization
		void Start ()
		{
			// The message data must be the exact name of a CharaViewType as a string, because
			// ChangeView(IMessage) parses it with Enum.Parse.
			MessageDispatcher.AddListener("CardInformation_ChangeView", ChangeView);
		}

		/// <summary>
		/// Adds listeners without removing earlier ones, so calling this twice makes one click run
		/// both actions. The null checks run at click time, so a null action only gives a no-op
		/// listener.
		/// </summary>
		public void Setup(System.Action action, System.Action longAction = null)
		{
			mButton.onClick.AddListener(() =>
				{
					if(action != null){

						action();
					}
				});

			mButton.onLongPress.AddListener(() =>
			{
				if(longAction != null){

					longAction();
				}
			});
		}

		/// <summary>
		/// uniqueId is read when the click happens, not when this is called, so the id from the
		/// latest SetInformation is passed.
		/// </summary>
		public void Setup(System.Action<int> action)
		{
			mButton.onClick.AddListener(() => {
				
				action(this.uniqueId);
			});
		}


		/// <summary>
		/// カード情報をセットアップ
		/// </summary>
		/// <param name="uc">UserCard</param>
		public void SetInformation(UserCard uc, BL.MD.Card cd, QuestDeckSelect.CharaViewType type = QuestDeckSelect.CharaViewType.Type1)
		{
			if(mCardIcon != null){

				// The small card art is picked by master id and the card's evolution; if no sprite
				// is found, the previous sprite stays.
				Sprite sp = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.SMALL, uc.evolution);
				if(sp != null)
				{
					mCardIcon.sprite = sp;
				}
			}
			this.uniqueId = uc.uniqueId;
			this.characterId = cd.characterId;

			mTextLv.text = string.Format("{0}", uc.GetLevel());
			mTextHP.text = string.Format("{0}", uc.GetHp());
			mTextAtk.text = string.Format("{0}", uc.GetAtk());
			mTextDef.text = string.Format("{0}", uc.GetDef());
			mTextCharName.text = cd.name;
			// Progress is treated as a fraction: 0.25 shows as "25%".
			mTextTree.text = string.Format("{0}%", uc.GetTreeProgress() * 100f);

			if(mVoice != null)
			{
				mVoice.SetActive(cd.voice != string.Empty);
			}
			if(mTypeIcon != null)
			{
				// Attribute values start at 1, so attribute 1 picks the first sprite in
				// mTypeIconList.
				mTypeIcon.sprite = mTypeIconList[(int)cd.attribute - 1];
			}
			// Lights the first rarity stars of four: rarity 3 shows indices 0–2 and hides index 3.
			for(int i = 0; i < 4; i++)
			{
				mListRare[i].SetActive( i < cd.rarity);
			}
			// Same pattern for rebirths: rebirthCount 2 shows two marks; 4 or more shows all four.
			for(int i = 0; i < 4; i++)
			{
				mListLimitBreak[i].SetActive( i < uc.rebirthCount);
			}

			mTextLvOnMuse.text = string.Format("{0}", uc.GetLevel());
			mTextHPOnMuse.text = string.Format("{0}", uc.GetHp());
			mTextAtkOnMuse.text = string.Format("{0}", uc.GetAtk());
			mTextDefOnMuse.text = string.Format("{0}", uc.GetDef());
			// Applies the stat layout last, after every text has been filled.
			ChangeView(type);
		}

		public void SetInformation(UserCard uc)
		{
			// Shorthand that looks the master card up by cardId and always uses the Type1 layout.
			BL.MD.Card cd = MasterData.instance.GetCardById(uc.cardId);   
			SetInformation(uc, cd, QuestDeckSelect.CharaViewType.Type1);
		}

		// ボス抑止力用
		public void SetInformation(UserFriend uf)
		{
			// Uses the master card's default HP/ATK/DEF rather than per-card values. Level gets a
			// "Lv:" prefix, and tree progress is shown without the ×100 scaling. Icon, stars, ids
			// and hover texts are not touched.
			BL.MD.Card cd = MasterData.instance.GetCardById(uf.masterCardId);
			mTextLv.text = string.Format("Lv:{0}", uf.cardLevel);
			mTextHP.text = string.Format("{0}", cd.defaultHp);
			mTextAtk.text = string.Format("{0}", cd.defaultAtk);
			mTextDef.text = string.Format("{0}", cd.defaultDef);
			mTextCharName.text = cd.name;
			mTextTree.text = string.Format("{0}%", uf.cardTreeProgress);

			if(mVoice != null)
			{
				mVoice.SetActive(cd.voice != string.Empty);
			}
			if(mTypeIcon != null)
			{
				mTypeIcon.sprite = mTypeIconList[(int)cd.attribute - 1];
			}
		}

		private void ChangeView(IMessage rMessage)
		{
			QuestDeckSelect.CharaViewType type = (QuestDeckSelect.CharaViewType)System.Enum.Parse(typeof(QuestDeckSelect.CharaViewType), (string)rMessage.Data);
			ChangeView(type);
		}

		public void ChangeView(QuestDeckSelect.CharaViewType type)
		{
			// Type1 and Type2 each show their own panel and hide the other panel and the
			// HP/ATK/DEF panels; any other value leaves every panel unchanged.
			switch(type)
			{
			case QuestDeckSelect.CharaViewType.Type1:
				if(mType1 != null){ mType1.SetActive(true); }
				if(mType2 != null){ mType2.SetActive(false); }
				if(mTypeHp != null){ mTypeHp.SetActive(false); }
				if(mTypeAtk != null){ mTypeAtk.SetActive(false); }
				if(mTypeDef != null){ mTypeDef.SetActive(false); }
				break;
			case QuestDeckSelect.CharaViewType.Type2:
				if(mType1 != null){ mType1.SetActive(false); }
				if(mType2 != null){ mType2.SetActive(true); }
				if(mTypeHp != null){ mTypeHp.SetActive(false); }
				if(mTypeAtk != null){ mTypeAtk.SetActive(false); }
				if(mTypeDef != null){ mTypeDef.SetActive(false); }
				break;
			}
		}

		public void SetUpReturnCardId(System.Action<int> action)
		{
			// Replaces every earlier click listener, including ones added by Setup.
			mButton.onClick.RemoveAllListeners();
			mButton.onClick.AddListener(() => {

				int cardId = 0;
				// The card id comes from the GameObject's name: a name of "1234" passes 1234, and
				// a non-numeric name makes the click do nothing.
				if(int.TryParse(this.gameObject.name, out cardId) == false)
				{
					return;
				}

				action(cardId);
			});
		}

		public void SetSprites(TypeSprite typeSprite)
		{
			// Hides every child of mSprites first, then sets the caption and button state for the
			// new label.
			mSprites.SetActiveChildren(false);
			SetActiveSpriteByTypeSprite(typeSprite, true);
		}

		public void SetSprites(TypeSprite oldSprite, TypeSprite newSprite)
		{
			// Both calls write the same caption and button, so the second call decides the result.
			// For example, (LOCK, NONE) ends with the caption hidden and the button interactable.
			SetActiveSpriteByTypeSprite(oldSprite, false);
			SetActiveSpriteByTypeSprite(newSprite, true);
		}

		private void SetActiveSpriteByTypeSprite(TypeSprite oldSprite, bool active)
		{
			// Every label other than NONE, even when hidden, leaves the button non-interactable;
			// SetInteractable restores it.
			mButton.interactable = false;
			mFreeText.SetActive(active);
			switch(oldSprite)
			{
			case TypeSprite.NONE:
				mFreeText.SetActive(false);
				mButton.interactable = true;
				break;
			case TypeSprite.BASE:
				mTextFreeText.text = "ベース";
				break;
			case TypeSprite.LOCK:
				mTextFreeText.text = "ロック";
				break;
			case TypeSprite.CHOOSING:
				mTextFreeText.text = "選択中";
				break;
			case TypeSprite.DECKIN:
				mTextFreeText.text = "編成中";
				break;
			case TypeSprite.CANT_SELECT:
				mTextFreeText.text = "同メンバー不可";
				break;
			case TypeSprite.EXPEDITION:
				mTextFreeText.text = "探索中";
				break;
			}
		
		}

		public void SetFreeText(TypeSprite typeSprite, bool active = true)
		{
			// Same rules as SetActiveSpriteByTypeSprite. With active false, a non-NONE label still
			// writes its text, keeps it hidden and leaves the button non-interactable.
			mButton.interactable = false;
			mFreeText.SetActive(active);
			switch(typeSprite)
			{
			case TypeSprite.NONE:
				mFreeText.SetActive(false);
				mButton.interactable = true;
				break;
			case TypeSprite.BASE:
				mTextFreeText.text = "ベース";
				break;
			case TypeSprite.LOCK:
				mTextFreeText.text = "ロック";
				break;
			case TypeSprite.CHOOSING:
				mTextFreeText.text = "選択中";
				break;
			case TypeSprite.DECKIN:
				mTextFreeText.text = "編成中";
				break;
			case TypeSprite.CANT_SELECT:
				mTextFreeText.text = "同メンバー不可";
				break;
			case TypeSprite.EXPEDITION:
				mTextFreeText.text = "探索中";
				break;
			}
		}

		public void SetSprites2(Type2Sprite typeSprite)
		{
			// Clears the whole second layer; NONE leaves it empty.
			mSprites2.SetActiveChildren(false);
			switch(typeSprite)
			{
			case Type2Sprite.REBIRTH:
				mRebirth.SetActive(true);
				break;
			}
		}

		public void ViewStatusIcon(bool view_lock, bool view_mutation, bool view_voice)
		{
			SpriteLock.SetActive(view_lock);
			SpriteMutation.SetActive(view_mutation);
			SpriteVoice.SetActive(view_voice);

			// Starts an endless fade of the mutation mark after one second; each call replaces the
			// previous tween on the same image.
			var image = SpriteMutation.GetComponent<Image>();
			// Kill can find the earlier tween because SetTarget(image) below registers the image
			// as its target. The tween runs even when view_mutation is false.
			DOTween.Kill(image);
			DOTween.ToAlpha(() => image.color, color => image.color = color, 0f, 2)
				.SetLoops(-1, LoopType.Yoyo)
				.SetDelay(1f)
				.SetTarget(image);
		}

		void OnDestroy()
		{
			if(SpriteMutation != null)
			{
				// The yoyo tween loops forever (-1 loops), so it is killed here with the tile.
				DOTween.Kill(SpriteMutation.GetComponent<Image>());
			}
		}

		public void SetAllNumber(bool isActive, int number = 1)
		{
			mAllNumber.SetActive(isActive);
			// The number is written even when the badge is hidden; it defaults to 1.
			mTextAllNumber.text = number.ToString();
		}

		public void SetInteractable(bool _interactable)
		{
			mButton.interactable = _interactable;
		}

		public void SetSelect(bool isActive)
		{
			mSelect.SetActive(isActive);
		}

		public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
		{

			// On the gacha result screen the hover panel never opens, and OnPointerExit never
			// closes it.
			if (ScreenManager.instance.GetCurrentScreenName() != ScreenName.GachaResult)
			{
				mOnMouse.SetActive(true);

			}
		}

		public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (ScreenManager.instance.GetCurrentScreenName() != ScreenName.GachaResult)
			{
				mOnMouse.SetActive(false);
			}
		}
	}
}
