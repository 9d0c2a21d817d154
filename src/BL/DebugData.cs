/*
 * Singleton of raid, attack and win settings and two character ids, with a helper that raises the
 * partner level between the characters of two user cards.
 */
using BL;

namespace BL
{
	public class DebugData : Singleton<DebugData>
	{
		public int raidPoint { get; set; }
		public bool isAllAtack { get; set; }
		public bool isWin { get; set; }
		public int selectCharaId1;
		public int selectCharaId2;

		/// <summary>
		/// ユーザーパートナー☆生成
		/// </summary>
		public void addUserPartner(int id1, int id2, int value)
		{
			UserData userData = Singleton<UserData>.instance;

			int charaId1 = userData.GetCardkById(id1).GetCharaTypeId();
			int charaId2 = userData.GetCardkById(id2).GetCharaTypeId();

			UserPartner uPartner = userData.GetUserPartner(charaId1, charaId2);
			// The level is capped only from above, so 95 plus 10 stores 100, while a negative
			// value can push it below zero.
			uPartner.lv += value;
			if (uPartner.lv >= 100) uPartner.lv = 100;
		}
	}
}
