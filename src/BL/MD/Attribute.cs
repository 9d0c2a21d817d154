namespace BL.MD
{
	/// <summary>
	/// 属性(1から、QuestBattleDefineのTYPE1～4の順)
	/// </summary>
	public enum Attribute
	{
		///<summary>パワー</summary>
		ATTACK = 1,
		///<summary>バランス</summary>
		BALANCE = 2,
		///<summary>ディフェンス</summary>
		DEFENSE = 3,
		///<summary>ヘルス</summary>
		HP = 4,
	}
}
