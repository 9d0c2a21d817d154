/*
 * Shows a dialog listing one preset bundle of items, chosen by index from testPresents, then
 * animates it open and closes it on cancel. SetUp resolves each item id in the bundle through
 * MasterData and creates one row per item with its name, icon and granted count. It then wires the
 * cancel button and scales the panel up from zero. Cancelling plays a sound, shrinks the panel,
 * runs the caller's action and destroys the dialog.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
	 /// <summary>
	 /// One granted entry: an item id, looked up in MasterData, and the count shown in the row.
	 /// </summary>
	 [System.Serializable]
	public class PresentItems
	{
		public int item_id;
		public int num;
	}

	/// <summary>
	/// A preset bundle of granted items; SetUp picks one of these by index.
	/// </summary>
	[System.Serializable]
	public class SerialNumber
	{
		public List<PresentItems> present_set = new List<PresentItems>(); 
	}
	public class InputCompleteDialog : MonoBehaviour
	{
		[SerializeField]
		private Image baseImage;
		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private Transform mContents;
		[SerializeField]
		private GameObject mBaseItem;//アイテムの色:カード、ノーマル、エピック
		[SerializeField]
		public List<SerialNumber> testPresents = new List<SerialNumber>();

        public void SetUp(int _serialNumber, System.Action cancelAction)
		{
            // The index must lie inside testPresents; an index out of range makes the list indexer
            // throw before anything is built.
            List<PresentItems> PresentItemList = testPresents[_serialNumber].present_set;
			List<Item> items = new List<Item>();
			
			for (int i = 0; i < PresentItemList.Count; i ++)
			{
				Item item = Singleton<MasterData>.instance.GetItemById(PresentItemList[i].item_id);
				items.Add(item);
			}

            //SEの実行処理
            SoundManager.instance.playSe(SE.WINDOW_OPEN);

			for (int i = 0; i < items.Count; i++)
			{
				// Each resolved item gets its own copy of mBaseItem under mContents, in the same
				// order as the bundle, so index i matches PresentItemList[i] below.
				GameObject obj = mBaseItem.Instantiate(mContents, true);
				obj.transform.Find("TextTitle").GetComponent<Text>().text = items[i].name;//アイテム名

				int userItemNum = 0;
				foreach (var elem in Singleton<UserData>.instance.userItems)
				{
					if (elem.masterItem != null &&
						Singleton<MasterData>.instance.items[i].id == elem.masterItem.id)
					{
						userItemNum = elem.num;
					}
				}

				Sprite itemImage = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(items[i].image);

				// When the sprite lookup returns null, the prefab's own icon stays.
				if (itemImage != null)
				{
					obj.transform.Find("ImageIcon").GetComponent<Image>().sprite = itemImage;
				}

				int itemNum = PresentItemList[i].num;
				// A count of zero leaves the TextNum label as the prefab set it.
				if (itemNum != 0)
				{
					obj.transform.Find("TextNum").GetComponent<Text>().text = itemNum.ToString();//受け取った数
				}
			}
            
			cancelButton.onClick.AddListener(()=> 
				{
					SoundManager.instance.playSe(SE.CANCEL);
					closeAction(cancelAction);
				}
			);

			RectTransform tra = baseImage.GetComponent<RectTransform>();
			// The tween is created first and the scale is then set to zero, so the panel starts
			// hidden and grows to full size over 0.2 seconds.
			tra.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			tra.localScale = Vector3.zero;
		}

		private void closeAction(System.Action action)
		{
			RectTransform tra = baseImage.GetComponent<RectTransform>();
			// Shrinks over 0.2 seconds; only when the tween completes does it run the callback and
			// then destroy the dialog.
			tra.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
				{
					// A null action is allowed, and then the dialog is just destroyed.
					if (action != null)
					{
						action();
					}
					Destroy(gameObject);
				}
			);
		}


	}
}
