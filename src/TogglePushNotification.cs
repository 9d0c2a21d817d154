/*
 * A yes/no settings row. SetUp sets the title and the initial pair state, then makes each toggle
 * run its callback only when that toggle turns on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TogglePushNotification : MonoBehaviour
{
	[SerializeField]
	private Toggle ToggleYes = null;
	[SerializeField]
	private Toggle ToggleNo = null;
	[SerializeField]
	private Text TextTitle = null;

	public void SetUp(string title, System.Action buttonYes, System.Action buttonNo, bool isYes)
	{
		TextTitle.text = title;
		ToggleYes.isOn = isYes;
		ToggleNo.isOn = !isYes;

		// The listeners are added after isOn is set, so setting the initial state does not trigger
		// either callback.
		ToggleYes.onValueChanged.AddListener(delegate (bool isOn)
		{
			if (buttonYes != null && isOn)
			{
				buttonYes();
			}
		});

		ToggleNo.onValueChanged.AddListener(delegate (bool isOn)
		{
			if (buttonNo != null && isOn)
			{
				buttonNo();
			}
		});
	}
}
