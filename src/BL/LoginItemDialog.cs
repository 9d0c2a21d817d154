/*
 * Shows a pop-up dialog that lists login-bonus items. Awake hides the item template, scales the
 * dialog in and moves it under the screen manager's dialog parent. One of the fill methods then
 * sets the title and bonus texts and clones the template once per item. AfterClosing wires the
 * close button to scale the dialog out, run the caller's callback and destroy it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class LoginItemDialog : MonoBehaviour
    {
        [SerializeField] GameObject dialog;
        [SerializeField] Button buttonclose;
        [SerializeField] Text textwindowsname;
        [SerializeField] Text textbonus;
        [SerializeField] Text message;
        [SerializeField] Text textitemnaame;
        [SerializeField] Image mItemIcon;
        [SerializeField] GameObject itemobj;
        [SerializeField] GameObject contens;

        void Awake()
        {
            // The template stays inactive, so only the clones made by the fill methods are shown.
            itemobj.SetActive(false);
            RectTransform _rt = dialog.GetComponent<RectTransform>();
            _rt.transform.localScale = Vector3.zero;
            _rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            //ダイアログ制御
            transform.SetParent(ScreenManager.instance.DialogBase, false);
        }

        /// <summary>
        /// Each call adds a listener; on click the dialog scales to zero over 0.2 s, then action
        /// runs just before the dialog is destroyed.
        /// </summary>
        public void AfterClosing(Action action)
        {
            var rt = dialog.GetComponent<RectTransform>();
            buttonclose.onClick.AddListener(() => {
                rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() => { action(); Destroy(gameObject); });
            });
        }

        /// <summary>
        /// Clones the template once per square in loginbonus, in list order; an empty list still
        /// sets the texts but leaves the contents empty.
        /// </summary>
        public void ViewGetItemDialog(string bonusname, List<Square> loginbonus,string msg)
        {
            textwindowsname.text = string.Format("■{0}", bonusname);

            textbonus.text = string.Format("{0}GET!", bonusname);

            foreach (var n in loginbonus)//メダルと10倍メダルBOX ,多いとき
            {
                GameObject obj = Instantiate(itemobj, contens.transform) as GameObject;
                obj.SetActive(true);

                obj.GetComponent<LoginBonusItem>().SetInformation(n);
            }

            //4個以上表示しないようにしたらスクロールが必要
            message.text = msg;
        }

        public void SetInformationC(string title, string bonusname, int n,string msg)
        {
            textwindowsname.text = string.Format("■{0}", title);
            textbonus.text = string.Format("{0}GET!", bonusname);
            // Fills the clones from UserData's loginbonustotals rather than from a list passed in.
            foreach (var i in Singleton<UserData>.instance.loginbonustotals)
            {
                GameObject obj = Instantiate(itemobj, contens.transform) as GameObject;
                obj.SetActive(true);

                obj.GetComponent<LoginBonusItem>().SetInformation(i);
            }
            message.text = msg;
        }

        public void SetInformationD(string title, string bonusname, int n,string msg)
        {
            textwindowsname.text = string.Format("■{0}", title);//ログインボーナス
            textbonus.text = string.Format("{0}", bonusname);//通常ボーナス
            // Only the first two squares of the normal sheet are shown, because count stops the
            // loop once two clones exist.
            int count = 0;
            foreach (var i in Singleton<OtherData>.instance.LoginNormal.listsuare)
            {
                if (count == 2)
                    break;
                GameObject obj = Instantiate(itemobj, contens.transform) as GameObject;
                obj.SetActive(true);

                obj.GetComponent<LoginBonusItem>().SetInformation(i);
                count++;
            }
            //4個以上表示しないようにしたらスクロールが必要
            message.text = msg;//毎日の駐車場からゲットしよう！
        }

        public void SetInformation(Square square)
        {
        }
    }
}
