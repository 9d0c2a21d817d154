/*
 * Button handlers for a side menu. Each one tells the ScreenManager singleton to replace the
 * current screen with its own target screen: card list, deck select, character list or mix.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class CharaSideMenu : MonoBehaviour
	{
		public void OnCardListButton ()
		{
			ScreenManager du = SingletonMonoBehaviour<ScreenManager>.instance;
			du.ReplaceByScreenName (ScreenName.CardList);
		}

		public void OnDeckSelectButton ()
		{
            ScreenManager du = SingletonMonoBehaviour<ScreenManager>.instance;
            
			du.ReplaceByScreenName (ScreenName.CharaDeckSelect);
        }

		public void OnCharaListButton ()
		{
            ScreenManager du = SingletonMonoBehaviour<ScreenManager>.instance;
			du.ReplaceByScreenName (ScreenName.CharaList);
		}

		public void OnMixButton ()
		{
            ScreenManager du = SingletonMonoBehaviour<ScreenManager>.instance;
			du.ReplaceByScreenName (ScreenName.CharaMix);
		}
	}
}
