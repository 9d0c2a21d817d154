/*
 * A pop-up that confirms swapping a ticket for one card and then shows the result.
 * SetCardInfromation must be called first to store the ticket id and card and to fill in the
 * texts. The exchange button runs the exchange API call; on success the panel shrinks, switches to
 * the result layout and grows back. Closing, or pressing OK after a result, shrinks the panel and
 * destroys the dialog; OK also clears every child of the screen manager's dialog base.
 */
using System.Collections;
using BL;
using BL.MD;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class ExchangeConfirmationDialog : MonoBehaviour
	{

		[SerializeField]
		private GameObject mDialog;
		[SerializeField]
		private Text mDialogTitle;

		[SerializeField]
		private Text mCharaName;

		[SerializeField]
		private Text mCardName;

		[SerializeField]
		private Text mConfirmationText;

		[SerializeField]
		private Image mCardImage;

		[SerializeField]
		private Button mExchangeButton;

		[SerializeField]
		private Button mCloseButton;

		[SerializeField]
		private Button mOkButton;

		/// <summary>
		/// Both fields are set only by SetCardInfromation; pressing exchange before it is called
		/// leaves exchangecard null.
		/// </summary>
		Card exchangecard;
		int exchangeticketid;

		private void Start()
		{
			// The dialog is centred on its parent and its panel grows from zero to full size over
			// 0.2 seconds.
			transform.localPosition = Vector2.zero;
			float time = 0.2f;

			var rt = mDialog.GetComponent<RectTransform>();
			rt.localScale = Vector2.zero;
			rt.DOScale(Vector2.one, time).SetEase(Define.EASE_IN);

			// OK is hidden until ExchangeResult swaps it in for the exchange and close buttons.
			mOkButton.gameObject.SetActive (false);
			mExchangeButton.onClick.AddListener (()=> {
				StartCoroutine(Exchange());
			});

			mCloseButton.onClick.AddListener(() => {
				ScallingDeleate();
			});

		}

		public void SetCardInfromation(int id, int ticketid)
		{
			mDialogTitle.text = string.Format ("{0}","レポート選択");
			exchangeticketid = ticketid;
			//report id
			Card card = Singleton<MasterData>.instance.GetCardById(id);
			//report chara data
			Character chara = Singleton<MasterData>.instance.GetCharacterById(card.characterId);
			exchangecard=Singleton<MasterData>.instance.GetCardById(id);
			Debug.LogWarning("こうかんID "+card.id+"  "+chara.id);
			mCharaName.text =chara.GetFullName() ;
			mCardName.text = card.name;
			mCardImage.sprite = Utility.AssetBundle.GetSprite(id, Utility.ItemType.CARD, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			mConfirmationText.text = string.Format("{0}", "このレポートでよろしいですか？");
		}

		private void ExchangeResult()
		{
			mDialogTitle.text = string.Format ("{0}","レポート獲得");
			mExchangeButton.gameObject.SetActive (false);
			mCloseButton.gameObject.SetActive (false);
			mOkButton.gameObject.SetActive (true);
			mConfirmationText.color = new Color (248f / 255, (float)7 / 255, (float)132 / 255, 255f);
			mConfirmationText.text = string.Format ("{0}", "アイテムはプレゼントBOXに送られます。");
			// The item list screen is reset so it is rebuilt with the counts after the exchange.
			SingletonMonoBehaviour<ScreenManager>.instance.Reset (ScreenName.SubMenuItemList);
			// Runs once per successful exchange, so the OK button gets a single listener.
			mOkButton.onClick.AddListener(() => {
				ScallingDeleate(()=>{
					// The OK path destroys every dialog under DialogBase, not only this one, after
					// this dialog's shrink finishes.
					GameObject obj=SingletonMonoBehaviour<ScreenManager> .instance.DialogBase.gameObject;
					obj.DestroyChildren();
				});
			});
		}

		IEnumerator Exchange()
		{
			Debug.Log ("こうかんしました");
			Debug.LogWarning ("こうかんしたID "+exchangecard.id);
			// Only DB_DATA_NOTHING gets its own message; the dialog goes on to the result
			// view only when no error was reported.
			bool failed = false;
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIExchangeCard(exchangeticketid,exchangecard.id,(error) =>
				{
					failed = true;
					switch (error)
					{
						case APIErrorCode.DB_DATA_NOTHING:
							{
								SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("アイテム使用", "使用期限が切れています。", "OK", () =>
								{
									
								});
								break;
							}
					}
				}));
			if (failed)
				yield break;

			// The layout is swapped inside OnComplete, while the panel is at scale zero, so the
			// change is hidden between the shrink and the grow.
			float time = 0.2f;
			var rt = mDialog.GetComponent<RectTransform>();
			rt.DOScale(Vector2.zero, time).SetEase(Define.EASE_OUT).OnComplete(() =>
				{
					ExchangeResult();
					rt.DOScale(Vector2.one, time).SetEase(Define.EASE_IN);
				});
			yield return null;
		}

		/// <summary>
		/// The optional action runs before this object is destroyed, once the 0.2 second shrink has
		/// finished.
		/// </summary>
		private void ScallingDeleate(System.Action action=null)
		{
			float time = 0.2f;
			var rt = mDialog.GetComponent<RectTransform>();
			rt.DOScale(Vector2.zero, time).SetEase(Define.EASE_OUT).OnComplete(() =>
				{
					if (action != null)
						action();
					Destroy(gameObject);
				});
		}


	}
}
