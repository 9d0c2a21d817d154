namespace BL
{
	/// <summary>
	/// プラットフォーム(PFTypeExtの順)
	/// </summary>
	public enum PFType
	{
		GAMES,
		STORE,
	}
}
