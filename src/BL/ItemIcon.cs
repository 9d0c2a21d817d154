/*
 * Fills one reward or item icon with a sprite, a count label and a click action. The data can come
 * from an item id and type, from a trophy reward record found in master data, or from a gacha
 * result. The public setters pass their data to one of two DistinctionType overloads, which switch
 * on the item type. Scenario cards take their sprite from the serialized scenarioicons list
 * through SetScenarioIcon instead of the asset bundle. Currency-like types disable the button,
 * while item and scenario types add a listener that opens a detail dialog; each setter adds
 * listeners rather than replacing them.
 */
using UnityEngine;
using UnityEngine.UI;
using BL.MD;
using BL;
using System;

namespace BL
{
	/// <summary>
	/// ItemIcon.cs
	/// アイテム所持者情報のアイコン
	/// </summary>
	public class ItemIcon : MonoBehaviour
	{

		/// <summary>
		/// Image whose sprite each setter replaces with the item, currency or scenario icon.
		/// </summary>
		[SerializeField]
		private Image item;
		/// <summary>
		/// Prefab that only the trophy path instantiates for item and scenario details; the other
		/// paths open details through IXVEBEXManager instead.
		/// </summary>
		[SerializeField]
		private GameObject detaildialog;
		[SerializeField]
		private Image background;
		[SerializeField]
		private Button button;
		[SerializeField]
		private Image checkmark;
		/// <summary>
		/// Received marker; Start reparents checkmark under it, so switching this object on or off
		/// also shows or hides the checkmark.
		/// </summary>
		[SerializeField]
		private Image received;
		[SerializeField]
		private Image grayout;
		[SerializeField]
		private Text itemcount;
		/// <summary>
		/// Sprite put on this object's own Image, and only by GachaResultItem.
		/// </summary>
		[SerializeField]
		private Sprite backgroundIMG;

        /// <summary>
        /// Indexed by SCENARIOICON, so it needs at least three sprites in MAIN, SUB, EVENT order; a
        /// shorter list throws when a missing index is read.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<Sprite> scenarioicons = new System.Collections.Generic.List<Sprite>();

        //シナリオアイコン
        private enum SCENARIOICON
	    {
            /// <summary>
            /// Values 0, 1 and 2 are positions in scenarioicons; BATTLE and CARD scenarios reuse
            /// the SUB position.
            /// </summary>
            MAIN,
            SUB,
            EVENT
	    }


		// Use this for initialization
		void Start()
		{
			// worldPositionStays true keeps the checkmark where it already appears on screen, and
			// as a child it then follows the received marker's active state.
			if (checkmark != null && received != null)
			{
				checkmark.transform.SetParent(received.transform, true);
			}

			// Grayout is hidden on start, and no method in this class shows it again.
			if (grayout != null)
			{
				grayout.gameObject.SetActive(false);
			}
		}
			
		#region　[InfomationPlayer]実装が終わるまでの暫定処置
		/// <summary>
		/// Generic item entry: shows or hides the received marker, then lets the item-type switch
		/// set the text, sprite and click behaviour; received must be assigned because it is
		/// dereferenced directly.
		/// </summary>
		public void SetInformation(int itemid, Utility.ItemType itemType, int itemCount, bool _received = false, ItemDetail.DialogType type = ItemDetail.DialogType.BROWSER)
		{
			received.gameObject.SetActive(_received);
			DistinctionType(itemid, itemType, itemCount, type);
		}

