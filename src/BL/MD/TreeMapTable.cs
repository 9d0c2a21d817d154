/*
 * Holds one tree map node read from a JSON record like the sample above: position, parent node id,
 * line direction and display order. Each number is read as Int64 and narrowed to int.
 */
using System;
using UnityEngine;

//{"id":30,"pos_x":0,"pos_y":7,"parent_id":0,"cursor":0,"order":10,"comment":"４－１"}
namespace BL.MD
{
	[Serializable]
	public class TreeMapTable
	{
		public int id;
		public int x;
		public int y;
		public int parentId;
		public LineType lineType;
		public int order;
		public TreeMapTable () { }
		public TreeMapTable (JsonNode jn)
		{
			id = (int)jn ["id"].Get<Int64> ();
			x = (int)jn ["pos_x"].Get<Int64> ();
			y = (int)jn ["pos_y"].Get<Int64> ();
			parentId = (int)jn ["parent_id"].Get<Int64> ();
        // A cursor value outside 1–8, such as the 0 in the sample, still casts, but to an unnamed
        // LineType value.
        lineType = (LineType)(int)jn["cursor"].Get<Int64> ();
			order = (int)jn ["order"].Get<Int64> ();
		}

		public enum LineType{
			UP = 1,DOWN = 2,LEFT = 3,RIGHT = 4,
			UP_RIGHT = 5,DOWN_RIGHT = 6,DOWN_LEFT = 7,UP_LEFT = 8,

		}
	}
}
