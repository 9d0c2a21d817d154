/*
 * Raises the selected tab and lowers the others, working either on tab images or on icon
 * positions, and Start picks the mode from TabUpDownPos. togglelist[i] is paired by index with
 * imglist[i] or IconList[i], so each paired list must be at least as long as togglelist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class ToolvarTab : MonoBehaviour
    {
        [SerializeField]
        private List<Toggle> togglelist;
        [SerializeField]
        private List<Image> imglist;
        [SerializeField]
        private List<GameObject> IconList;
        [SerializeField]
        private bool TabUpDownPos;

        /// <summary>
        /// These are serialized defaults, and values set in the inspector replace 23 and 15.
        /// </summary>
        [SerializeField]
        private float IconUp = 23, IconDown = 15;

        //Rectのみを変更するため、Canvasでの表示の一番下から下記参照
        //Tabの上げ下げを調整するのはここ
        //付け根設定はinspectorのTab上げ下げposition
        private const float tabup = -1.85f;

        /// <summary>
        /// Values are negated when applied, so a selected tab's top offset becomes 1.85 and an
        /// unselected one's becomes -2.
        /// </summary>
        private const float tabdown = 2;

        void Start()
        {
            if (TabUpDownPos)
            {
                TabUpDown_Pos();
            }
            else
            {
                TabUpDown();               
            }
        }

        /// <summary>
        /// Only the y of offsetMax changes and x is kept, so each tab's top edge moves while its
        /// other edges stay put.
        /// </summary>
        public void TabUpDown()
        {
            foreach (var tog in togglelist.Select((value, index) => new { value, index }))
            {
                var tabimgrect = imglist[tog.index].GetComponent<RectTransform>();

                //一時変数
                float value;

                //IsOnにより値を代入
                value = (togglelist[tog.index].isOn) ? tabup : tabdown;

                //タブ付け根の調整、maxにより、座標指定Vector2(x, value)
                tabimgrect.offsetMax = new Vector2(tabimgrect.offsetMax.x, value * -1);
            }
        }

        /// <summary>
        /// Sets each icon's local y to IconUp when its toggle is on and IconDown otherwise.
        /// Assigning a Vector2 sets local z to 0.
        /// </summary>
        public void TabUpDown_Pos()
        {
            foreach (var tog in togglelist.Select((value, index) => new { value, index }))
            {
                var rect = IconList[tog.index].GetComponent<RectTransform>();

                //一時変数
                float value;

                //IsOnにより値を代入
                value = togglelist[tog.index].isOn ? IconUp : IconDown;

                //アイコン位置の調整、座標指定Vector2(x, value)
                rect.transform.localPosition = new Vector2(rect.transform.localPosition.x, value); 
            }
        }
    }
}
