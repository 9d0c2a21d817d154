/*
 * Holds an event's id and name as plain fields.
 */
using System;

namespace BL.MD
{
	[Serializable]
	public class Event
	{
		public int id;
		public string eventName;
	}
}
