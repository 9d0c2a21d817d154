// Stand-in for the Spine runtime's data assets (Spine.Unity SkeletonDataAsset, AtlasAsset): they only hold
// what the game puts in them (atlas text, json text, materials); nothing is parsed.
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        public TextAsset atlasFile;
        public Material[] materials;
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets;
        public TextAsset skeletonJSON;
        public float defaultMix;

        public void Clear()
        {
        }
    }
}
