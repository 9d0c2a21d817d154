/*
 * One still thumbnail for a memory entry. SetUp shows its small image from the loaded asset
 * bundle, or a placeholder with a disabled button when the entry has no still. Tapping reports the
 * view through APIStillCountUp, clears the new mark and opens the full still on the front layer;
 * tapping that overlay runs the stored action and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace BL
{
    public class MemoriesStill : MonoBehaviour
    {
        [SerializeField] Button mButton;
        [SerializeField] GameObject mNew;

        [SerializeField] GameObject mStill;
        [SerializeField] GameObject mNoImage;
        [SerializeField] Image mImageSmall;

        UserMemories userMemories;
        System.Action action;
        public void SetUp(UserMemories _userMemories, System.Action _action = null)
        {
            userMemories = _userMemories;
            mImageSmall.enabled = true;
            if (_userMemories.still_holder != 0)
            {
                // The sprite comes from an asset bundle, so the bundle for image must already be
                // downloaded, as CharaMemories does before creating cells.
                mImageSmall.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(userMemories.image);
            }

            action = _action;
            // The new mark needs an entry that has a still and a count of 0.
            mNew.SetActive(_userMemories.count == 0 && _userMemories.still_holder > 0);
            mNoImage.SetActive(_userMemories.still_holder == 0);
            mButton.interactable = !(_userMemories.still_holder == 0);
            mButton.onClick.AddListener(delegate
            {
                SoundManager.instance.playSe(SE.ENTER);
                StartCoroutine(coStillCountUp(_userMemories.id));
            });
        }

        IEnumerator coStillCountUp(int id)
        {
            // The mark is cleared and the overlay opened only after the API call completes.
            yield return SingletonMonoBehaviour<APIManager>.instance.APIStillCountUp(id);
            mNew.SetActive(false);
            ViewStill();
        }

        public void ViewStill()
        {
            var go = Utility.Instantiate(mStill, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true, string.Empty);
            go.transform.Find("ImageStill").GetComponent<Image>().sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(userMemories.image);

            SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(userMemories.image);

            go.GetComponent<Button>().onClick.AddListener(delegate
            {
                // The close action runs before the overlay is destroyed; CharaMemories passes
                // coInit here, which fetches again and rebuilds its titles.
                if (action != null)
                    action();
                SoundManager.instance.playSe(SE.ENTER);
                Destroy(go.gameObject);
            });
        }
    }
}
