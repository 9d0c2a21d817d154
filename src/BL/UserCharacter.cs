/*
 * Plain serializable record of one character id owned by the user, with a voice flag.
 */
using System;

namespace BL
{
	[Serializable]
	public class UserCharacter
	{
		public int id;
		public int characterId;
		public bool voice;
	}
}
