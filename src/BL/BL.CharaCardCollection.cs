/*
 * Shows one character's cards as a horizontally scrolling album. On start it reads the character
 * type id from PlayerPrefs and collects the large-image asset bundle names for every owned card
 * variant that is not yet downloaded. It downloads that list and, only in the completion callback,
 * builds one list item per card from the prefab for its rarity. Each slot's button opens a card
 * detail dialog for that card and evolution. The count field, set while building, drives the step
 * size of the left and right scroll buttons.
 */
namespace BL
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class CharaCardCollection : ScreenBase
	{
		/// <summary>
		/// マスターカード詳細プレハブ
		/// </summary>
		[SerializeField]
		private GameObject mMasterCardDetail;

		/// <summary>
		/// キャラPrefab
		/// </summary>
		[SerializeField]
		private GameObject mChara;

		/// <summary>
		/// キャラ一覧親オブジェクト
		/// </summary>
		[SerializeField]
		private Transform mContents;

		/// <summary>
		/// カード（レア1）プレハブ
		/// </summary>
		[SerializeField]
		private GameObject mRare1;

		/// <summary>
		/// カード（レア2）プレハブ
		/// </summary>
		[SerializeField]
		private GameObject mRare2;

		/// <summary>
		/// カード（レア3）プレハブ
		/// </summary>
		[SerializeField]
		private GameObject mRare3;

		/// <summary>
		/// カード（レア4）プレハブ
		/// </summary>
		[SerializeField]
		private GameObject mRare4;

		/// <summary>
		/// スクロールレクト
		/// </summary>
		[SerializeField]
		private ScrollRect mScrollRect;

		/// <summary>
		/// リストのカード枚数
		/// </summary>
		int count = 0;

		/// <summary>
		/// Sets up the side menu, whose back action returns to the previous screen, then starts the
		/// list build. The coroutine ends at once, so the cards appear later, when the downloads
		/// started in ViewCardList complete.
		/// </summary>
		protected override IEnumerator ScreenStart()
		{
			var scenename = "アルバム";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, scenename, () => { ScreenManager.instance.Back(); }); // サイドメニュー設定

			// The id is passed through PlayerPrefs, so the screen that opens this one must write
			// it first; if the key is missing, the list for type 1 is shown.
			var charaTypeId = PlayerPrefs.GetInt(Define.PLAYERPREFS_CHARA_DETAIL_ID, 1);
			this.ViewCardList(charaTypeId);

			yield break;
		}

		/// <summary>
		/// キャラカード一覧を表示
		/// </summary>
		/// <param name="charaTypeId">Chara type identifier.</param>
		private void ViewCardList(int charaTypeId) {
			
			var cdList = MasterData.instance.GetCardsByCharaTypeId(charaTypeId);

			// Removes items from any earlier build, so calling this again does not stack duplicate
			// items.
			this.mContents.DestroyChildren();


			// Holds only bundle names that still need downloading; cards the player owns none of
			// are skipped, because they are drawn without art.
			var baseList = new List<string>();

			foreach (var cd in cdList)
			{
				// A variant's bundle is queued only when the base card is owned, so an evolved
				// form whose base count is zero gets no download here.
				if (UserData.instance.GetCountCardByCardId(cd.id) > 0)
				{
					{
						var asset = Utility.AssetBundle.GetAssetBundleName(cd.id, Utility.CardType.LARGE);
						// ダウンロード済かどうか
						if (!AssetBundleManger.instance.IsAlreadyDownload(asset))
						{
							baseList.Add(asset);
						}
					}

					// Rarity 2 and 3 cards have one evolved form, taken from master data, while
					// rarity 4 has two forms, SEME and UKE, each checked and queued on its own;
					// rarity 1 has no extra art.
					switch ((RARE)cd.rarity)
					{
						case RARE.R2:
						case RARE.R3:
							if (UserData.instance.GetCountEvolutionCardByCardId(cd.id) > 0)
							{
								var evo = MasterData.instance.GetEvolutionById(cd.id);
								var asset = Utility.AssetBundle.GetAssetBundleName(cd.id, Utility.CardType.LARGE, evo);
								// ダウンロード済かどうか
								if (!AssetBundleManger.instance.IsAlreadyDownload(asset))
								{
									baseList.Add(asset);
								}
							}

							break;
						case RARE.R4:
							if (UserData.instance.GetCountCardByCardIdAndEvolution(cd.id, EVOLUTION.SEME) > 0)
							{
								var asset = Utility.AssetBundle.GetAssetBundleName(cd.id, Utility.CardType.LARGE, EVOLUTION.SEME);
								// ダウンロード済かどうか
								if (!AssetBundleManger.instance.IsAlreadyDownload(asset))
								{
									baseList.Add(asset);
								}
							}

							if (UserData.instance.GetCountCardByCardIdAndEvolution(cd.id, EVOLUTION.UKE) > 0)
							{
								var asset = Utility.AssetBundle.GetAssetBundleName(cd.id, Utility.CardType.LARGE, EVOLUTION.UKE);
								// ダウンロード済かどうか
								if (!AssetBundleManger.instance.IsAlreadyDownload(asset))
								{
									baseList.Add(asset);
								}
							}

							break;
					}

				}

			}

			// The list is built only after the download coroutine calls back, so the sprites
			// requested in SetCard come from bundles fetched here.
			StartCoroutine(AssetBundleManger.instance.coListAssetBundleDownload(baseList,
				() =>
				{
					this.SetCard(cdList);
				}));

			return;
		}

		/// <summary>
		/// Builds one item per card, named by its card id, under mContents and fills its slots.
		/// Count is reset first so a rebuild does not add to the old total; it then goes up by 1
		/// for each rarity 1 to 3 card and by 2 for each rarity 4 card. Cards with a rarity outside
		/// 1 to 4 get no item.
		/// </summary>
		private void SetCard(List<MD.Card> cdList)
		{
			count = 0;
			foreach (var cd in cdList)
			{
				switch ((RARE)cd.rarity)
				{
					case RARE.R1:
						{
							count++;
							var item = Utility.Instantiate(this.mRare1, this.mContents, true, string.Format("{0}", cd.id));
							// An unowned slot keeps its prefab image, has its button disabled and
							// shows the ImageNo overlay instead.
							var haveCard = UserData.instance.GetCountCardByCardId(cd.id) > 0;
							var _button = item.transform.Find("Mask1/Card1").GetComponent<Button>();
							_button.interactable = haveCard;
							// cd is the foreach variable, which C# captures fresh on each
							// iteration, so each button opens its own card.
							_button.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, EVOLUTION.NORMAL); });
							item.transform.Find("Mask1/ImageNo").gameObject.SetActive(!haveCard);

							if (haveCard)
							{
								item.transform.Find("Mask1/Card1").gameObject.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD);
							}
						}
						break;
					case RARE.R2:
						{
							count++;
							var item = Utility.Instantiate(this.mRare2, this.mContents, true, string.Format("{0}", cd.id));
							var haveCard = UserData.instance.GetCountCardByCardId(cd.id) > 0;
							// Ownership of the evolved form is checked apart from the base card,
							// so the two slots can differ; for example, base owned and evolved not
							// owned gives an active first button and a disabled second one with
							// its overlay shown.
							var haveEvolutionCard = UserData.instance.GetCountEvolutionCardByCardId(cd.id) > 0;
							var _button1 = item.transform.Find("Mask1/Card1").GetComponent<Button>();
							_button1.interactable = haveCard;
							_button1.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, EVOLUTION.NORMAL); });
							item.transform.Find("Mask1/ImageNo").gameObject.SetActive(!haveCard);

							if (haveCard)
							{
								item.transform.Find("Mask1/Card1").gameObject.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD);
							}

							var _button2 = item.transform.Find("Mask2/Card2").GetComponent<Button>();
							_button2.interactable = haveEvolutionCard;
							// The second slot's evolution is read from master data per card, and
							// the same value picks both the sprite and the form that the detail
							// dialog opens.
							var ev = MasterData.instance.GetEvolutionById(cd.id);
							_button2.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, ev); });
							item.transform.Find("Mask2/ImageNo").gameObject.SetActive(!haveEvolutionCard);

							if (haveEvolutionCard)
							{
								var sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, ev);
								item.transform.Find("Mask2/Card2").gameObject.GetComponent<Image>().sprite = sprite;
							}
						}
						break;
					// Same layout and logic as rarity 2, only with the rarity 3 prefab.
					case RARE.R3:
						{
							count++;
							var item = Utility.Instantiate(this.mRare3, this.mContents, true, string.Format("{0}", cd.id));
							var haveCard = UserData.instance.GetCountCardByCardId(cd.id) > 0;
							var haveEvolutionCard = UserData.instance.GetCountEvolutionCardByCardId(cd.id) > 0;
							var _button1 = item.transform.Find("Mask1/Card1").GetComponent<Button>();
							_button1.interactable = haveCard;
							_button1.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, EVOLUTION.NORMAL); });
							item.transform.Find("Mask1/ImageNo").gameObject.SetActive(!haveCard);

							if (haveCard)
							{
								item.transform.Find("Mask1/Card1").gameObject.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD);
							}

							var _button2 = item.transform.Find("Mask2/Card2").GetComponent<Button>();
							_button2.interactable = haveEvolutionCard;
							var ev = MasterData.instance.GetEvolutionById(cd.id);
							_button2.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, ev); });
							item.transform.Find("Mask2/ImageNo").gameObject.SetActive(!haveEvolutionCard);

							if (haveEvolutionCard)
							{
								var sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, ev);
								item.transform.Find("Mask2/Card2").gameObject.GetComponent<Image>().sprite = sprite;
							}
						}
						break;
					case RARE.R4:
						{
							// Rarity 4 counts as two scroll steps, so a list of one R1 card and
							// one R4 card gives count 3, and each arrow press moves a third of the
							// scroll range.
							count += 2;
							var item = Utility.Instantiate(this.mRare4, this.mContents, true, string.Format("{0}", cd.id));
							var haveCard = UserData.instance.GetCountCardByCardId(cd.id) > 0;
							// The second and third slots are fixed to SEME and UKE instead of
							// being read from master data, and each has its own ownership check.
							var haveSemeCard = UserData.instance.GetCountCardByCardIdAndEvolution(cd.id, EVOLUTION.SEME) > 0;
							var haveUkeCard = UserData.instance.GetCountCardByCardIdAndEvolution(cd.id, EVOLUTION.UKE) > 0;
							var _button1 = item.transform.Find("Mask1/Card1").GetComponent<Button>();
							_button1.interactable = haveCard;
							_button1.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, EVOLUTION.NORMAL); });
							item.transform.Find("Mask1/ImageNo").gameObject.SetActive(!haveCard);

							if (haveCard)
							{
								item.transform.Find("Mask1/Card1").gameObject.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD);
							}

							var _button2 = item.transform.Find("Mask2/Card2").GetComponent<Button>();
							_button2.interactable = haveSemeCard;
							_button2.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, EVOLUTION.SEME); });
							item.transform.Find("Mask2/ImageNo").gameObject.SetActive(!haveSemeCard);

							if (haveSemeCard)
							{
								item.transform.Find("Mask2/Card2").gameObject.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, EVOLUTION.SEME);
							}

							var _button3 = item.transform.Find("Mask3/Card3").GetComponent<Button>();
							_button3.interactable = haveUkeCard;
							_button3.onClick.AddListener(() => { this.ViewMasterCardDetail(cd.id, EVOLUTION.UKE); });
							item.transform.Find("Mask3/ImageNo").gameObject.SetActive(!haveUkeCard);

							if (haveUkeCard)
							{
								item.transform.Find("Mask3/Card3").gameObject.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(cd.id, Utility.ItemType.CARD, Utility.CardType.LARGE, EVOLUTION.UKE);
							}

						}
						break;
				}
			}
		}

		/// <summary>
		/// マスターカード詳細を表示
		/// </summary>
		/// <param name="id">Card identifier.</param>
		/// <param name="evolution">Evolution.</param>
		public void ViewMasterCardDetail(int id, EVOLUTION evolution)
		{
			// The dialog is parented to the screen manager's front layer, so it draws over this
			// list; it runs its own open animation and destroys itself when closed.
			var dialog = Utility.Instantiate(mMasterCardDetail, ScreenManager.instance.GetFront().gameObject.transform, true, string.Empty);
			dialog.GetComponent<MasterCardDetail>().SetCardDetail(id, evolution);
		}

		/// <summary>
		/// 右スクロール
		/// </summary>
		public void RightButton()
		{
			SoundManager.instance.playSe(BL.SE.ENTER);
			// Moves by one item's share of the normalized 0 to 1 range and clamps at the right
			// end. For example, with count 4 each press adds 0.25, so from 0.9 the position would
			// reach 1.15 and is set back to 1.
			this.mScrollRect.horizontalNormalizedPosition += 1f/this.count;
			if (this.mScrollRect.horizontalNormalizedPosition > 1f)
			{
				this.mScrollRect.horizontalNormalizedPosition = 1f;
			}
		}

		/// <summary>
		/// 左スクロール
		/// </summary>
		public void LeftButton()
		{
			SoundManager.instance.playSe(BL.SE.ENTER);
			// Mirrors RightButton: it subtracts the same step and clamps at the left end, 0.
			this.mScrollRect.horizontalNormalizedPosition -= 1f/this.count;
			if (this.mScrollRect.horizontalNormalizedPosition < 0f)
			{
				this.mScrollRect.horizontalNormalizedPosition = 0f;
			}
		}
	}
}
