namespace BL
{
	/// <summary>
	/// ガチャバナーのページ送り
	/// </summary>
	public class DescriptionRotation : ScrollSnapSelector
	{
	}
}
