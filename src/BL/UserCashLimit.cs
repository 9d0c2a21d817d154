using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace BL
{
	[Serializable]
	public class UserCashLimit
	{
		public int cash;
		public DateTime limit;

		public UserCashLimit()
		{
		}

		public UserCashLimit(JsonNode jn)
		{
			cash = (int)jn["cash"].Get<long>();
			string s0 = jn["limit"].Get<string>();
			if (s0 != "0000-00-00 00:00:00")
			{
				limit = Utility.Time.GetDateTimeByString(jn["limit"].Get<string>());
			}
		}
	}
}
