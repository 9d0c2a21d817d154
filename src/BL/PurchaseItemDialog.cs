/*
 * Shows one confirmation dialog for three kinds of deal: buying a shop entry with rubies
 * (UserData.stone), spending a fixed ruby cost to restore AP, or exchanging medals (UserData.chip)
 * for an item or card. Awake parents the dialog under the screen manager's DialogBase and grows
 * the panel from zero. One entry point (SetInfromation for a shop entry, SetInfromationApHeal, or
 * SetInfromation for a point exchange) must then fill the texts and wire the buttons. Pressing
 * purchase checks the balance again: if it is short, a follow-up dialog opens and this one is
 * destroyed; otherwise a coroutine calls the API, reloads card and item data, and replaces this
 * dialog with a ShopItemDialop result dialog. Close plays a sound, shrinks the panel and destroys
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
	public class PurchaseItemDialog : MonoBehaviour
	{
		[SerializeField] private Text itemname = default;
		[SerializeField] private Text descripition = default;
		[SerializeField] private Text playerwp = default;
		[SerializeField] private Text requirewp = default;
		[SerializeField] private Image background = default;
		[SerializeField] private Image itemimg = default;
		[SerializeField] private Button purshasebtn = default;
		[SerializeField] private Button closebtn = default;
		[SerializeField] private Text purshasetxt = default;
		[SerializeField] private Text closetxt = default;

		/// <summary>
		/// Panel that the open and close scale tweens run on; the whole GameObject is destroyed
		/// when they finish.
		/// </summary>
		[SerializeField] private GameObject mydialog = default;
		/// <summary>
		/// Prefab cloned for the result dialog after a successful deal; it must carry a
		/// ShopItemDialop component.
		/// </summary>
		[SerializeField] private GameObject shopdialog = default;

		/// <summary>
		/// Sprite swapped onto the purchase button in the AP-heal and point-exchange modes.
		/// </summary>
		[SerializeField] private Sprite greenIMG = default;

		[SerializeField] private Text possession = default; // 所持数
		[SerializeField] private Text require = default; // 購入数


		private enum DIALOGTYPE
		{
			ITEM,
			APHEAL,
		}

		private void Awake()
		{
			// Passing false keeps the dialog's local layout relative to DialogBase instead of its
			// old world position.
			transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);

			RectTransform mrect = mydialog.GetComponent<RectTransform>();
			// Starting at zero scale lets the tween grow the panel to full size over 0.2 seconds.
			mrect.localScale = Vector2.zero;
			mrect.DOScale(Vector2.one, 0.2f).SetEase(Define.EASE_OUT);
		}

		private void Start()
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
		}

		/// <summary>
		/// num is the quantity, and the total price is sil.cash * num; for example, cash 50 and num
		/// 3 require 150 rubies. Each call adds button listeners, so call it once per instance.
		/// </summary>
		public void SetInfromation(MD.ShopItemList sil, int num)
		{
			Debug.Log("numbers:" + num);
			// sil.type is compared with the ItemType values; any other type leaves the name,
			// description and image as the prefab set them.
			switch (sil.type)
			{
				case (int)Utility.ItemType.ITEM:

					MD.Item i = Singleton<MasterData>.instance.GetItemById(sil.item_id);
					itemname.text = $"{i.name}";
				    descripition.text = $"{i.flavor}";
					itemimg.sprite = Utility.AssetBundle.GetSprite(sil.item_id, Utility.ItemType.ITEM, Utility.CardType.SMALL, EVOLUTION.NORMAL);
					break;
				case (int)Utility.ItemType.CARD:
					MD.Card c = Singleton<MasterData>.instance.GetCardById(sil.item_id);
					itemname.text = $"{c.name}";
					descripition.text = $"{string.Empty}";
					itemimg.sprite = Utility.AssetBundle.GetSprite(sil.item_id, Utility.ItemType.CARD, Utility.CardType.SMALL, EVOLUTION.NORMAL);

					break;
				default:
					break;
			}
			// Resizes the name's rect to the text's preferred size so the layout fits the whole
			// name.
			itemname.rectTransform.sizeDelta = new Vector2(itemname.preferredWidth, itemname.preferredHeight);
			playerwp.text = $"{Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone,ColorType.BULE)}";
			requirewp.text = $"{sil.cash*num}";
			// Only tints the balance pink when it cannot cover the total (stone 100, total 150
			// gives -50). The button stays usable, and the real check runs again in CashCheck.
			if (Singleton<UserData>.instance.stone-sil.cash*num < 0)
            {
				playerwp.color = Utility.GetRgbColor("#f80784");
            }

            purshasebtn.onClick.AddListener(() =>
			 {
				 // Removing every listener on the first tap means a second tap cannot start
				 // another purchase.
				 purshasebtn.onClick.RemoveAllListeners();
				 SoundManager.instance.playSe(SE.ENTER);
				 CashCheck(sil, num);
			 });

			closebtn.onClick.AddListener(() =>
			  {
				  SoundManager.instance.playSe(SE.CANCEL);
				  ScalingDeleate();
			  });
		}

		/// <summary>
		/// Reads stone again at tap time rather than using the value shown when the dialog opened.
		/// </summary>
		private void CashCheck(MD.ShopItemList sil, int num)
		{
			Debug.Log("free cash/" + Singleton<UserData>.instance.stone + "  cash" + sil.cash * num);

			// Either answer in the shortfall dialog destroys this dialog; "yes" also moves to the
			// ruby shop screen.
			if (Singleton<UserData>.instance.stone - sil.cash * num < 0)
			{
				// お金がたりないダイアログ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("購入失敗", "ルビーが不足しています。購入しますか？", "はい", () => { Destroy(gameObject); SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone); }, "いいえ", () => { Destroy(gameObject); }, IXVEBEXManager.ModalDialogType.BROWSER);
			}
			else
			{
				StartCoroutine(PurchaseItem(sil, num));
			}
		}

		/// <summary>
		/// Order matters: the purchase call finishes first, then card and item data are reloaded so
		/// the holdings are current, and only then is the result dialog shown.
		/// </summary>
		IEnumerator PurchaseItem(MD.ShopItemList sil,int num)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIPurchaseItem(sil.id, num));
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());
			CreateDoneDialog(sil, num);
		}

		/// <summary>
		/// Replaces this dialog with the result dialog. Its close callback is empty, so closing it
		/// does nothing more.
		/// </summary>
		private void CreateDoneDialog(MD.ShopItemList sil, int num)
		{
			// 購入完了
			GameObject ishopdialog = Instantiate(shopdialog) as GameObject;
			ishopdialog.SetActive(true);

			// The new dialog's Awake has already run during Instantiate or SetActive and parented
			// it under DialogBase, so this call sets its final parent to the modal transform.
			ishopdialog.transform.SetParent(SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform, false);
			ShopItemDialop sidp = ishopdialog.GetComponent<ShopItemDialop>();

			sidp.SetInformation(sil, () => { }, num);
			Destroy(gameObject);
		}

		private void ScalingDeleate()
		{
			// Resets the scale to one before shrinking so the close tween always starts from full
			// size, then destroys the object when the tween completes.
			RectTransform mrect = mydialog.GetComponent<RectTransform>();
			mrect.localScale = Vector2.one;
			mrect.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_OUT).OnComplete(() => { Destroy(gameObject); });
		}

		/// <summary>
		/// AP-heal mode with a fixed cost of 10 rubies. The description and item image are
		/// destroyed and the name is centred horizontally. action runs after the heal API call
		/// succeeds.
		/// </summary>
		public void SetInfromationApHeal(System.Action action = null)
		{

			int healcost = 10;

			Destroy(descripition.gameObject);
			Destroy(itemimg.gameObject);
			itemname.text = $"{"AP全回復"}";
			itemname.transform.localPosition = new Vector2(0, itemname.transform.localPosition.y);
			purshasetxt.text = $"{"回復する"}";
			purshasebtn.GetComponent<Image>().sprite = greenIMG;
			playerwp.text = $"{Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone, ColorType.BULE)}";
			requirewp.text = $"{healcost}";
			// Same pink warning as the shop mode, here when stone is below 10.
			if (Singleton<UserData>.instance.stone - healcost < 0)
			{
				playerwp.color = Utility.GetRgbColor("#f80784");
			}

			purshasebtn.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.ENTER);
				// When stamina has already reached maxStamina, nothing is charged: an OK dialog
				// explains this and its OK destroys this dialog.
				if (Singleton<UserData>.instance.maxStamina <= Singleton<UserData>.instance.stamina)
				{
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
						"AP回復",
						"APが上限に達しているため\nこれ以上回復することが出来ません。",
						"OK", () =>
						{
							Destroy(gameObject);
						},
						IXVEBEXManager.ModalDialogType.BROWSER);
				}
				else
				{
					// With a null action the tap only plays the sound; listeners stay attached and
					// no heal starts.
					if (action != null)
					{
						purshasebtn.onClick.RemoveAllListeners();
						// Listeners are removed before the coroutine starts so repeated taps
						// cannot charge twice.
						StartCoroutine(CashCheck(healcost, action));
					}
				}
			});

			closebtn.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.CANCEL);
				ScalingDeleate();
			});
		}

		/// <summary>
		/// Coroutine version of the balance check for the heal. If rubies are short it shows the
		/// same buy-rubies prompt as the shop mode; otherwise it waits for the heal API, invokes
		/// action, then destroys the dialog.
		/// </summary>
		private IEnumerator CashCheck(int healcost, System.Action action)
		{
			if (Singleton<UserData>.instance.stone - healcost < 0)
			{
				// お金がたりないダイアログ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("AP回復", "ルビーが不足しています。購入しますか？", "はい", () => { Destroy(gameObject); SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone); }, "いいえ", () => { Destroy(gameObject); }, IXVEBEXManager.ModalDialogType.BROWSER);
			}
			else
			{
				if (action == null) { yield break; }
				Debug.Log("faf");
				// ここでルビーを消費、Apを回復させる
				yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIUseStoneApHeal());
				action();
				Destroy(gameObject);
			}
		}

		// ポイント交換	
		public void SetInfromation(MD.PointExchange sil, int num)
		{
			purshasetxt.text = $"{"交換する"}";
			purshasebtn.GetComponent<Image>().sprite = greenIMG;
			if (sil.type == 3)
			{
				MD.Item i = Singleton<MasterData>.instance.GetItemById(sil.item_id);
				itemname.text = $"{i.name}";
				descripition.text = $"{i.flavor}";
				itemname.rectTransform.sizeDelta = new Vector2(itemname.preferredWidth, itemname.preferredHeight);
			}
			else
			{
				MD.Card c = Singleton<MasterData>.instance.GetCardById(sil.item_id);
				itemname.text = $"{c.name}";
				descripition.text = $"{string.Empty}";
				itemname.rectTransform.sizeDelta = new Vector2(itemname.preferredWidth, itemname.preferredHeight);
			}
			playerwp.text = $"{Singleton<UserData>.instance.UpperLimit_Medal(Singleton<UserData>.instance.chip, ColorType.BULE)}";
			requirewp.text = $"{sil.exchange_point * num}";
			// Unlike the shop mode, the sprite is chosen by casting sil.type straight to ItemType.
			itemimg.sprite = Utility.AssetBundle.GetSprite(sil.item_id, (Utility.ItemType)sil.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			if (Singleton<UserData>.instance.chip - sil.exchange_point * num < 0)
			{
				playerwp.color = Utility.GetRgbColor("#f80784");
			}
			purshasebtn.onClick.AddListener(() =>
			{
				purshasebtn.onClick.RemoveAllListeners();
				SoundManager.instance.playSe(SE.ENTER);
				ExchangePointCheck(sil, num);
			});

			closebtn.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.CANCEL);
				ScalingDeleate();
			});

		}

		private void ExchangePointCheck(MD.PointExchange sil, int num)
		{
			Debug.Log("free cash/" + Singleton<UserData>.instance.stone + "  cash" + sil.exchange_point * num);

			// A medal shortfall has no route to a shop; the OK dialog just destroys this dialog.
			if (Singleton<UserData>.instance.chip - sil.exchange_point * num < 0)
			{
				// お金がたりないダイアログ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("交換失敗", "メダルが不足しています。", "確認", () => { Destroy(gameObject); }, IXVEBEXManager.ModalDialogType.BROWSER);
			}
			else
			{
				StartCoroutine(PointExchangeItem(sil, num));
				Debug.Log("レポート交換");
			}
		}

		/// <summary>
		/// The exchange call runs first, then card and item data are reloaded before the exchange
		/// result dialog is built.
		/// </summary>
		IEnumerator PointExchangeItem(MD.PointExchange sil, int num)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APISellExchangeItem(sil.id, num));
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());
			Debug.Log("交換できました");
			CreateDoneDialog2(sil, num);
		}

		IEnumerator PurchaseItem()
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIUseStoneApHeal());
		}

		/// <summary>
		/// Same hand-off as CreateDoneDialog, using the point-exchange overload of
		/// ShopItemDialop.SetInformation.
		/// </summary>
		private void CreateDoneDialog2(MD.PointExchange sil, int num)
		{
			// 購入完了
			GameObject ishopdialog = Instantiate(shopdialog) as GameObject;
			ishopdialog.SetActive(true);

			ishopdialog.transform.SetParent(SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform, false);
			ShopItemDialop sidp = ishopdialog.GetComponent<ShopItemDialop>();

			sidp.SetInformation(sil, () => { }, num);
			Destroy(gameObject);
		}
	}
}
