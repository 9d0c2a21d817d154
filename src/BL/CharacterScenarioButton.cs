/*
 * Fills one scenario list entry: picks the button and gray-out sprites by partner id, shows the
 * count, name and new badge, and leaves only one of the release and scenario buttons clickable
 * depending on release state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BL;

namespace BL {
	public class CharacterScenarioButton : MonoBehaviour {
		[SerializeField]
		private Button buttonRelease;
		[SerializeField]
		private Text textScenarioName;
		[SerializeField]
		private GameObject gameObjectNew;
		[SerializeField]
		private Button buttonScenario;
		[SerializeField]
		private UnityEngine.UI.Image mImageGrayOut;
		[SerializeField]
		private UnityEngine.UI.Text mTextCount;

		[SerializeField]
		private List<Sprite> listSpriteButton = new List<Sprite>();

		public Button ButtonScenario {
			get {
				return buttonScenario;
			}
		}

		public void Set(string scenarioName, bool isRelease, bool isNew, int partnerId, string count, System.Action action = null) {
			var image = buttonScenario.GetComponent<UnityEngine.UI.Image>();
			// The sprite list is indexed from partner id 2, so partnerId must be at least 2 and
			// inside the list: partner 2 uses element 0, partner 3 element 1.
			image.sprite = listSpriteButton[partnerId-2];
			mImageGrayOut.sprite = listSpriteButton[partnerId-2];

			mTextCount.text = count;
			
			textScenarioName.text = scenarioName;
			buttonRelease.interactable = !isRelease;
			buttonScenario.interactable = isRelease;
			// Old listeners are cleared first so repeated Set calls don't stack handlers; with a
			// null action the existing listeners stay as they are.
			if (action != null) {
				buttonRelease.onClick.RemoveAllListeners();
				buttonRelease.onClick.AddListener(() => {
					action();
					return;
				});
			}
			gameObjectNew.SetActive(isNew);
		}
	}
}
