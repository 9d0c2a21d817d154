namespace BL
{
	/// <summary>
	/// ラインナップのdata_type(Utility.ItemTypeの番号)
	/// </summary>
	public enum LineUpType
	{
		Card = 4,
	}
}
