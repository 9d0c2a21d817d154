/*
 * Singleton that lets other code show or hide its GameObject and destroy that object's children.
 */
using UnityEngine;

namespace BL
{
    public class Front : SingletonMonoBehaviour<Front>
    {
        //---外部から使う---

        //公開メソッド
        //-アクティブにする
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        //子供を削除する.
        public void DestroyChildren()
        {
            gameObject.DestroyChildren();
        }
    }
}
