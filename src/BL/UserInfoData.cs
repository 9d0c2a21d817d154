using System.Collections.Generic;
using System;
using Utility;

namespace BL
{
	[Serializable]
	public class UserInfoData
	{
		public List<UserCharacter> listUserCharacter;
		public int ageType;
	}
}
