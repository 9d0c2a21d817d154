/*
 * Shows a mutation cut-in for one character: the old image gets the damage cut-in sprite and both
 * new images get the mutation sprite. A coroutine then waits until the Animator's layer 0 state
 * reaches normalizedTime 1, invokes the callback and destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{

    public class MutationCutin : MonoBehaviour
    {
        #region メンバ変数
        [SerializeField] private Image mImageCharacterOld;
        [SerializeField] private Image mImageCharacterNew1;
        [SerializeField] private Image mImageCharacterNew2;
        #endregion

        #region パブリック関数

        public void SetUp(System.Action action, int characterId)
        {
            this.mImageCharacterOld.sprite = Utility.AssetBundle.GetSpriteCutin(characterId, Utility.CutinType.DAMAGE);
            this.mImageCharacterNew1.sprite = Utility.AssetBundle.GetSpriteCutin(characterId, Utility.CutinType.MUTATION);
            this.mImageCharacterNew2.sprite = Utility.AssetBundle.GetSpriteCutin(characterId, Utility.CutinType.MUTATION);
            this.StartCoroutine(this.CoroutineAnimation(action));
        }
        #endregion

        IEnumerator CoroutineAnimation(System.Action action)
        {
            var animator = this.GetComponent<Animator>();
            while (true)
            {
                var animInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (animInfo.normalizedTime < 1f)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            // A null callback is skipped, but the object is destroyed either way, so callers must
            // not keep using it after the animation ends.
            if (action != null) action();

            Destroy(this.gameObject);
        }
    }

}
