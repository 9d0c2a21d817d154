namespace BL
{
	/// <summary>
	/// 味方・敵
	/// </summary>
	public enum BattleSide
	{
		PLAYER_SIDE,
		ENEMY_SIDE,
		PLAYER = PLAYER_SIDE,
	}
}
