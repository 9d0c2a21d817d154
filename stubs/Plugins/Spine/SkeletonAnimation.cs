// Stand-in for the Spine runtime's SkeletonAnimation component (Spine.Unity): draws nothing; its Update
// advances the animation tracks by game time so Complete/End events fire (see Spine/AnimationState.cs).
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        [System.NonSerialized] AnimationState _state;
        [System.NonSerialized] Skeleton _skeleton;

        public AnimationState state
        {
            get { if (_state == null) _state = new AnimationState(); return _state; }
        }

        public Skeleton skeleton
        {
            get { if (_skeleton == null) _skeleton = new Skeleton(); return _skeleton; }
        }

        public void Initialize(bool overwrite)
        {
            if (overwrite || _state == null)
            {
                _state = new AnimationState();
                _skeleton = new Skeleton();
            }
        }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }
}
