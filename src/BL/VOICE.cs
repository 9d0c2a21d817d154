namespace BL
{
	/// <summary>
	/// ボイス(SoundManager.voiceClipの番号)
	/// </summary>
	public enum VOICE
	{
	}
}
