/*
 * Pops a dialog in by scaling its base image from zero to full size. The cancel button plays a
 * cancel sound and shrinks the image back to zero; once that tween completes, the caller's action
 * runs and the dialog is destroyed.
 */
namespace BL
{
	using System;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	public class InputFailedDialog : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private GameObject baseImage;
		[SerializeField]
		private Button cancelButton;
		#endregion

		public void SetUp(Action cancelAction)
		{
            // Each SetUp call adds another listener, so it should run once per dialog.
            cancelButton.onClick.AddListener(() =>
				{
                    SoundManager.instance.playSe(SE.CANCEL);

					closeAction(cancelAction);
				});

			var rTransform = baseImage.GetComponent<RectTransform>();
			rTransform.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			rTransform.localScale = Vector3.zero;
		}

		private void closeAction(Action action)
		{
			var rtrans = baseImage.GetComponent<RectTransform>();
			rtrans.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(() =>
				{
					if(action != null)
						action();

                    Destroy(gameObject);
				});
		}
	}
}
