namespace BL
{
	/// <summary>
	/// ミッションのタブ
	/// </summary>
	public enum MissionCategory
	{
		DAILY,
		NORMAL,
		EVENT,
		LOGIN,
	}
}
