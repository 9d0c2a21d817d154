namespace BL
{
	/// <summary>
	/// SE(SoundManager.seClipの番号)
	/// </summary>
	public enum SE
	{
		ENTER,
		CANCEL,
		WINDOW_OPEN,
		SUBMENU_TEST,
	}
}
