/*
 * Mission list tile that shows a title and a clear marker and opens a dialog when touched. For an
 * uncleared mission it opens a yes/no dialog whose yes button moves to the screen stored with the
 * mission; for a cleared one it opens a plain OK dialog with the message. SetInformation must run
 * before any touch, because it supplies the message, the clear state and the target screen.
 */
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
    public class MissionPanel: MonoBehaviour
    {
        /// <summary>
        /// Values 0 and 1 match the clear flag read from the panel data.
        /// </summary>
        public enum Mission
        {
            NOTCLEAR,
            CLEAR,
        }
        #region Fields
        int clear;
        int screenname;
        string dialogmessage;
        private ScreenName screen;
        [SerializeField] private Text clearmoji;
        [SerializeField] private Text paneltitle;

        #endregion

        #region Member Methods
        public void SetInformation(Panel mpanel)
        {
            paneltitle.text = mpanel.title;
            dialogmessage = mpanel.message;
            clear = mpanel.clear;
            screen = mpanel.screenname;
            CheckClear();
        }

        void CheckClear()
        {
            // Only a clear value of exactly 1 shows the marker.
            clearmoji.enabled = clear == 1 ? true : false;
        }

        public void OnTouchPanel()
        {
            // Clear values other than 0 or 1 open nothing.
            switch (clear)
			{
                case (int)Mission.NOTCLEAR:
                    SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog("ミッション詳細", dialogmessage,
                            "ＤＯ", () =>
                            {
                                Debug.Log("はいが押された");
                                // screen was stored by SetInformation from the panel's screen
                                // name.
                                SingletonMonoBehaviour<ScreenManager>.instance.Next(screen);
                            }
                            , "閉じる", () =>
                            {
                                Debug.Log("いいえが押された");
                            }
                        ,
                        IXVEBEXManager.ModalDialogType.BROWSER,
                        null, TextAnchor.MiddleCenter
                        );
                    break;
                case (int)Mission.CLEAR:
                    // Cleared missions show the message only, with an empty title, an empty button
                    // label and no callback.
                    SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("", dialogmessage, "", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
                    break;
			}
        }
        #endregion
    }
}
