/*
 * Holds a player's own raid rank and total points, plus a list of ranking rows whose properties
 * are read-only outside the row class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BL;

namespace BL.MD {
	[System.Serializable]
	public class RaidRanking {

		public int ranking;
		public int totalPoint;
		public List<RankingList> rankingList;

		public class RankingList{
			public int ranking {
				get;
				private set;
			}
			
			public string playerName {
				get;
				private set;
			}
			
			public int totalPoint {
				get;
				private set;
			}
		}
	}
}
