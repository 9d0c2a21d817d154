/*
 * A member menu screen. On start it sets the side menu to the TRAINING type with a back action to
 * Home and runs the tutorial step for this screen. Its three buttons each play the enter sound and
 * push the card list, deck select or character list screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BL.MD;

namespace BL
{
    public class Chara : ScreenBase
    {
        [SerializeField]
        private GameObject mMutationSlert;

        #region ScreenBaseメソッド
        protected override IEnumerator ScreenStart()
        {
			string scenename = "メンバー";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.TRAINING, scenename , () => {
				ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
			}, true);


			TutorialManager.instance.MamberTop (1);

            yield break;
        }
        #endregion

        #region イベント
        public void OnCardListButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            ScreenManager.instance.Next(ScreenName.CardList);
        }

        public void OnDeckSelectButton()
        {
            // The tutorial hook runs before the sound and the screen change.
            TutorialManager.instance.Deck1 (0);
            SoundManager.instance.playSe(SE.ENTER);
            ScreenManager.instance.Next(ScreenName.CharaDeckSelect);
        }

        public void OnCharaListButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            ScreenManager.instance.Next(ScreenName.CharaList);
        }
        #endregion
    }
}
