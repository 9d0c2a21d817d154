/*
 * Fills one team panel with its five cards, leader skill and team number, and wires each card so a
 * tap opens the card edit list for that slot. SetInformation shows the working copy tempUserDeck
 * instead of the saved deck when the 1-based deckNumber equals selectdeck, which
 * QuestDeckSelect.ViewDecks sets to the PlayerPrefs deck id for the duration of the build.
 */
namespace BL
{
	using BL.MD;
	using UnityEngine;
	using UnityEngine.UI;

	public class DeckSetNew : MonoBehaviour
	{
		[SerializeField] private DeckCard		mCard1 = null;
		[SerializeField] private DeckCard		mCard2 = null;
		[SerializeField] private DeckCard		mCard3 = null;
		[SerializeField] private DeckCard		mCard4 = null;
		[SerializeField] private DeckCard		mCard5 = null;
		[SerializeField] private Text			mLeaderSkillInfo = null;
		[SerializeField] private Text			mLeaderSkillName = null;
		[SerializeField] private Text			mTextTeamName    = null;

		// デッキの内容を指定部分へセット
		public void SetInformation(int deckNumber, bool isTutorial = false)
		{
			UserDeck ud;	// デフォルトは元データを代入

			if(Singleton<UserData>.instance.tempUserDeck == null)
			{
				// UserDataが設定されていない場合定数表示(初期表示)
				ud = Singleton<UserData>.instance.userDecks[ deckNumber - 1];
			}
			else
			{
				// 上記以外で代入するデータを決める
				if( deckNumber == Singleton<UserData>.instance.selectdeck)
				{
					// 現在選択中チームなら
					ud = Singleton<UserData>.instance.tempUserDeck;
				}
				else
				{
					// そうでなければ通常通りのデータ提供
					ud = Singleton<UserData>.instance.userDecks[ deckNumber - 1];
				}
			}

			// カード１枚目
			UserCard card1 = Singleton<UserData>.instance.GetCardkById(ud.cards[0]);	
			// ud.cards needs at least five entries; each callback captures ud, so an edit opened
			// from the selected panel starts from the working copy.
			mCard1.SetUp(1, card1, () => GoDeckEdit(deckNumber, ud, 0), isTutorial);

			// カード２枚目 
			mCard2.SetUp(2, Singleton<UserData>.instance.GetCardkById(ud.cards[1]), () => GoDeckEdit(deckNumber, ud, 1), isTutorial);
			
			// カード３枚目
			mCard3.SetUp(3, Singleton<UserData>.instance.GetCardkById(ud.cards[2]), () => GoDeckEdit(deckNumber, ud, 2), isTutorial);
			
			// カード４枚目
			mCard4.SetUp(4, Singleton<UserData>.instance.GetCardkById(ud.cards[3]), () => GoDeckEdit(deckNumber, ud, 3), isTutorial);
			
			// カード５枚目
			mCard5.SetUp(5, Singleton<UserData>.instance.GetCardkById(ud.cards[4]), () => GoDeckEdit(deckNumber, ud, 4), isTutorial);

			// リーダースキル
			if (card1!=null)
			{
				// The leader skill comes from the first card only; an empty first slot leaves both
				// texts blank.
				mLeaderSkillName.text = string.Format("{0}", card1.GetLeaderSkill().name);
				mLeaderSkillInfo.text = string.Format("{0}", card1.GetLeaderSkill().flavor);
			}
			else
			{
				mLeaderSkillName.text = string.Format("{0}", string.Empty);
				mLeaderSkillInfo.text = string.Format("{0}", string.Empty);
			}

			// チーム
			mTextTeamName.text = string.Format("TEAM:{0:D2}", deckNumber);
		}

		private static void GoDeckEdit(int deckNumber, UserDeck ud, int deckSelectNumber)
		{
			SoundManager.instance.playSe (SE.ENTER, 0, false);
			// Stores the 1-based deck number, the card id in the tapped slot (or 0 when the list
			// is shorter), and the slot as 1 to 5.
			PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_ID, deckNumber);
			PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_CARD_ID,
				ud.cards.Count > deckSelectNumber ? ud.cards[deckSelectNumber] : 0);
			PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER, deckSelectNumber + 1);
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaDeckEditList);
		}
	}
}
