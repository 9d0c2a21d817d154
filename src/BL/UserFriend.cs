/*
 * Holds a friend's profile with their displayed card stored as flat fields. The card, its level
 * and its character are rebuilt from those fields on demand.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserFriend
	{
		public int id;
		public FriendType type;
		public string name;
		public long openUniqueId;
		public int userLevel;
		public int masterCardId;
		public int skillId;
		public int skillLevel;
		public int leaderSkillId;
		public int leaderSkillLevel;
		public string message;
		public string lastLoginString;
		public int cardRebirthCount;
		public int cardTreeProgress;
		public int addTreeHp;
		public int addTreeAtk;
		public int addTreeDef;
		public int cardExp;

		public UserFriend()
		{
		}

		public int cardLevel
		{
			get
			{
				// Builds a new card on every access, so repeated reads repeat the work.
				return friendCard.GetLevel();
			}
		}

		public DateTime lastLogin
		{
			get
			{
				// Parses on every access. DateTime.Parse throws if lastLoginString is null or
				// cannot be parsed.
				return DateTime.Parse(lastLoginString);
			}
		}

		public int characterId
		{
			get
			{
				return friendCard.GetCharaTypeId();
			}
		}

		public UserCard friendCard
		{
			get
			{
				// The card has no unique id (0) and carries only the fields copied here, so it is
				// a snapshot and not an owned card.
				var card = new UserCard();
				card.addTreeAtk = addTreeAtk;
				card.addTreeDef = addTreeDef;
				card.addTreeHp = addTreeHp;
				card.exp = cardExp;
				card.cardId = masterCardId;
				card.uniqueId = 0;
				card.skillLevel = skillLevel;
				card.rebirthCount = cardRebirthCount;
				return card;
			}
		}

		public enum FriendType
		{
			FRIEND = 1,
			FAVORITE = 2,
			OTHERS = 3,
			TO_REQUEST = 4,
			FROM_REQUEST = 5,
		}
	}
}
