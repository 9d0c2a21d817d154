/*
 * Shows one card's result entry: SetCardInfo lights rarity stars and picks an attribute icon, and
 * SetInfo turns the limit-break, exchange and gray-out overlays on or off by status.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class ResultCard : MonoBehaviour
	{
		[SerializeField] Image grayout;
		[SerializeField] GameObject limitbreakobj;//限界突破obj
		[SerializeField] Text limitbreakinfo;//限界突破
		[SerializeField] Text maxlvtxt;//MAXLv
		[SerializeField] GameObject exchangeobj;//交換可obj
		[SerializeField] Text exchange;//交換可
		[SerializeField] GameObject contents;
		[SerializeField] List<Image> starts = new List<Image>();
		[SerializeField] Image attributeicon;
		[SerializeField] List<Sprite> attributes = new List<Sprite>();

		/// <summary>
		/// カード頁時の状態
		/// </summary>
		public enum CARDSTATUS
		{
			NONE = 0,
			LIMITBREAK,
			EXCHANGE
		}

		/// <summary>
		/// オブジェクト取得
		/// </summary>
		/// <returns>The contents.</returns>
		public GameObject GetContents()
		{
			return contents;
		}

		public void SetCardInfo(int rare, int attribute)
		{
			for (var i = 0; i < starts.Count; i++)
			{
				// Stars are lit from the left up to the rarity: rare 3 with five star images shows
				// the first three; rare 0 or less shows none.
				starts[i].gameObject.SetActive(i < rare);
			}
			// Attributes are 1-based: attribute 1 uses attributes[0], and 0 would index out of
			// range and throw.
			attributeicon.sprite = attributes[attribute - 1];
		}

		/// <summary>
		/// カードデータをUIに挿入する
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="status">Status.</param>
		/// <param name="isgrayout">If set to <c>true</c> isgrayout.</param>
		public void SetInfo(string msg = "", int status = (int)CARDSTATUS.NONE, bool isgrayout = false)
		{
			// A non-empty message is what shows the limit-break text in the LIMITBREAK case.
			var isBreak = msg != string.Empty ? true : false;
			// A status outside the three enum values matches no case and leaves every overlay as
			// it was.
			switch (status)
			{
				case (int)CARDSTATUS.NONE:
					limitbreakobj.SetActive(false);
					exchangeobj.SetActive(false);
					grayout.gameObject.SetActive(false);
					break;
				case (int)CARDSTATUS.LIMITBREAK:
					limitbreakinfo.gameObject.SetActive(isBreak);
					exchangeobj.SetActive(false);
					// Only messages containing "MAXLv" replace the label and show the max-level
					// text; other messages keep the existing label text.
					if (0 <= msg.IndexOf("MAXLv"))
					{
						limitbreakinfo.text = "限界突破";
						maxlvtxt.gameObject.SetActive(true);
						maxlvtxt.text = msg;
					}
					grayout.gameObject.SetActive(isgrayout);
					break;
				case (int)CARDSTATUS.EXCHANGE:
					limitbreakobj.SetActive(false);
					exchangeobj.SetActive(true);
					exchange.text = msg;
					grayout.gameObject.SetActive(false);
					break;
			}
		}
	}
}
