/*
 * Holds the library's version string as a compile-time constant.
 */
namespace Utage
{
	public class VersionUtil
	{
		public const string Version = "3.1.1";
	}
}
