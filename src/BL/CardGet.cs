/*
 * Fills a card reveal panel with the card's name, large sprite, rarity icons and a status line,
 * and plays the reveal sound and the character's voice. Each SetInfromaiton variant is a coroutine
 * that reads the card from MasterData, the owned copies from UserData and gacha and limit-break
 * tables from OtherData. For rarity 4 and up, GetBranchDestination first fills limitbreaklist, and
 * the status-line branches then read it. Update watches a child image's alpha so it can start a
 * voice once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class CardGet : MonoBehaviour
	{
		private void Awake()
		{
			// The sound effect plays on wake only on the home present screen; on the gacha result
			// screen it is played from SetInfromaiton instead.
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
			{
				SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_a, 0f, false);
				Debug.Log("単発ＳＥ プレゼント");
			}
		}

		/// <summary>
		/// Stops the card voice when the reveal closes.
		/// </summary>
		private void OnDestroy()
		{
			SoundManager.instance.stopVoice();
			Debug.Log("stopVoice");
		}

		private void Update()
		{
			// ii is a latch: once set, every later frame returns at once, so the voice starts at
			// most once per instance.
			if (this.ii)
			{
				return;
			}
			// The prefab needs a child named Flash_02 with an Image, because the lookup runs every
			// frame until the latch is set.
			Image component = base.transform.Find("Flash_02").GetComponent<Image>();
			// With voicestart at 0.8, a flash alpha of 0.85 starts the voice, while 0.5 keeps
			// polling.
			if (this.voicestart <= component.color.a && this.voice != null)
			{
				Debug.Log("キャラボイス");
				// The latch is set before the character's voice setting is checked, so a character
				// with voice turned off also stops the polling.
				this.ii = true;
				if (Singleton<UserData>.instance.GetCharacterByCharacterId(this.characterId).voice)
				{
					SoundManager.instance.playVoiceByAssetBundlep(this.voice, 0f, false);
				}
			}
		}

		/// <summary>
		/// The caller must run this through StartCoroutine. Passing opense as false skips the sound
		/// effect.
		/// </summary>
		public IEnumerator SetInfromaiton(MD.GachaResult uc, bool opense = true)
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById(uc.cardId);
			if (opense && SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
			{
				SoundManager.instance.playSeByAssetBundlep(AB_SE.GACHA_a, 0f, false);
				Debug.Log("単発ＳＥ");
			}
			this.cardinfo.text = "新規獲得 113";
			int resultcard0 = 0;
			// When rebirth is 4 or more, only the info text set above changes, and the coroutine
			// just yields once.
			if (uc.rebirth < 4)
			{
				// The loop keeps the last matching index. If no copy matches, resultcard0 stays 0
				// and the card at index 0 is read below.
				for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
				{
					if (Singleton<UserData>.instance.userCards[i].cardId == card.id)
					{
						resultcard0 = i;
					}
				}
				int before = 0;
				bool f = false;
				// The f flag lets only the first gachalimitbreak entry for this card write the
				// text.
				foreach (MD.GachaResult gachaResult in Singleton<OtherData>.instance.gachalimitbreak)
				{
					if (!f && gachaResult.cardId == card.id)
					{
						before = gachaResult.material;
						f = true;
						// Example: a max level of 80 at the current rebirth count with material 2
						// gives 80 - 2 * 5 = 70.
						int num = Singleton<UserData>.instance.userCards[resultcard0].GetMaxLevelByRebirthCount(Singleton<UserData>.instance.userCards[resultcard0].rebirthCount) - before * 5;
						this.cardinfo.text = string.Format("{0}", "/ 限" + num.ToString() + " 結果" + Singleton<UserData>.instance.userCards[resultcard0].GetMaxLevel().ToString());
					}
				}
				this.cardname.text = string.Format("{0}", card.name);
				if (card.rarity < 4)
				{
					this.LimitBreakItem(card.id);
				}
				if (4 <= card.rarity)
				{
					this.GetBranchDestination(card.id);
					// The rebirth threshold comes from maxribirth, indexed by the first owned
					// copy's rarity minus one.
					int rebirth = Singleton<OtherData>.instance.maxribirth[this.limitbreaklist[0].GetRarity() - 1].rebirth;
					// The branches are checked in order: both copies at the threshold, only the
					// first, only the second, and otherwise the fallback text, which also covers
					// fewer than two copies.
					if (2 <= this.limitbreaklist.Count && rebirth <= this.limitbreaklist[0].rebirthCount && rebirth <= this.limitbreaklist[1].rebirthCount)
					{
						this.LimitBreakItem(card.id);
						this.cardinfo.text += "レア４\u3000両方上限 CardGet.cs 123";
					}
					else if (2 <= this.limitbreaklist.Count && rebirth <= this.limitbreaklist[0].rebirthCount)
					{
						// This shows the second copy's max level now and after one more rebirth.
						int maxLevelByRebirthCount = this.limitbreaklist[1].GetMaxLevelByRebirthCount(this.limitbreaklist[1].rebirthCount);
						int maxLevelByRebirthCount2 = this.limitbreaklist[1].GetMaxLevelByRebirthCount(this.limitbreaklist[1].rebirthCount + 1);
						this.cardinfo.text = string.Format("{0}", "限" + maxLevelByRebirthCount.ToString() + " 結果" + maxLevelByRebirthCount2.ToString());
						Text text = this.cardinfo;
						text.text += string.Format("{0}", " 自動0");
					}
					else if (2 <= this.limitbreaklist.Count && rebirth <= this.limitbreaklist[1].rebirthCount)
					{
						// This reads the second copy's level table with the first copy's rebirth
						// count.
						int maxLevelByRebirthCount3 = this.limitbreaklist[1].GetMaxLevelByRebirthCount(this.limitbreaklist[0].rebirthCount);
						int maxLevelByRebirthCount4 = this.limitbreaklist[1].GetMaxLevelByRebirthCount(this.limitbreaklist[0].rebirthCount + 1);
						this.cardinfo.text = string.Format("{0}", "限" + maxLevelByRebirthCount3.ToString() + " 結果" + maxLevelByRebirthCount4.ToString());
						Text text = this.cardinfo;
						text.text += string.Format("{0}", " 自動1");
					}
					else
					{
						this.cardinfo.text = "限界突破\n可能0";
					}
				}
				string assetBundleName = Utility.AssetBundle.GetAssetBundleName(card.id, Utility.CardType.LARGE, EVOLUTION.NORMAL);
				// The rarity icons are set only after the sprite coroutine finishes.
				yield return base.StartCoroutine(Utility.AssetBundle.coSetSprite(this.cardimg, card.id, Utility.CardType.LARGE, EVOLUTION.NORMAL));
				this.SetViewRare(card.rarity);
			}
			yield return null;
		}

		/// <summary>
		/// Clears the list, then adds every owned copy with this card id in userCards order, so
		/// earlier results never remain.
		/// </summary>
		public void GetBranchDestination(int id)
		{
			this.limitbreaklist.Clear();
			for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
			{
				if (Singleton<UserData>.instance.userCards[i].cardId == id)
				{
					this.limitbreaklist.Add(Singleton<UserData>.instance.userCards[i]);
				}
			}
		}

		/// <summary>
		/// Does nothing unless the id is in gachastock; at most one search follows.
		/// </summary>
		public void Stock(int id)
		{
			for (int i = 0; i < Singleton<OtherData>.instance.gachastock.Count; i++)
			{
				if (Singleton<OtherData>.instance.gachastock[i] == id)
				{
					this.SearchStockCard(Singleton<OtherData>.instance.gachastock[i]);
					return;
				}
			}
		}

		private void SearchStockCard(int id)
		{
			for (int i = 0; i < Singleton<UserData>.instance.userCards.Count - 1; i++)
			{
				if (Singleton<UserData>.instance.userCards[i].cardId == id)
				{
					// A dialog opens only when the looked-up card's uniqueId matches the list
					// entry. The break limits this to one LimitBreakDialog, placed under
					// DialogBase and named after the index.
					UserCard cardkById = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
					if (Singleton<UserData>.instance.userCards[i].uniqueId == cardkById.uniqueId)
					{
						Debug.Log(Singleton<UserData>.instance.userCards[i].cardId + " /" + id);
						GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.limitbreak);
						gameObject.name = i.ToString();
						gameObject.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);
						gameObject.GetComponent<LimitBreakDialog>().Setup2(cardkById);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stops at the first entry for card n. Each item overwrites the coin text, so the last
		/// item's count is what shows.
		/// </summary>
		private void LimitBreakItem(int n)
		{
			for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
			{
				if (Singleton<OtherData>.instance.limitBreakItemCard[i].card_id == n)
				{
					for (int j = 0; j < Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData.Count; j++)
					{
						this.cardinfo.text = string.Format("コイン {0}", Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j].count);
						// Each item of this card is pushed into the same exchange widget,
						// so the last one set is what stays shown.
						this.exchangeitem.GetComponent<LimitBreakItem>().SetInformaiton(Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j]);
					}
					return;
				}
			}
		}

		/// <summary>
		/// This overload plays the card's own voice directly through coPlayVoice and does not go
		/// through the alpha trigger in Update.
		/// </summary>
		public IEnumerator SetInfromaiton(int id)
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById(id);
			Debug.Log("ぼいす----" + card.voice);
			this.cardname.text = string.Format("{0}", card.name);
			UserData ud = Singleton<UserData>.instance;
			UserCard uc = ud.GetCardkById(id);
			this.cardname.text = string.Format("{0}", card.name);
			yield return base.StartCoroutine(Utility.AssetBundle.coSetSprite(this.cardimg, card.id, Utility.CardType.LARGE, EVOLUTION.NORMAL));
			// A card with an empty voice name only gets its rarity set; otherwise the current
			// voice is stopped before the new one is loaded.
			if (card.voice != string.Empty)
			{
				SoundManager.StopVoice();
				yield return base.StartCoroutine(this.coPlayVoice(card.voice, card.characterId));
			}
			this.SetViewRare(card.rarity);
			yield return null;
		}

		/// <summary>
		/// Waits for the voice asset bundle to download. The callback then plays it only if the
		/// character's voice setting is on.
		/// </summary>
		private IEnumerator coPlayVoice(string voice, int characterId)
		{
			yield return base.StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coAssetBundleDownload(voice, delegate()
			{
				if (Singleton<UserData>.instance.GetCharacterByCharacterId(characterId).voice)
				{
					SoundManager.instance.playVoiceByAssetBundlep(voice, 0f, false);
				}
			}));
			yield break;
		}

		private void SetViewRare(int rare)
		{
			foreach (Image image in this.rares)
			{
				image.enabled = false;
			}
			for (int i = 0; i < this.rares.Count; i++)
			{
				// Enables the first rare icons. With 5 icons and rare 3, icons 0 to 2 show and 3
				// and 4 hide; rare 0 or less hides all.
				this.rares[i].enabled = ((i >= rare) ? false : true);
			}
		}

		private void SetCardImg(int getcard)
		{
			foreach (Sprite sprite in this.cardimgs)
			{
				// Matches sprite names against the id as text, so 1203 matches a sprite named
				// "1203". No match leaves the image unchanged.
				if (sprite.name == getcard.ToString())
				{
					this.cardimg.sprite = sprite;
					return;
				}
			}
		}

		/// <summary>
		/// Unlike the gacha overload, an unowned card (resultcard0 still -1) skips everything but
		/// the info text, and the threshold is a fixed 4 instead of the maxribirth value.
		/// </summary>
		public IEnumerator SetInfromaiton22(int id)
		{
			MD.Card card = Singleton<MasterData>.instance.GetCardById(id);
			this.cardinfo.text = "新規獲得 113";
			int resultcard0 = -1;
			for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
			{
				if (Singleton<UserData>.instance.userCards[i].cardId == card.id)
				{
					resultcard0 = i;
				}
			}
			if (resultcard0 != -1)
			{
				int before = 0;
				bool f = false;
				foreach (MD.GachaResult gachaResult in Singleton<OtherData>.instance.gachalimitbreak)
				{
					if (!f && gachaResult.cardId == card.id)
					{
						before = gachaResult.material;
						f = true;
						int num = Singleton<UserData>.instance.userCards[resultcard0].GetMaxLevelByRebirthCount(Singleton<UserData>.instance.userCards[resultcard0].rebirthCount) - before * 5;
						this.cardinfo.text = string.Format("{0}", "/ 限" + num.ToString() + " 結果" + Singleton<UserData>.instance.userCards[resultcard0].GetMaxLevel().ToString());
					}
				}
				this.cardname.text = string.Format("{0}", card.name);
				if (card.rarity < 4)
				{
					this.LimitBreakItem(card.id);
				}
				if (4 <= card.rarity)
				{
					this.GetBranchDestination(card.id);
					int num2 = 4;
					// With fewer than two copies no branch runs, and the text from above stays.
					if (2 <= this.limitbreaklist.Count)
					{
						if (num2 <= this.limitbreaklist[0].rebirthCount && num2 <= this.limitbreaklist[1].rebirthCount)
						{
							this.LimitBreakItem(card.id);
							this.cardinfo.text += "レア４\u3000両方上限 CardGet.cs 123";
						}
						else if (num2 <= this.limitbreaklist[0].rebirthCount)
						{
							int maxLevelByRebirthCount = this.limitbreaklist[1].GetMaxLevelByRebirthCount(this.limitbreaklist[1].rebirthCount);
							int maxLevelByRebirthCount2 = this.limitbreaklist[1].GetMaxLevelByRebirthCount(this.limitbreaklist[1].rebirthCount + 1);
							this.cardinfo.text = string.Format("{0}", "限" + maxLevelByRebirthCount.ToString() + " 結果" + maxLevelByRebirthCount2.ToString());
							Text text = this.cardinfo;
							text.text += string.Format("{0}", " 自動00");
						}
						else if (num2 <= this.limitbreaklist[1].rebirthCount)
						{
							// Here the only-second-reached branch uses the first copy's own table
							// and count.
							int maxLevelByRebirthCount3 = this.limitbreaklist[0].GetMaxLevelByRebirthCount(this.limitbreaklist[0].rebirthCount);
							int maxLevelByRebirthCount4 = this.limitbreaklist[0].GetMaxLevelByRebirthCount(this.limitbreaklist[0].rebirthCount + 1);
							this.cardinfo.text = string.Format("{0}", "限" + maxLevelByRebirthCount3.ToString() + " 結果" + maxLevelByRebirthCount4.ToString());
							Text text = this.cardinfo;
							text.text += string.Format("{0}", " 自動11");
						}
						else
						{
							this.cardinfo.text = "限界突破\n可能00";
						}
					}
				}
				yield return base.StartCoroutine(Utility.AssetBundle.coSetSprite(this.cardimg, card.id, Utility.CardType.LARGE, EVOLUTION.NORMAL));
				this.SetViewRare(card.rarity);
			}
			yield return null;
		}

		[SerializeField]
		private Text cardname;

		[SerializeField]
		private Text cardinfo;

		[SerializeField]
		private Image cardimg;

		[SerializeField]
		private List<Image> rares = new List<Image>();

		[SerializeField]
		private List<Sprite> cardimgs = new List<Sprite>();

		private string voice;

		private int characterId;

		/// <summary>
		/// This is the alpha that Flash_02 must reach before Update starts the voice.
		/// </summary>
		private float voicestart = 0.8f;

		[SerializeField]
		private GameObject exchangeitem;

		private bool ii;

		/// <summary>
		/// This list is public, and each GetBranchDestination call replaces its contents.
		/// </summary>
		public List<UserCard> limitbreaklist = new List<UserCard>();

		/// <summary>
		/// A prefab that SearchStockCard instantiates for each limit-break dialog.
		/// </summary>
		[SerializeField]
		private GameObject limitbreak;
	}
}
