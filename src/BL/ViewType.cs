namespace BL
{
	/// <summary>
	/// 大討伐戦TOPの表示(ViewTypeExtの順)
	/// </summary>
	public enum ViewType
	{
		Stage,
		Point,
		Ranking,
	}
}
