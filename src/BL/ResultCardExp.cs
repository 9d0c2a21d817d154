/*
 * Animates a card's experience gain on a result screen. Set draws the card's post-battle image,
 * rarity stars and attribute icon, prints the gained amount and starts coExp, which counts
 * experience up one point per frame from the old card's value to the new one. Level text, in-level
 * experience and the slider update each frame, and level thresholds are recomputed whenever a
 * boundary is crossed. SetSkip jumps to the final values on the next frame, and IsEnd lets callers
 * poll for completion.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace BL
{
    public class ResultCardExp : MonoBehaviour
    {
		#region inspector
		[SerializeField]
		private Text mTextGetExp;
		[SerializeField]
		private Image imageCard;
		[SerializeField]
		private Text textLevel;
		[SerializeField]
		private Text textMaxLevel;
		[SerializeField]
		private Text textExp;
		[SerializeField]
		private Text textMaxExp;
		[SerializeField]
		private Slider slider;
		[SerializeField]
		private GameObject Animation;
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
		#endregion

		private bool isSkip = false;
		/// <summary>
		/// Becomes true only inside coExp: when the count reaches its target, the card is at its
		/// level cap, or a skip has been handled.
		/// </summary>
		public bool IsEnd { get { return isEnd; } }
		private bool isEnd = false;

		public void SetSkip(bool _isSkip)
		{
			isSkip = _isSkip;
			Debug.Log("isSkip:"+isSkip);
		}

		public void Set(UserCard oldUserCard, int reward_card_exp)
		{
			// The post-battle card, looked up by the old card's uniqueId; it supplies image,
			// rarity and attribute, while oldUserCard supplies the start of the count.
			var y = Singleton<UserData>.instance.GetCardkById(oldUserCard.uniqueId);

			imageCard.sprite = Utility.AssetBundle.GetSprite(y.cardId,Utility.ItemType.CARD,Utility.CardType.TALL,y.evolution);
		
			//レアリティ表示
			for( int i = 0;i < y.rarity;i++ ) {
				// One star per rarity point; the sprite follows evolution, with index 3 for
				// FRIEND, 2 for SEME and SEME_BEFORE, 1 for UKE and UKE_BEFORE and 0 otherwise, so
				// mListSpriteRare needs at least four entries.
				GameObject mRareIcon = Utility.Instantiate(mRare, mRareParent);
				Image img = mRareIcon.GetComponent<Image>();
				switch(y.evolution) {
				case EVOLUTION.FRIEND:
					img.sprite = mListSpriteRare[3];
					break;
				case EVOLUTION.SEME_BEFORE :
				case EVOLUTION.SEME :
					img.sprite = mListSpriteRare[2];
					break;
				case EVOLUTION.UKE_BEFORE :
				case EVOLUTION.UKE :
					img.sprite = mListSpriteRare[1];
					break;
				case EVOLUTION.NORMAL :
					img.sprite = mListSpriteRare[0];
					break;
				default:
					img.sprite = mListSpriteRare[0];
					break;
				}
			}

			//属性アイコン
			if (mTypeIcon != null) {
				// Attribute values start at 1, so attribute 1 maps to index 0 of mTypeIconList.
				mTypeIcon.sprite = mTypeIconList[(int)y.GetAttribute () - 1];
			}

			mTextGetExp.text = string.Format("{0}", reward_card_exp);
			StartCoroutine(coExp(oldUserCard, y));
		}

		IEnumerator coExp(UserCard oldUserCard, UserCard userCard)
		{
			float oldExp = oldUserCard.exp;

			int endExp = userCard.exp;

			//レベル
			int maxLevel = userCard.GetMaxLevel();
			textMaxLevel.text = string.Format("{0}", maxLevel);

			int viewLevel = oldUserCard.GetLevel();
			textLevel.text = string.Format("{0}", viewLevel);


			//次の経験値
			int nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(oldUserCard.level, oldUserCard.GetRarity());
			int nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel + 1, oldUserCard.GetRarity());

			// 残り経験値
			int ans = nextexp - oldUserCard.exp;
			// ans is the number of points left before the next boundary, never below 0.
			if (ans < 0)
			{
				ans = 0;
			}

			//経験値
			textExp.text = string.Format("{0}", oldUserCard.exp - nowExp);
			textMaxExp.text = string.Format("{0}", nextexp - nowExp);
			// A card already at its level cap just gets a full slider and zero texts.
			if (maxLevel == viewLevel)
			{
				slider.value = 1f;
				textExp.text = string.Format("{0}", 0);
				textMaxExp.text = string.Format("{0}", 0);
				isEnd = true;
				yield break;
			}
			while (true)
			{
				//スキップ処理
				if (isSkip)
				{
					// On skip, level and thresholds are taken straight from the final exp and the
					// loop ends without further frames.
					viewLevel = userCard.GetLevel(endExp);
					textLevel.text = string.Format("{0}", viewLevel);
					nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel, oldUserCard.GetRarity());
					nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel + 1, oldUserCard.GetRarity());
					if(maxLevel==viewLevel ){
						slider.value = 1f;
						textExp.text = string.Format("{0}", 0);
						textMaxExp.text = string.Format("{0}", 0);
						isEnd = true;
						break;
					}
					ans = nextexp - (int)oldExp;
					if (ans < 0)
					{
						ans = 0;
					}
					textExp.text = string.Format("{0}", endExp - nowExp);
					textMaxExp.text = string.Format("{0}", nextexp - nowExp);
					isEnd = true;
					break;
				}

				// One point per frame. Example: thresholds 100/150, exp 120 going to 170: after 30
				// frames ans reaches 0, the level is recomputed at 150, thresholds move to the
				// next pair (say 150/210), ans becomes 60, and counting stops at 170 showing
				// 20/60.
				oldExp++;
				ans = ans - 1;
				textExp.text = string.Format("{0}", (int)oldExp - nowExp);
				textMaxExp.text = string.Format("{0}", nextexp - nowExp);
				slider.value = ((int)oldExp - nowExp) / (float)(nextexp - nowExp);

				if (ans==0)
				{
					viewLevel = oldUserCard.GetLevel((int)oldExp);
					textLevel.text = string.Format("{0}", viewLevel);
					nowExp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel, oldUserCard.GetRarity());
					nextexp = Singleton<MasterData>.instance.GetCardExpByLevel(viewLevel + 1, oldUserCard.GetRarity());
					if(maxLevel==viewLevel ){
						slider.value = 1f;
						textExp.text = string.Format("{0}", 0);
						textMaxExp.text = string.Format("{0}", 0);
						isEnd = true;

						break;
					}
					ans = nextexp - (int)oldExp;
					if (ans < 0)
					{
						ans = 0;
					}
					textExp.text = string.Format("{0}", (int)oldExp - nowExp);
					textMaxExp.text = string.Format("{0}", nextexp - nowExp);
				}
				// Stops once the counter reaches the new card's exp, leaving the final in-level
				// values on screen.
				if (oldExp >= endExp)
				{
					textExp.text = string.Format("{0}", endExp - nowExp);
					textMaxExp.text = string.Format("{0}", nextexp - nowExp);
					slider.value = (oldExp - nowExp) / (nextexp - nowExp);
					isEnd = true;
					break;
				}
				// Yielding 0 waits one frame, so gaining N points takes about N frames.
				yield return 0;
			}
		}
	}
}
