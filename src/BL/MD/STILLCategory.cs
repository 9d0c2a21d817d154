namespace BL.MD
{
	/// <summary>
	/// スチルの分類
	/// </summary>
	public enum STILLCategory
	{
	}
}
