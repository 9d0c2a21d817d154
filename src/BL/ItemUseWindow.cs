/*
 * Recovery window that lists the user's stamina items as ItemUse rows and shows a no-item notice
 * when there are none. It scales itself in and out with DOTween, and closing from any row destroys
 * the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
	/// <summary>
	/// 回復ウィンドウ
	/// </summary>
	public class ItemUseWindow : MonoBehaviour
	{
		[SerializeField]
		private Transform mContents;
		[SerializeField]
		private Text mTextTitle;
		[SerializeField]
		private GameObject mItemUse;
		[SerializeField]
		private GameObject mNoItem;

		/// <summary>
		/// セットアップ
		/// </summary>
		public void SetUp(BL.MD.Item.Type itemType)
		{
			// Only STAMINA is handled; any other type returns before the title, rows or scale-in
			// are set up.
			if (itemType != BL.MD.Item.Type.STAMINA)
			{
				return;
			}

			List<UserItem> items = new List<UserItem>();

			items = Singleton<UserData>.instance.GetItemByType(itemType);

			string itemTypeName = string.Empty;

			itemTypeName = "AP回復";

			mTextTitle.text = itemTypeName;
			foreach (UserItem i in items)
			{
				GameObject clone = Utility.Instantiate(mItemUse, mContents);
				// Each row's close action closes the whole window.
				clone.GetComponent<ItemUse>().SetUp(i.itemId, () => { Close(); });
			}

			mNoItem.SetActive(items.Count == 0);

			RectTransform rect = GetComponent<RectTransform>();
			// The tween reads its start scale when it first updates, which comes after the scale
			// is set to zero below, so the window grows from 0 to 1 over 0.2 s.
			rect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			rect.localScale = Vector3.zero;
		}

		/// <summary>
		/// クローズ
		/// </summary>
		public void Close()
		{
			RectTransform rect = GetComponent<RectTransform>();
			// Shrinks to zero over 0.2 s and destroys the window only once the tween completes.
			rect.DOScale(Vector2.zero, 0.2f).SetEase(Ease.InQuad)
				.OnComplete(() =>
				{
					Destroy(this.gameObject);
				});
		}
	}
}
