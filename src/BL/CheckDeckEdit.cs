/*
 * Commits the edited copy of a deck when the player leaves deck editing. Start turns the 1-based
 * deck id in PlayerPrefs into the selectdeck index, and ConfirmationDeck compares tempUserDeck
 * with the saved deck at that index. A changed deck is cloned into userDecks, sent to the server
 * as a comma-separated id list and fetched back before navigating, while an unchanged or missing
 * temp deck navigates right away. Every branch navigates the same way: Reset for Home, Replace
 * when coming from QuestDeckSelect or CharaDeckSelect, otherwise Next.
 */
using UnityEngine;
using System.Collections;

namespace BL
{
	public class CheckDeckEdit : MonoBehaviour
	{
		void Start()
		{
			// E.g. a stored deck id of 1 gives index 0; Start must run before ConfirmationDeck
			// reads selectdeck.
			Singleton<UserData>.instance.selectdeck = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID) - 1;
		}


		public void ConfirmationDeck(ScreenName screen)
		{
			if (Singleton<UserData>.instance.tempUserDeck != null) //デッキ情報が空じゃなかったら
			{
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck]); //ユーザーのデッキ情報を抜き出して比較してるよ
				Debug.Log("equal:" + equal);
				if (!equal) //ユーザーのデッキ情報が同じではなければ
				{
					Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();//この処理を挟むことで" = "がリスト全体の数値を変動させないようにしてるの
					// Cloning again gives temp its own copy, so later edits don't change the saved
					// deck.
					Singleton<UserData>.instance.tempUserDeck = (UserDeck)Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck].Clone();
					//サーバーにデータを送ろうね
					UserDeck ud = Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck]; //ユーザーデッキ情報を取得
					string members = string.Empty;
					foreach (int m in ud.cards) //取得したデッキにあるメンバーを全部取る（cardesはユニークidのリストです）
					{
						members += m.ToString() + ",";
					}
					// Empty slots are included as 0: cards 12, 0, 7 build "12,0,7," and the
					// trailing comma is trimmed.
					members = members.TrimEnd(',');
					StartCoroutine(GetSetDeckData(members, () =>
					{
						if (screen == ScreenName.Home)
						{
							SingletonMonoBehaviour<ScreenManager>.instance.Reset(screen);
						}
						else if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.QuestDeckSelect
							|| SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaDeckSelect)
						{
							SingletonMonoBehaviour<ScreenManager>.instance.Replace(screen);
						}
						else
						{
							SingletonMonoBehaviour<ScreenManager>.instance.Next(screen, null, null);
						}
					}));
					// Navigation waits for the server round trip, so return skips the immediate
					// navigation below.
					return;
				}

				if (screen == ScreenName.Home)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(screen);
				}
				else if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.QuestDeckSelect
					|| SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaDeckSelect)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Replace(screen);
				}
				else
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Next(screen, null, null);
				}

			}
			else
			{
				if (screen == ScreenName.Home)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Reset(screen);
				}
				else if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.QuestDeckSelect
					|| SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaDeckSelect)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Replace(screen);
				}
				else
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Next(screen, null, null);
				}
			}
		}

		/// <summary>
		/// サーバーにデータを送ります！
		/// </summary>
		IEnumerator GetSetDeckData(string member, System.Action action)
		{
			// Sends the 1-based deck id from PlayerPrefs, not the selectdeck index.
			var did = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID).ToString();

			yield return SingletonMonoBehaviour<APIManager>.instance.APISetDeckData(did, member);
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetDeckData();

			if (action != null)
			{
				action();
			}
		}
	}
}
