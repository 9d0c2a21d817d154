/*
 * Loads an image from the Android package's assets asynchronously and, when it arrives, sets it as
 * the sprite of a given UI Image; callers get no callback or result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    // リソースマネージャ
	public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
    {
        public void GetSprite(string path, Image img)
        {
            StartCoroutine(LoadTexture(path, img));
        }
        /// <summary>
        /// キャッシュ取得メソッド
        /// </summary>
        /// <param name="_path">リソースのパス</param>
        private IEnumerator LoadTexture(string _path, Image img)
        {
            string path = string.Empty;
            // Builds a jar:file URL into the assets folder of the package at Application.dataPath,
            // so _path must be relative to that folder.
            path = "jar:file://" + Application.dataPath + "!/assets/" + _path;

            WWW www = new WWW(path);

            yield return www;

            // A destroyed Image or any load error leaves the sprite unchanged.
            if (img && string.IsNullOrEmpty(www.error))
            {
                var tex = www.texture;
                img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2());
            }
        }
    }
}
