/*
 * Describes a mission with a title, a category and panels; each panel carries a title, a message,
 * a clear value and a screen name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BL
{
	public class Mission
	{
		public string title;
		public int category;
		public List<Panel> missionpanel;

		public Mission(){}

		public int GetCategory(){
			return category;
		}
	}

	public class Panel{
		public string title;
		public string message;
		public int clear;
		public ScreenName screenname;

		public Panel(){}
	}
}
