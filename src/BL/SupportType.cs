namespace BL
{
	/// <summary>
	/// バフ・デバフ(QuestBattleCharacter.battleSupportsの番号、2は拘束)
	/// </summary>
	public enum SupportType
	{
		ATK,
		DEF,
		SEALED,
	}
}
