/*
 * Describes what one tree entry requires and costs. Up to six item costs are stored as flat
 * id/count field pairs, and GetCostItems turns the filled slots into CostItem pairs in slot order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BL.MD
{
	[Serializable]
	public class TreeTypeTable
	{
		public int id;
		public TreeMapIcon.IconType iconType;
		public int point;
		public int requireLevel;
		public int requireRebirth;
		public int costGold;
		public int costItemId1;
		public int costItemNum1;
		public int costItemId2;
		public int costItemNum2;
		public int costItemId3;
		public int costItemNum3;
		public int costItemId4;
		public int costItemNum4;
		public int costItemId5;
		public int costItemNum5;
		public int costItemId6;
		public int costItemNum6;
		public int order;
		int parent_id;
		int cursor;
		int info;
		public TreeTypeTable () { }

		/// <summary>
		/// A slot is kept only if both its id and its count are positive, so id 12 with count 0 is
		/// dropped. The result may be empty but is never null.
		/// </summary>
		public List<CostItem> GetCostItems () {
			List<CostItem> list = new List<CostItem> ();

			if (costItemId1 > 0 && costItemNum1 > 0) {
				list.Add (new CostItem(costItemId1,costItemNum1));
			}
			if (costItemId2 > 0 && costItemNum2 > 0) {
				list.Add (new CostItem(costItemId2,costItemNum2));
			}
			if (costItemId3 > 0 && costItemNum3 > 0) {
				list.Add (new CostItem(costItemId3,costItemNum3));
			}
			if (costItemId4 > 0 && costItemNum4 > 0) {
				list.Add (new CostItem(costItemId4,costItemNum4));
			}
			if (costItemId5 > 0 && costItemNum5 > 0) {
				list.Add (new CostItem(costItemId5,costItemNum5));
			}
			if (costItemId6 > 0 && costItemNum6 > 0) {
				list.Add (new CostItem(costItemId6,costItemNum6));
			}
			return list;

		}

	}

	/// <summary>
	/// A plain item id and count pair, built by GetCostItems for each filled cost slot.
	/// </summary>
	public class CostItem 
	{
		public int id;
		public int num;

		public CostItem (int _id,int _num) {
			id = _id;
			num = _num;
		}
	}
}
