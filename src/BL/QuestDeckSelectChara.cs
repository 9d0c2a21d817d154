/*
 * Switches a card view between two layouts when QuestDeckSelect broadcasts
 * "CardInformation_ChangeView", showing mType1 for Type1 and mType2 for Type2.
 */
namespace BL
{
		using System;
		using com.ootii.Messages;
		using UnityEngine;

		public class QuestDeckSelectChara : MonoBehaviour
		{
			[SerializeField] private GameObject mType1 = null;
			[SerializeField] private GameObject mType2 = null;

			private void Start()
			{
				MessageDispatcher.AddListener("CardInformation_ChangeView", ChangeView);
			}

			// ボタンタッチを受けてview切り替え
			void ChangeView(IMessage rMessage)
			{
				// The data must be an enum name string, since Enum.Parse throws on anything else;
				// either object may be left unset.
				QuestDeckSelect.CharaViewType viewType = (QuestDeckSelect.CharaViewType) Enum.Parse(typeof(QuestDeckSelect.CharaViewType), (string) rMessage.Data);

				switch (viewType)
				{
					case QuestDeckSelect.CharaViewType.Type1:
						if (mType1 != null)
						{
							mType1.SetActive(true);
						}
						if (mType2 != null)
						{
							mType2.SetActive(false);
						}
						break;
					case QuestDeckSelect.CharaViewType.Type2:
						if (mType1 != null)
						{
							mType1.SetActive(false);
						}
						if (mType2 != null)
						{
							mType2.SetActive(true);
						}
						break;
					default:
						break;
				}
			}
		}
}
