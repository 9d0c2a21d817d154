/*
 * A screen type that adds nothing to ScreenBase; all of its behavior is inherited.
 */
namespace BL
{
	public class GachaWindow : ScreenBase
	{
	}
}
