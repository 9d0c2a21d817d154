namespace BL
{
	/// <summary>
	/// バトルキャラの状態
	/// </summary>
	public enum CharacterState
	{
		CHAR_INIT,
		CHAR_WAIT,
		CHAR_DEAD,
	}
}
