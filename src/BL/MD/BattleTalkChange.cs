/*
 * Plain container for a character's battle line tied to a transformation stage or to attacking or
 * taking damage; there is no JSON parsing, and CHANGE_TYPE values start at 1.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleTalkChange
	{
		public enum CHANGE_TYPE
		{
			CHANGE_BEFORE_FIRST = 1,    // まだ変身してません		
			CHANGE_BEFORE_AFTER = 2,    // まだ変身してません	
			CHANGING_FIRST = 3,         // 変身してください	
			CHANGING_AFTER = 4,         // 変身してください	
			CHANGE_AFTER_FIRST = 5,     // 変身しました	
			CHANGE_AFTER_AFTER = 6,     // 変身しました	
			GAYA_ATTACK = 7,			// 攻撃時	
			GAYA_DAMAGE = 8,			// 被ダメージ時
		}

		public int id;
		public int characterId;
		public CHANGE_TYPE type;
		public string text;

		public BattleTalkChange()
		{
		}
	}
}
