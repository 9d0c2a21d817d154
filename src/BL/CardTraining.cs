/*
 * Displays one card in a training-style list. SetInformation fills the card art, level text,
 * attribute icon, tree-progress percentage, rarity marks and limit-break markers from a UserCard
 * and its master record. It also stores the card's unique and character ids, which the properties
 * expose and which the Action<int> Setup passes on click. Setup wires the button's click and
 * long-press to callbacks. Each call to Setup adds listeners on top of earlier ones.
 */
using com.ootii.Messages;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace BL
{
	public class CardTraining : MonoBehaviour
	{
		[SerializeField]
		private ButtonExtention mButton;

		[SerializeField]
		private Image mCardIcon;

		[SerializeField]
		private Text mTextLv;

		[SerializeField]
		private GameObject mRare;

		[SerializeField]
		private Transform mRareParent;

		[SerializeField]
		private List<Sprite> mListSpriteRare;

		[SerializeField]
		private Image mTypeIcon;

		[SerializeField]
		private List<Sprite> mTypeIconList;

		[SerializeField]
		private CanvasGroup mTokkouCanvasGroup;

		[SerializeField]
		private Text mTextTokkou;

		[SerializeField]
		private Text mTextTree;

		[SerializeField]
		private List<GameObject> mListLimitBreak;

		[SerializeField]
		private GameObject mSelect;

		private int uniqueId;

		private int characterId;

		public int UniqueId
		{
			get
			{
				return this.uniqueId;
			}
		}

		public int CharacterId
		{
			get
			{
				return this.characterId;
			}
		}

		/// <summary>
		/// Null callbacks are allowed, because each delegate checks its callback when the button
		/// fires rather than here.
		/// </summary>
		public void Setup(Action action, Action longAction = null)
		{
			this.mButton.onClick.AddListener(delegate()
			{
				if (action != null)
				{
					action();
				}
			});
			this.mButton.onLongPress.AddListener(delegate()
			{
				if (longAction != null)
				{
					longAction();
				}
			});
		}

		/// <summary>
		/// The id is read when the click fires, not when Setup runs, so the handler passes whatever
		/// SetInformation last stored. The action itself is not null-checked.
		/// </summary>
		public void Setup(Action<int> action)
		{
			this.mButton.onClick.AddListener(delegate()
			{
				action(this.uniqueId);
			});
		}

		public void SetInformation(UserCard uc, BL.MD.Card cd)
		{
			if (this.mCardIcon != null)
			{
				// The sprite is chosen by card id and evolution. If the lookup returns null, the
				// icon keeps its previous sprite.
				Sprite sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.MIDDLE, uc.evolution);
				if (sprite != null)
				{
					this.mCardIcon.sprite = sprite;
				}
			}
			this.uniqueId = uc.uniqueId;
			this.characterId = cd.characterId;
			// For example, level 30 with a rebirth-count cap of 50 shows "Lv30/50".
			this.mTextLv.text = string.Format("Lv{0}/{1}", uc.GetLevel(), uc.GetMaxLevelByRebirthCount(uc.rebirthCount));
			if (this.mTypeIcon != null)
			{
				// Attribute values start at 1, so attribute 1 uses list index 0.
				this.mTypeIcon.sprite = this.mTypeIconList[(int)cd.attribute - 1];
			}
			// Progress is truncated, not rounded: 0.456 becomes 45 and shows "45%".
			this.mTextTree.text = string.Format("{0}%", (int)(uc.GetTreeProgress() * 100f));
			// One mark is instantiated under mRareParent for each rarity point. The marks from
			// earlier calls are left in place.
			for (int i = 0; i < cd.rarity; i++)
			{
				Image component = Utility.Instantiate(this.mRare, this.mRareParent, true, string.Empty).GetComponent<Image>();
				// Evolution picks the mark sprite: FRIEND uses index 3, either SEME value uses 2,
				// either UKE value uses 1, and NORMAL or anything else uses 0.
				switch (uc.evolution)
				{
				case EVOLUTION.FRIEND:
					component.sprite = this.mListSpriteRare[3];
					break;
				case EVOLUTION.SEME_BEFORE:
				case EVOLUTION.SEME:
					component.sprite = this.mListSpriteRare[2];
					break;
				case EVOLUTION.UKE_BEFORE:
				case EVOLUTION.UKE:
					component.sprite = this.mListSpriteRare[1];
					break;
				case EVOLUTION.NORMAL:
					component.sprite = this.mListSpriteRare[0];
					break;
				default:
					component.sprite = this.mListSpriteRare[0];
					break;
				}
			}
			// Four markers are always visited, so the list needs at least four entries. With
			// rebirthCount 2, markers 0 and 1 are shown and markers 2 and 3 are hidden.
			for (int j = 0; j < 4; j++)
			{
				this.mListLimitBreak[j].SetActive(j < uc.rebirthCount);
			}
		}

		public void SetInformation(UserCard uc)
		{
			// Looks up the master card by the user card's cardId, then delegates to the
			// two-argument overload.
			BL.MD.Card cardById = Singleton<MasterData>.instance.GetCardById(uc.cardId);
			this.SetInformation(uc, cardById);
		}

		public void SetInteractable(bool _interactable)
		{
			this.mButton.SetInteractable(_interactable);
		}

		public void SetSelect(bool isActive)
		{
			this.mSelect.SetActive(isActive);
		}
	}
}
