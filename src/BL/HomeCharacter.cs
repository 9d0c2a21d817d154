/*
 * Configures a clickable character image and binds its button to one optional callback. The image
 * comes either from a home-character record (asset-bundle sprite plus colour) or from a file path.
 * Both overloads reuse the image component if it exists and add it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

namespace BL
{
    public class HomeCharacter : MonoBehaviour
    {
        public void SetUp(UserHomeCharacter hc, Action action = null)
        {
            ImageAlphaThreshold image = this.gameObject.GetComponent<ImageAlphaThreshold>();
            if (image == null)
            {
                image = this.gameObject.AddComponent<ImageAlphaThreshold>();
            }
            image.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(hc.image);
            // Sets the image's alpha hit-test threshold to 0.5, so clicks register only by the
            // sprite's alpha at the pointer, not across its whole rectangle.
            image.alphaHitTestMinimumThreshold = 0.5f;
            image.color = Utility.GetRgbColor(hc.color);
            image.SetNativeSize();
            // Removing the old listeners first means calling SetUp again replaces the callback
            // instead of stacking a second one.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (action != null)
                    action();
            });
        }

        public void SetUp(string path,Action action = null)
        {
            ImageAlphaThreshold image = this.gameObject.GetComponent<ImageAlphaThreshold>();
            if (image == null)
            {
                image = this.gameObject.AddComponent<ImageAlphaThreshold>();
            }
            // Only the file name is used as the sprite key; for example, "chara/home_01.png" looks
            // up "home_01".
            Sprite sprite = Utility.GetSprite(Path.GetFileNameWithoutExtension(path));
            // If no sprite is found, the previous sprite and size stay as they were. This overload
            // never touches the colour.
            if (sprite != null)
            {
                image.sprite = sprite;
                image.SetNativeSize();
            }
            image.alphaHitTestMinimumThreshold = 0.5f;
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (action != null)
                    action();
            });
        }
    }
}
