/*
 * Groups tree entry lists by rarity and returns the list for a requested rarity. The JSON
 * constructor reads nothing, so the lists stay null until they are assigned.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BL.MD
{
	[Serializable]
	public class TreeType
	{
		public List<TreeTypeTable> rare5_1; //4つ星
		public List<TreeTypeTable> rare4_1; //3つ星
		public List<TreeTypeTable> rare3_1; //2つ星

		public TreeType () { }
		public TreeType (JsonNode jn)
		{
		}

		/// <summary>
		/// レアリティのTreeを返す
		/// </summary>
		/// <returns>The tree type table.</returns>
		/// <param name="rarity">Rarity.</param>
		public List<TreeTypeTable> GetTreeTypeTable (int rarity)
		{
			UnityEngine.Debug.Log("rarity// " + rarity);
			// Rarity 3, 4 and 5 map to rare3_1, rare4_1 and rare5_1. Any other value, such as 0 or
			// 6, falls back to rare3_1. Every call logs the rarity it was given.
			switch (rarity) {
			case 3:
					UnityEngine.Debug.Log("rarity3// " + rarity);
				return rare3_1;
			case 4:
					UnityEngine.Debug.Log("rarity4// " + rarity);
				return rare4_1;
			case 5:
					UnityEngine.Debug.Log("rarity5// " + rarity);
				return rare5_1;
			default: 
					UnityEngine.Debug.Log("rarityDD// " + rarity);
				return rare3_1;

			}
		}

	}
}
