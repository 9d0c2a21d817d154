/*
 * One level list node: number 3 gives the title 【トークリスト No.03】, the caption shows the required
 * link level, and the button is interactable only when isOpen is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace BL
{
    public class TalkListNode : MonoBehaviour
    {
        [SerializeField] Text TextTitle;
        [SerializeField] Text TextName;
        [SerializeField] ButtonExtention button;

        public void Set(int number,int requireLevel,bool isOpen,Action<int,string> action = null)
        {
            string title = string.Format("【トークリスト No.{0:D2}】",number);
            TextTitle.text = title;
            TextName.text = string.Format("リンクLv{0}で解放", requireLevel);
            button.SetInteractable(isOpen);

            if (action != null)
            {
                // A click hands back the node number and the formatted title, which CharaTalkList
                // uses as the talk level and the header.
                button.onClick.AddListener(()=> { action(number,title); });
            }
        }
    }
}
