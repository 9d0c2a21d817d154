using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// 透明部分はタップに反応しないImage(alphaHitTestMinimumThresholdを使う)
	/// </summary>
	public class ImageAlphaThreshold : Image
	{
	}
}
