using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// 文字の縁取り
	/// </summary>
	public class UguiRichOutline : Outline
	{
	}
}
