/*
 * Shows one card in a zoom view that can be closed or toggled between two poses. The card image
 * comes either from an asset-bundle sprite or from an ImageBaseCard instantiated under the card
 * transform.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
	public class CardZoom : MonoBehaviour
	{
		[SerializeField]
		Transform mTransformCard;
		[SerializeField]
		GameObject imageBase;

		const float SECOND_ROTATION = 0.25f;

		bool isZoom = false;

		public void SetSprite (string name)
		{
			Sprite s = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle (name);
			// If no sprite is found, the current image stays.
			if (s != null) {
				mTransformCard.GetComponent<Image> ().sprite = s;
			}
		}
		public void SetSprite(UserCard uc)
		{
			Debug.Log ("uc.evolution:" + uc.evolution);
			GameObject sprite = Utility.Instantiate (imageBase, mTransformCard.transform, true, string.Empty);
           sprite.GetComponent<ImageBaseCard>().SetCardGraphic_User(uc, mTransformCard.gameObject);
            sprite.GetComponent<ImageBaseCard>().SetImageBaseScale(mTransformCard.gameObject); 
        }

		public void onClickClose ()
		{
			SoundManager.instance.playSe (SE.CANCEL);
			Destroy (this.gameObject);
		}

		/// <summary>
		/// Each tap flips the pose. The zoomed pose is scale 1 turned 90°; the normal pose is scale
		/// 0.6 and upright. Join runs the scale and the rotation together over 0.25 s.
		/// </summary>
		public void onClickRotation ()
		{
			SoundManager.instance.playSe (SE.ENTER);
			isZoom = !isZoom;
			Sequence seq = DOTween.Sequence ();
 
			if (isZoom) {
				seq.Append (mTransformCard.DOScale (1.0f, SECOND_ROTATION));
				seq.Join (mTransformCard.DORotate (new Vector3 (0, 0, 90f), SECOND_ROTATION));
			} else {
				seq.Append (mTransformCard.DOScale (0.6f, SECOND_ROTATION));
				seq.Join (mTransformCard.DORotate (new Vector3 (0, 0, 0), SECOND_ROTATION));
			}
		}
	}
}
