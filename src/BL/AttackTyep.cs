namespace BL
{
	/// <summary>
	/// 攻撃の種類
	/// </summary>
	public enum AttackTyep
	{
		NORMAL,
		SKILL,
		ADD,
	}
}
