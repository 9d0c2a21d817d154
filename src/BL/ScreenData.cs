/*
 * Attaches a screen name and a free-form data dictionary to a game object. It stores a scroll
 * position in that dictionary and reads the screen name of the parent object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace BL
{
public class ScreenData : MonoBehaviour
{
	public ScreenName screenName;
	public Dictionary<string,object> data = new Dictionary<string, object>();

	public float ScrollPosition
	{
		get
		{
			float result = 0;
			// Returns 0 when no scroll position has been stored. A value put under this key other
			// than through the setter must be a boxed float, or the unboxing cast throws.
			if (data.ContainsKey("scrollPosition"))
			{
				result = (float) data["scrollPosition"];
			}
			return result;
		}
		set
		{
			data["scrollPosition"] = value;
		}
	}

	public ScreenName ParentScreenName
	{
		get
		{
			// Needs a parent transform that has a ScreenData component; otherwise this access
			// throws.
			ScreenName result = transform.parent.GetComponent<ScreenData>().screenName;
			Debug.Log("paretnScreenName"+result);
			return result;
		}
	}
}
} // namespace BL
