/*
 * Shows one stone pack and runs its purchase confirmation: Setup copies the name, price, count and
 * event flag onto the UI, and onClick opens a yes/no dialog whose yes branch opens an OK dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class StonePurchase : MonoBehaviour
	{
		[SerializeField]
		Text mTextName;
		[SerializeField]
		Text mTextPrice;
		[SerializeField]
		Text mTextNum;
		[SerializeField]
		GameObject mEvent;

		private int num;
		private string price;
		private System.Action completeAction;

		public void Setup(string _name, string _price, int _num, bool isEvent, int _productId, System.Action _completeAction = null)
		{
			num = _num;
			price = _price;
			completeAction = _completeAction;
			mTextName.text = _name;
			mTextPrice.text = price;
			mTextNum.text = num.ToString() + "個";
			mEvent.SetActive(isEvent);
		}

		public void onClick() {
			SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog
				(
					"課金石購入",
					$"{num}個購入しますか？",
					"はい",
					() => {
						// 獲得処理
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog
							(
							"課金石購入",
								$"{num}個購入しました",
								"閉じる",
								()=>{
									// Stones are added only when the OK dialog's button runs, and
									// num is read at that moment; with num 5 the total rises by 5,
									// then completeAction runs if one was given.
									Singleton<UserData>.instance.stone += num;

									// 成功処理、ほかと合わせる
									completeAction?.Invoke();
								},
								BL.IXVEBEXManager.ModalDialogType.BROWSER
						);
					}
					,
				"いいえ",
				()=>{
				}
			);
		}
	}
}
