/*
 * Plain container for a character's battle line for the first or a later turn, typed by
 * QuestBattleMain.TalkType.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleTalkNormal
	{
		public enum TURN
		{
			FIRST= 1,				// 1ターン目		
			AFTER = 2,				// 2ターン目
		}

		public int id;
		public int characterId;
		public TURN turn;
		public QuestBattleMain.TalkType type;
		public string text;

		public BattleTalkNormal()
		{
		}
	}
}