		/// <summary>
		/// Trophyでの報酬用
		/// </summary>
		/// <param name="trophy">Trophy.</param>
		public void SetInformation(BattleStage battleStage, int trophy, ItemDetail.DialogType type = ItemDetail.DialogType.OS)
		{
            // ColorBlock is a struct, so it is copied, tinted and written back; without the
            // reassignment below the button keeps its old colours. The highlight of 215, 180, 227
            // out of 255 is about 0.84, 0.71, 0.89.
            var colors = button.GetComponent<Button>().colors;
            colors.highlightedColor = new Color(215f / 255f, 180f / 255f, 227f / 255f);
            colors.pressedColor = new Color(157f/255f, 123f/255f, 158f/255f);

            button.GetComponent<Button>().colors = colors;

			// Scans every trophy reward and applies each entry whose id matches; with several
			// matches the later ones overwrite the text and sprite and add more listeners, and
			// with no match the icon is left untouched.
			foreach (TrophyReward tr in Singleton<MasterData>.instance.trophyreward)
			{
				if (tr.id == trophy)
				{
					DistinctionType(tr, type);
				}
			}
		}
		#endregion

		/// <summary>
		/// ダイアログ(アイテム獲得時)ID付与
		/// </summary>
		/// <param name="itemid">Itemid.</param>
		/// <param name="itemType">Item type.</param>
		/// <param name="itemCount">Item count.</param>
		public void SetDialogItemBonus(int itemid, Utility.ItemType itemType, int itemCount, ItemDetail.DialogType type = ItemDetail.DialogType.BROWSER)
		{
			// Same switch as the generic setter but with isNameView true, and the received marker
			// is left as it is.
			DistinctionType(itemid, itemType, itemCount, type, true);
		}

		/// <summary>
		/// アイテムのデータ表示
		/// </summary>
		/// <param name="itemid">Itemid.</param>
		/// <param name="itemType">Item type.</param>
		/// <param name="itemCount">Item count.</param>
		void DistinctionType(int itemid, Utility.ItemType itemType, int itemCount, ItemDetail.DialogType type, bool isNameView = false)
		{
			// Unlisted types fall to default and change nothing. For example, CP with itemCount
			// 500 shows "500マニー" and ITEM with 3 shows "×3".
			switch (itemType)
			{
				case Utility.ItemType.CP:
					itemcount.text = string.Format("{0}マニー", itemCount);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemid, Utility.ItemType.CP);

                    // Currency rewards have no detail dialog, so the Button component is disabled.
                    this.button.enabled = false;
                    break;
				case Utility.ItemType.WP:
					itemcount.text = string.Format("{0}ルビー", itemCount);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemid, Utility.ItemType.WP);

                    this.button.enabled = false;

                    break;
				case Utility.ItemType.ITEM:
					// The master item is only dereferenced when isNameView is true, to read its
					// name.
					Item item = Singleton<MasterData>.instance.GetItemById(itemid);
					String itemStr = String.Empty;
					if (isNameView == true)
					{
						itemStr = item.name + "\n";
					}

					itemcount.text = string.Format("×{0}", itemCount);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemid, Utility.ItemType.ITEM);

