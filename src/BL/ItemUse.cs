/*
 * One row of the recovery list. It shows a BP or AP item's name, owned count, current value and
 * value after use, and it wires two buttons. The use button runs coUseItem, which waits for the
 * matching API call, plays a sound and shows an OK dialog; pressing OK calls the close action
 * given to SetUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// 回復アイテムクラス
	/// </summary>
	public class ItemUse : MonoBehaviour
	{
		[SerializeField]
		private Text mTextName;			// 名前
		[SerializeField]
		private Text mTextNum;			// 個数
		[SerializeField]
		private Image mImageIcon;		// アイコン
		[SerializeField]
		private Button itemButton;		// アイテム情報ダイアログ表示ボタン
		[SerializeField]
		private Button useButton;		// 使用ボタン
		[SerializeField]
		private Text mTextNowAp;
		[SerializeField]
		private Text mTextAfterAp;
		[SerializeField]
		private Text mTextAp;
		/// <summary>
		/// Stored by SetUp and invoked once the success dialog is confirmed; a null action is
		/// skipped.
		/// </summary>
		private Action closeAction;		// クローズアクション

		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="itemId">アイテムID</param>
		/// <param name="_closeAction">クローズアクション</param>
		public void SetUp(int itemId, Action _closeAction)
		{
			BL.MD.Item masterItem = Singleton<MasterData>.instance.GetItemById(itemId);
			// BP items drive the BP texts; every other item type is shown as AP with stamina
			// values.
			if (masterItem.type == BL.MD.Item.Type.BP)
			{
				mTextAp.text = "BP";
				mTextName.text = string.Format("{0}　　×{1}", Singleton<UserData>.instance.GetItemkByItemId(itemId).masterItem.name,
					Singleton<UserData>.instance.UpperLimit_Item(Singleton<UserData>.instance.GetItemkByItemId(itemId).num));
				mTextNowAp.text = string.Format("<color=#f80784>{0}</color>/{1}", Singleton<UserData>.instance.GetBp(), Singleton<UserData>.instance.maxBp);
				// The after-use value is the current value plus value percent of the maximum, with
				// no clamping. Current 20, max 100 and value 50 give 20 + 100*50/100 = 70, shown
				// as "70/100"; a current value of 90 would show "140/100".
				mTextAfterAp.text = string.Format("{0}/{1}", Singleton<UserData>.instance.GetBp() + Singleton<UserData>.instance.maxBp * Singleton<UserData>.instance.GetItemkByItemId(itemId).masterItem.value / 100, Singleton<UserData>.instance.maxBp);
			}
			else
			{
				mTextAp.text = "AP";
				mTextName.text = string.Format("{0}　　×{1}", Singleton<UserData>.instance.GetItemkByItemId(itemId).masterItem.name,
					Singleton<UserData>.instance.UpperLimit_Item(Singleton<UserData>.instance.GetItemkByItemId(itemId).num));
				mTextNowAp.text = string.Format("<color=#f80784>{0}</color>/{1}", Singleton<UserData>.instance.GetStamina(), Singleton<UserData>.instance.maxStamina);
				mTextAfterAp.text = string.Format("{0}/{1}", Singleton<UserData>.instance.GetStamina() + Singleton<UserData>.instance.maxStamina * Singleton<UserData>.instance.GetItemkByItemId(itemId).masterItem.value / 100, Singleton<UserData>.instance.maxStamina);
			}
			mImageIcon.sprite = Utility.AssetBundle.GetSprite(itemId, Utility.ItemType.ITEM);
			closeAction = _closeAction;
			// The listeners capture itemId. The use button starts the coroutine on this row, so
			// the coroutine stops if the row is destroyed or deactivated first.
			itemButton.onClick.AddListener(() =>
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateItemDetail(itemId, Utility.ItemType.ITEM, ItemDetail.DialogType.OS);
			});
			useButton.onClick.AddListener(() =>
			{
				StartCoroutine(coUseItem(itemId));
			});
		}

		/// <summary>
		/// アイテム回復のコルーチン
		/// </summary>
		/// <param name="itemId">アイテムID</param>
		/// <returns>必要な返り値</returns>
		IEnumerator coUseItem(int itemId)
		{
			// STAMINA items go to APIUseItem and are labelled AP; any other type goes to the BP
			// endpoint and is labelled BP.
			BL.MD.Item useItem = Singleton<MasterData>.instance.GetItemById(itemId);
			string useStr = useItem.type == BL.MD.Item.Type.STAMINA ? "AP" : "BP";

			if (useItem.type == BL.MD.Item.Type.STAMINA)
			{
				// Yielding the API coroutine makes the sound and the dialog wait until the request
				// has finished.
				yield return SingletonMonoBehaviour<APIManager>.instance.APIUseItem(itemId);
			}
			else
			{
				yield return SingletonMonoBehaviour<APIManager>.instance.APIUseItemBp(itemId);
			}

			SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_LEVELUP);

			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(string.Format("{0}回復", useStr), string.Format("{0}を回復しました", useStr), "OK",
				() =>
				{
					SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);

					if (closeAction != null)
					{
						closeAction();
					}
				});
		}
	}
}
