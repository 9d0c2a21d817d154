/*
 * Groups raid detail entries, each giving an id, difficulty, stage name, time, and current and
 * maximum HP. Each entry property has a private setter, so code outside RaidList can only read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BL;

namespace BL.MD {
	[System.Serializable]
	public class RaidDetailInfo {
		//	test_battle-> raid_detail_info

		public List<RaidList> raidList;

		public class RaidList{

			public int id {
				get;
				private set;
			}

			public string difficulty {
				get;
				private set;
			}

			public string stageName {
				get;
				private set;
			}

			public int time {
				get;
				private set;
			}

			public int hp {
				get;
				private set;
			}

			public int hpMax {
				get;
				private set;
			}
		}
	}
}
