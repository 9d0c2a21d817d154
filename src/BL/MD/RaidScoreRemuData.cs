/*
 * Holds the points scored and the rank, plus reward tiers. Each tier has a needed point value, an
 * acquired flag and items that each carry an id and a name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BL;

namespace BL.MD {
	[System.Serializable]
	public class RaidScoreRemuData {

		public int scoreGetPoint;
		public int ranking;
		public List<RemuInfoData> remuInfo;

		public class RemuInfoData{
			
			public int needPoint {
				get;
				private set;
			}
			
			public bool isAcquisition {
				get;
				private set;
			}

			public List<ItemData> item;
		}

		public class ItemData{
			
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
