using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// ツリーのスクロール
	/// </summary>
	public class ScrollRectExtention : ScrollRect
	{
	}
}
