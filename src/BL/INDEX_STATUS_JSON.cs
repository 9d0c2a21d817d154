/*
 * Holds the login status values, with zero meaning no status.
 */
namespace BL
{
	/// <summary>
	/// ログイン応答のindex_0
	/// </summary>
	public static class INDEX_STATUS_JSON
	{
		public enum STATUS
		{
			NONE = 0,
			DATA_EXIST_NORMAL = 1,
		}
	}
}