					// The lambda captures itemid and type, so the dialog opens for this entry with
					// the dialog type the caller passed in.
					button.onClick.AddListener(() =>
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(itemid, Utility.ItemType.ITEM, type);
					});
					break;
				// Cards get a count and a sprite, but the button keeps its current state and gets
				// no listener.
				case Utility.ItemType.CARD:
					itemcount.text = string.Format("×{0}", itemCount);

					BL.MD.Card c = Singleton<MasterData>.instance.GetCardById(itemid);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemid, Utility.ItemType.CARD);
					break;
                // Scenario cards take their sprite from scenarioicons by scenario type rather than
                // from the asset bundle.
                case Utility.ItemType.CARD_SCENARIO:
                    SetScenarioIcon(itemid);
                    itemcount.text = string.Format("×{0}", itemCount);
                    button.onClick.AddListener(() =>
                    {
                        SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(itemid, Utility.ItemType.CARD_SCENARIO, type);
                    });
                    break;
                case Utility.ItemType.COIN:
					// The coin label comes from the shared name-and-count helper instead of the
					// fixed suffix the trophy path uses.
					itemcount.text = Utility.GetItemNameAndNum(Utility.ItemType.COIN, itemid,	itemCount);
					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemid, Utility.ItemType.COIN);

                        this.button.enabled = false;
                    break;
				default:
					break;
			}
		}

		/// <summary>
		/// Trophy counterpart of the switch: it reads the id and count from the reward record, adds
		/// an EVENT_POINT case, and opens details by instantiating detaildialog itself.
		/// </summary>
		void DistinctionType(TrophyReward tr, ItemDetail.DialogType type)
		{
			// The record's numeric type is cast straight to the enum; values with no case fall to
			// default and leave the icon unchanged.
			Utility.ItemType ItemType = (Utility.ItemType)tr.type;

			switch (ItemType)
			{
				case Utility.ItemType.CP:
					Debug.Log("itemid " + tr.item_id);
					itemcount.text = string.Format("{0}マニー", tr.count);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(tr.item_id, Utility.ItemType.CP);
					button.GetComponent<Button>().enabled = false;
					break;
				case Utility.ItemType.WP:
					Debug.Log("itemid " + tr.item_id);
					itemcount.text = string.Format("{0}ルビー", tr.count);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(tr.item_id, Utility.ItemType.WP);
					button.GetComponent<Button>().enabled = false;
					break;
				case Utility.ItemType.ITEM:
					Item item = Singleton<MasterData>.instance.GetItemById(tr.item_id);

					Debug.Log("itemid " + tr.item_id + "name " + item.name + " flavor" + item.flavor);

					itemcount.text = string.Format("×{0}", tr.count);

					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(tr.item_id, Utility.ItemType.ITEM);

					// The trophy path instantiates its own detail dialog under the front screen
					// instead of going through IXVEBEXManager.
					button.onClick.AddListener(() =>
					{
						GameObject obj = Instantiate(detaildialog);
						// Passing worldPositionStays false lets the dialog take its local layout
						// under the front screen instead of keeping this icon's world position.
						obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
						obj.GetComponent<ItemDetail>().SetInfromation(item.id, type);
					});
					break;
				// Card rewards only set the count, so the icon sprite stays as it was.
				case Utility.ItemType.CARD:
					BL.MD.Card card = Singleton<MasterData>.instance.GetCardById(tr.item_id);

					itemcount.text = string.Format("×{0}", tr.count);
					Debug.Log("itemid " + tr.item_id + "cd " + card.name);

					//Masterでスキルのアイコンの名前が出ていないので無理です。
					break;
				case Utility.ItemType.CARD_SCENARIO:
					Debug.Log("type " + tr.type + " " + tr.item_id);
                    SetScenarioIcon(tr);
                    itemcount.text = string.Format("×{0}", tr.count);
					button.onClick.AddListener(() =>
					{
						GameObject obj = Instantiate(detaildialog);
						obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
						// The whole reward record is passed, unlike the item case, which passes
						// only the item id.
						obj.GetComponent<ItemDetail>().SetInfromation(tr, type);
					});
					break;
				case Utility.ItemType.COIN:
					// A count of 10 shows "10メダル".
					itemcount.text = string.Format("{0}メダル", tr.count);
					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(tr.item_id, Utility.ItemType.COIN);

                        button.GetComponent<Button>().enabled = false;
					break;
				case Utility.ItemType.EVENT_POINT:
					itemcount.text = string.Format("{0}イベントポイント", tr.count);
					this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(tr.item_id, Utility.ItemType.EVENT_POINT);

					button.GetComponent<Button>().enabled = false;
					break;
				default:
					break;
			}
		}

       /// <summary>
       /// Looks up the scenario by id and picks one of the three scenario sprites. MAIN uses the
       /// MAIN sprite, EVENT uses the EVENT sprite, and SUB, BATTLE and CARD use the SUB sprite;
       /// other types keep the current sprite.
       /// </summary>
       void SetScenarioIcon(int id)
        {

            StoryScenario sc = Singleton<MasterData>.instance.GetAllScenarioByScenarioId(id);

            if (sc != null)
            {
                switch (sc.type)
                {
                    case Scenario.Type.MAIN:
                        this.item.GetComponent<Image>().sprite = scenarioicons[(int)SCENARIOICON.MAIN];
                        break;

                    case Scenario.Type.SUB:
                        this.item.GetComponent<Image>().sprite = scenarioicons[(int)SCENARIOICON.SUB];
                        break;

                    case Scenario.Type.BATTLE:
                        this.item.GetComponent<Image>().sprite = scenarioicons[(int)SCENARIOICON.SUB];
                        break;

                    case Scenario.Type.EVENT:
                        this.item.GetComponent<Image>().sprite = scenarioicons[(int)SCENARIOICON.EVENT];
                        break;

                    case Scenario.Type.CARD:
                        this.item.GetComponent<Image>().sprite = scenarioicons[(int)SCENARIOICON.SUB];
                        break;

                    default:
                        break;
                }

            }
            else
            {
                // An unknown id only logs an error, so the sprite is not changed and the caller
                // still sets the count and listener.
                Debug.LogError("No Scenario ID:" + id);
            }

        }

        /// <summary>
        /// Trophy overload: forwards the reward's item_id as the scenario id.
        /// </summary>
        void SetScenarioIcon(TrophyReward tr)
        {

            SetScenarioIcon(tr.item_id);

        }

        /// <summary>
        /// ガチャ結果アイテムアイコン
        /// </summary>
        /// <param name="gr">ガチャ結果</param>
        public void GachaResultItem(MD.GachaResult gr)
		{
            // Lays the icon out for the gacha result screen and fills it from one result. The 1.1
            // factor multiplies the current scale, so a second call on the same icon gives 1.21.
            float sclae = 1.1f;

            // 取得済みマークオフ
            received.gameObject.SetActive(false);

            //背景
            this.GetComponent<Image>().sprite = backgroundIMG;

			//アイコン、縁位置調整
			this.item.transform.localScale = new Vector2(this.item.transform.localScale.x * sclae, this.item.transform.localScale.y * sclae);
            // The frame image is hidden, and the frame, button and icon are moved to this object's
            // local origin so they sit centred on top of each other.
            this.background.GetComponent<Image>().enabled = false;

            this.background.transform.localPosition = Vector2.zero;
            this.button.transform.localPosition = Vector2.zero;
            this.item.transform.localPosition = Vector2.zero;

            // プレイヤー経験値
            BL.MD.Item itemExp = Singleton<MasterData>.instance.GetItemById(3);
            string itemStr = String.Empty;

            //アイテム表示処理
            if (gr.type == 5)
            {
                itemcount.gameObject.SetActive(false);		// カードの枚数等はないので消す？
                // For result type 5 the icon is the EVENT scenario sprite rather than an asset
                // bundle sprite.
                this.item.GetComponent<Image>().sprite = scenarioicons[(int)SCENARIOICON.EVENT];
            }
            else
            {
                // Otherwise the count label reaches 67.5 units past each horizontal anchor edge
                // and is raised 38 units, with its text set to bottom centre.
                this.itemcount.GetComponent<RectTransform>().offsetMin = new Vector2(-67.5f, 38);
                this.itemcount.GetComponent<RectTransform>().offsetMax = new Vector2(67.5f, 38);
                this.itemcount.GetComponent<Text>().alignment = TextAnchor.LowerCenter;
                // The result type doubles as the asset type, and the SMALL card variant is
                // requested.
                this.item.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(gr.cardId, (Utility.ItemType)gr.type, Utility.CardType.SMALL);
                // A count of 2 renders as a white "x2" at size 22.
                this.itemcount.text = string.Format("<size=22><color=#ffffff>x{0}</color></size>", gr.count);
            }

			//ダイアログ起動の分別
			this.button.onClick.AddListener(() =>
			{
                // Always uses the OS dialog type, with cardId and type read from the captured
                // result.
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(gr.cardId, (Utility.ItemType)gr.type, ItemDetail.DialogType.OS);
			});
		}
	}
}
