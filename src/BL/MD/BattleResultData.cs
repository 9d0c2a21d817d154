/*
 * Serializable holder for a battle's exp gains, raid point, raid enemy state and character
 * progress, shaped by the nested RaidInfo, CharacterData and NextLevel types. It has no parsing
 * code, only parameterless constructors. The character and level records expose their values
 * through properties with private setters.
 */
using UnityEngine;
using System.Collections.Generic;
// シリアライズを使う
using System;
using BL;

namespace BL.MD
{
	[System.Serializable]
	public class BattleResultData
	{
        public int getExp;
        public int getExpMvp;
        public int getRaidPoint;
        public RaidInfo raidInfo;
        public CharacterData mainCharacter;
		public List<CharacterData> character;

		public BattleResultData()
		{
		}

		public class RaidInfo
		{
			public string raidEnemyName;
			public int raidEnemyHp;
			public int raidEnemyMaxHp;
			public bool raidWin;
			public bool raidReliefRequest;
			public RaidInfo()
			{
			}
		}
		public class CharacterData
		{
			public int id { get; private set; }
			public string name { get; private set; }
			public int lv { get; private set; }
			public bool isMVP { get; private set; }
			public int exp { get; private set; }
			public int nextExp { get; private set; }
			public List<NextLevel> nextLv;

			public CharacterData()
			{
			}
		}
		public class NextLevel
		{
			public int lv { get; private set; }
			public int nextExp { get; private set; }

			public NextLevel()
			{
			}
		}
    }
}
