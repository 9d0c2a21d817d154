/*
 * Maps a PFType, by its integer value, to one of two display labels; any value other than 0 or 1
 * throws IndexOutOfRangeException.
 */
namespace BL
{
	public static class PFTypeExt
	{
		public static string ObtainStatus(this PFType value)
		{
			string[] status = new string[]
			{
				"DMMGAMES版"
				,"アプリ版"
			};
			return status[(int)value];
		}
	}
}
