/*
 * Singleton for the title scene root that lets other code show or hide it and call DestroyChildren
 * on its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class SceneTitle : SingletonMonoBehaviour<SceneTitle>
    {
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);

        }

        public void DestroyChildren()
        {
            gameObject.DestroyChildren();
        }
    }
}
