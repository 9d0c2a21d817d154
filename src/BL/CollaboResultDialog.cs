/*
 * A message dialog whose text and OK behaviour are chosen by DialogSetup from an infoType. It is
 * dismissed by destroying its own GameObject, either through the OK listener or through Close.
 */
using UnityEngine;

namespace BL
{
    public class CollaboResultDialog : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text infoText;
        [SerializeField]
        private UnityEngine.UI.Button okButton;
        [SerializeField]
        private UnityEngine.UI.Button closeButton;

        public enum infoType { Error, Reboot }

        /// <summary>
        /// Error shows an ID-or-password-not-found message and makes OK destroy the dialog. Reboot
        /// asks the player to restart the game and hides OK, which leaves Close as the way to
        /// dismiss it.
        /// </summary>
        public void DialogSetup(infoType it)
        {
            switch (it)
            {
                case infoType.Error:
                    this.infoText.text = "入力されたIDもしくはパスワードが存在しません<br>ご確認のうえサイドご入力をお願いいたします。";
                    okButton.onClick.AddListener(() => {
                        GameObject.Destroy(this.gameObject);
                    });
                    break;
                case infoType.Reboot:
                    this.infoText.text = "ゲームデータの連動を行うためゲームを再起動してください。";
                    okButton.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        public void Close()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
