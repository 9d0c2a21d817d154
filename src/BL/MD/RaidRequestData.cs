/*
 * A plain serializable record of a raid's enemy name and HP, its outcome, raid name, difficulty
 * and end time.
 */
using UnityEngine;
using System;
using BL;

namespace BL.MD {
	[System.Serializable]
	public class RaidRequestData {
		//raid_end.data$

		public string raidEnemyName;
		public int raidEnemyHp;
		public int raidEnemyMaxHp;
		public bool raidWin;
		public string raidName;
		public string raidDifficulty;
		public int raidEndTime;
	}
}
