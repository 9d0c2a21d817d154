/*
 * Configures a Button and its label in one call; the position and size overloads set the
 * RectTransform and then pass to Setup(label, action), which fills missing references from this
 * object and adds the click listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class IXVEBEXButton : MonoBehaviour 
{
	[SerializeField]
	public Button	button;
	[SerializeField]
	public Text		text;

	void Start () 
	{
	}

	void Update () 
	{
	}

	public void Setup(string label, float x, float y, float w = 0.0f, float h = 0.0f, System.Action action = null)
	{
		Setup(label, new Vector3(x, y), new Vector2(w, h), action);
	}

	public void Setup(string label, Vector2 pos, Vector2 size, System.Action action = null)
	{
		RectTransform rect = button.GetComponent<RectTransform>();
		rect.localPosition = new Vector3(pos.x, pos.y);
		// A zero width or height, as the float overload's defaults give, falls back to 200 by 40.
		if (size.x == 0.0f || size.y == 0.0f)
		{
			rect.sizeDelta = new Vector2(200.0f, 40.0f);
		}
		else
		{
			rect.sizeDelta = size;
		}
		Setup(label, action);
	}

	public void Setup(System.Action action)
	{
		Setup(null, action);
	}

	public void Setup(string label, System.Action action)
	{
		if (button == null)
		{
			button = gameObject.GetComponent<Button>();
		}
		if (text == null)
		{
			text = gameObject.GetComponentInChildren<Text>();
		}
		if (!string.IsNullOrEmpty(label))
		{
			text.text = label;
		}
		// Listeners accumulate: after a second Setup one click runs both actions.
		button.onClick.AddListener(() =>
		{
			if (action != null)
			{
				action();
			}
		});
	}
}
