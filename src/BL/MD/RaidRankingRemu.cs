/*
 * Holds the player's raid rank and points with a list of rank brackets. Each bracket has a rank
 * label string, a border point, a rank-in flag and items that each carry an id and a name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BL;

namespace BL.MD {
	[System.Serializable]
	public class RaidRankingRemu {

		public int ranking;
		public int totalPoint;
		public List<RankingList> rankingList;

		public class RankingList{

			public string ranking{
				get;
				private set;
			}

			public int borderPoint{
				get;
				private set;
			}

			public bool isRankIn{
				get;
				private set;
			}

			public List<ItemList> itemList;
			
		}
		
		public class ItemList{

			public ItemList(){

			}

			public int id {
				get;
				private set;
			}

			public string name {
				get;
				private set;
			}
		}
		
	}
}
