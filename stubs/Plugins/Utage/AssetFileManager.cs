// Stand-in for the Utage scenario engine's AssetFileManager and its asset bundle manifest loader
// (namespace Utage): a manifest download is logged and reported done at once (assets are blank here).
using System;
using UnityEngine;

namespace Utage
{
    public class AssetFileManager
    {
        static AssetFileManager instance;

        public static AssetFileManager GetInstance()
        {
            return instance ?? (instance = new AssetFileManager());
        }

        public AssetBundleInfoManager AssetBundleInfoManager { get; } = new AssetBundleInfoManager();
    }

    public class AssetBundleInfoManager
    {
        public void DownloadManifestAsync(string rootUrl, string relativeUrl, Action onComplete, Action onFailed)
        {
            Debug.Log("[Utage] manifest " + rootUrl + relativeUrl);
            if (onComplete != null) onComplete();
        }
    }
}
