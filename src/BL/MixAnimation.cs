/*
 * A short mixing effect that adds four dots to a label, one every 0.8 seconds, and destroys itself
 * after about 3.2 seconds; skipping destroys it at once, which also stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BL;

namespace BL
{
	public class MixAnimation : MonoBehaviour
	{
		[SerializeField]
		private Text TextView;

		void Start()
		{
			StartCoroutine (MixEffect ());
		}
		IEnumerator MixEffect(){
			TextView.text = string.Empty;
			for (int i = 0; i < 4; i++) {
				yield return new WaitForSeconds (0.8f);
				TextView.text += "・"; 
			}
			Destroy (gameObject);
			yield break;
		}

		public void OnSkipButton()
		{
			Destroy (gameObject);
		}
	}
}
