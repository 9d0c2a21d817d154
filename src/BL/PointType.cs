namespace BL
{
	/// <summary>
	/// ポイント種別(PointTypeExtの順)
	/// </summary>
	public enum PointType
	{
		AP,
		BP,
	}
}
