/*
 * Push notification bit flags; All combines the six bits, 1+2+4+8+16+32 = 63.
 */
using System;

namespace BL
{
	/// <summary>
	/// プッシュ通知設定(PlayerPrefsの初期値63は全てON)
	/// </summary>
	[Flags]
	public enum PushNotificationFlag
	{
		SERVER = 1,
		AP = 2,
		BP = 4,
		EXPEDITION_1 = 8,
		EXPEDITION_2 = 16,
		EXPEDITION_3 = 32,
		All = SERVER | AP | BP | EXPEDITION_1 | EXPEDITION_2 | EXPEDITION_3,
	}
}
