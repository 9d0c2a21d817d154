using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// PurchaseDialog
	/// </summary>
	public class PurchaseDialog : MonoBehaviour
	{
	}
}
