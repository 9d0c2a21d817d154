/*
 * Shows a screen's number, enum name and display text as an overlay that stays opaque for two
 * seconds, fades over one second, then deactivates.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
	public class DebugScreenName : MonoBehaviour {
		
		[SerializeField] private CanvasGroup		group;
		[SerializeField] private Text				text;
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		}
		
		public void ViewName( ScreenName name ) {
			gameObject.SetActive (true);
			
			// Stops any running fade, so that its completion cannot hide the new label early.
			group.DOKill ();
			group.alpha = 1.0f;
			
			text.text = ((int)name).ToString () + " - " + name.ToString () + "\n「" + SingletonMonoBehaviour<ScreenManager>.instance.GetScreenNameText(name) + "」";
			
			group.DOFade (0.0f, 1.0f).SetDelay (2.0f).SetEase (Ease.Linear).OnComplete (() => {
				gameObject.SetActive (false);
			});
		}
	}
}
