namespace BL
{
	/// <summary>
	/// BGM(SoundManager.bgmClipの番号)
	/// </summary>
	public enum BGM
	{
		TITLE,
	}
}
