/*
 * Serializable container for the user's character list and an age type value.
 */
using System.Collections.Generic;
using System;

namespace BL
{
	[Serializable]
	public class UserInfoData
	{
		public List<UserCharacter> listUserCharacter;
		public int ageType;
	}
}
