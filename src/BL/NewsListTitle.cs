/*
 * Shows one news row's date and title. HomeNewslist creates these rows and names each one by its
 * news id.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BL
{
    public class NewsListTitle : MonoBehaviour
    {
        [SerializeField]
        private Text mTextData = default;

        [SerializeField]
        private Text mTitle = default;

        public void SetInformation(OtherNews on)
        {
            mTextData.text = string.Format("{0}", on.date);
            mTitle.text = string.Format("{0}", on.title);
        }
    }
}
