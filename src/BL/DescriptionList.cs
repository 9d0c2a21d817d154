/*
 * On Start, reparents this object under the screen manager's front layer and hides the beginner
 * object.
 */
namespace BL
{
	using UnityEngine;

	public class DescriptionList : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private GameObject contents;
		[SerializeField]
		private GameObject stillimg;
		[SerializeField]
		private GameObject beginner;
		[SerializeField]
		private CharaMemories memories;
		#endregion
		void Start()
		{
			transform.SetParent(ScreenManager.instance.GetFront().transform);
			beginner.SetActive(false);
		}
	}
}
