/*
 * Result dialog shown after a purchase or exchange. Awake plays the open sound, parents the dialog
 * under DialogBase and grows the panel from zero. A SetInformation overload then sets the image
 * and a "name×count" message and wires the close button. Closing runs closeAction, which calls the
 * caller's callback when its shrink tween completes, and then ScalingDeleate.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
	public class ShopItemDialop : MonoBehaviour
	{
		[SerializeField] GameObject mydialog = default;
		[SerializeField] Image backgroundIMG = default;
		[SerializeField] Image itemIMG = default;
		[SerializeField]
		Text titleLabel = default;
		[SerializeField]
		Text subtitle = default;
		[SerializeField]
		Text msg = default;
		[SerializeField]
		Button closeButton = default;


		private void Awake()
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);

			transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);

			RectTransform mrect = mydialog.GetComponent<RectTransform>();
			mrect.localScale = Vector2.zero;
			mrect.DOScale(Vector2.one, 0.2f).SetEase(Define.EASE_OUT);

		}

		/// <summary>
		/// The image uses sil.type cast to ItemType. ITEM and CARD entries show "name×count", for
		/// example name X and count 3 give "X×3". Any other type leaves msg as the prefab set it.
		/// </summary>
		public void SetInformation(MD.ShopItemList sil, System.Action _closeAction, int count = 1)
		{
			itemIMG.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(sil.item_id, (Utility.ItemType)sil.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			switch ((Utility.ItemType)sil.type)
			{
				case Utility.ItemType.ITEM:
					MD.Item item = Singleton<MasterData>.instance.GetItemById(sil.item_id);
					msg.text = string.Format("{0}×{1}", item.name, count);
					break;
				case Utility.ItemType.CARD:
					MD.Card cardById = Singleton<MasterData>.instance.GetCardById(sil.item_id);
					msg.text = string.Format("{0}×{1}", cardById.name, count);
					break;
				default:
					break;
			}
			closeButton.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.ENTER);
				closeAction(_closeAction);
				ScalingDeleate();
			});
		}

		private void ScalingDeleate()
		{
			RectTransform mrect = mydialog.GetComponent<RectTransform>();
			mrect.localScale = Vector2.one;
			mrect.DOScale(Vector2.zero, 0.2f).SetEase(Define.EASE_OUT).OnComplete(() => { Destroy(gameObject); });
		}

		private void Setup(string title, string close, System.Action buyAfterAction, System.Action _closeAction)
		{
			RectTransform mrect = mydialog.GetComponent<RectTransform>();
			mrect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			mrect.localScale = Vector3.zero;
		}

		/// <summary>
		/// The callback is null-checked, so callers may pass null. It runs only when the shrink
		/// tween completes, immediately before the object is destroyed.
		/// </summary>
		private void closeAction(System.Action action)
		{
			RectTransform mrect = mydialog.GetComponent<RectTransform>();
			mrect.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
			{
				if (action != null) action();
				Destroy(this.gameObject);
			});
		}

		//ポイント交換
		public void SetInformation(MD.PointExchange sil, System.Action _closeAction = null, int count = 1)
		{

			subtitle.text = $"{ "交換しました" }";
			if (sil.type == 3)
			{
				MD.Item i = Singleton<MasterData>.instance.GetItemById(sil.item_id);
				msg.text = $"{i.name}×{count}";
				itemIMG.sprite = Utility.AssetBundle.GetSprite(sil.item_id, (Utility.ItemType)sil.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			}
			else
			{
				MD.Card i = Singleton<MasterData>.instance.GetCardById(sil.item_id);
				msg.text = $"{i.name}";
				itemIMG.sprite = Utility.AssetBundle.GetSprite(i.id, Utility.ItemType.CARD, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			}

			closeButton.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.ENTER);
				closeAction(_closeAction);
				ScalingDeleate();
			});
		}
	}
}
