/*
 * Holds the mutation tree data read from JSON. TreeMax gives a tree group its maximum. TreeData
 * describes one node: its map position, up to two parent links with LineType directions, and its
 * coin, item and ticket costs, where each cost entry is a TreeItem of an item id and a count.
 * TreeUserInfo carries a per-user order, icon type and value.
 */
using System;
using System.Collections.Generic;

namespace BL.MD
{
	///<summary>木最大</summary>
	public class TreeMax
	{
		public int tree_id;
		public int max;

		public TreeMax(JsonNode jn)
		{
			this.tree_id = (int)jn["m_partner_tree_group_id"].Get<long>();
			this.max = (int)jn["max"].Get<long>();
		}	
	}

	///<summary>木データ</summary>
	[Serializable]
	public class TreeData
	{
		///<summary>線の向き</summary>
		public enum LineType {
			NONE = 0,
			UP = 1,
			/// <summary>
			/// Only NONE and UP have explicit values, so the rest follow on: DOWN 2, LEFT 3, RIGHT
			/// 4, UP_RIGHT 5, DOWN_RIGHT 6, DOWN_LEFT 7, UP_LEFT 8. The JSON cursor numbers are
			/// cast onto these.
			/// </summary>
			DOWN,
			LEFT,
			RIGHT,
			UP_RIGHT,
			DOWN_RIGHT,
			DOWN_LEFT,
			UP_LEFT,
		}

		public int order;
		public TreeMapIcon.IconType type;
		public int pos_x;
		public int pos_y;
		public int parent_id;
		public int parent_id2;
		public LineType cursor;
		public LineType cursor2;
		public int lv;
		public int rebith;
		public int value;
		public int coin;
		public List<TreeItem> item;
		public List<TreeItem> ticket;
		public string info;

		public TreeData(){}
		public TreeData(JsonNode jn)
		{
			this.order = (int)jn["order"].Get<long>();
			this.type = (TreeMapIcon.IconType)(int)jn["type"].Get<long>();
			this.pos_x = (int)jn["pos_x"].Get<long>();
			this.pos_y = (int)jn["pos_y"].Get<long>();
			this.parent_id = (int)jn["parent_id"].Get<long>();
			this.parent_id2 = (int)jn["parent_id2"].Get<long>();
			this.cursor = (TreeData.LineType)(int)jn["cursor"].Get<long>();
			this.cursor2 = (TreeData.LineType)(int)jn["cursor2"].Get<long>();
			this.lv = (int)jn["lv"].Get<long>();
			this.rebith = (int)jn["rebith"].Get<long>();
			this.value = (int)jn["value"].Get<long>();
			this.coin = (int)jn["coin"].Get<long>();
			this.info = jn["info"].Get<string>();

			this.item = new List<TreeItem>();
			// The item and ticket arrays are iterated with no null check; each entry becomes a
			// TreeItem.
			foreach(JsonNode jn1 in jn["item"])
			{
				var t1 = new TreeItem(jn1);
				this.item.Add(t1);
			}

			this.ticket = new List<TreeItem>();
			foreach(JsonNode jn2 in jn["ticket"])
			{
				var t2 = new TreeItem(jn2);
				this.ticket.Add(t2);
			}
		}
	}

	///<summary>突然変異木に必要なアイテムの数</summary>
	[Serializable]
	public class TreeItem
	{
		public int item_id;
		public int count;

		public TreeItem(){}
		public TreeItem(JsonNode jn)
		{
			// Reads the keys m_item_id and item_count, unlike ExpeditionStageReward, which reads
			// item_id and count.
			this.item_id = (int)jn["m_item_id"].Get<long>();
			this.count = (int)jn["item_count"].Get<long>();
		}	
	}

	///<summary>突然変異の木のデータ</summary>
	[Serializable]
	public class TreeUserInfo
	{
		public int order;
		public TreeMapIcon.IconType type;
		public int value;

		public TreeUserInfo(){}
		public TreeUserInfo(JsonNode jn)
		{
			this.order = (int)jn["m_partner_tree_order"].Get<long>();
			this.type = (TreeMapIcon.IconType)(int)jn["type"].Get<long>();
			this.value = (int)jn["value"].Get<long>();
		}
	}
}
