namespace BL
{
	/// <summary>
	/// ガチャのタブ(0と-1は選択なし)。Gacha.coTabStateAfterGacha が FREE 0→1, RAREGACHA 1→3,
	/// EVENTGACHA 2→4 に変換し、QuestEventBattleSelect のバナーはイベントタブに 4 を渡す。
	/// </summary>
	public enum CATEGORY
	{
		FREE = 1,
		RARE = 3,
		EVENT = 4,
	}
}
