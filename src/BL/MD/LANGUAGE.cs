namespace BL.MD
{
	/// <summary>
	/// 言語
	/// </summary>
	public enum LANGUAGE
	{
		JP,
	}
}
