/*
 * One raid attacker: its master character, its attack after mutation and tokkou, its mutation flag
 * and its summed card tokkou.
 */
using UnityEngine;

namespace BL
{
	[System.Serializable]
	public class RaidCharacterData
	{
		public MD.Character character;
		public int attack;
		public bool isMutation;
		public int tokkouPercent;
		public RaidCharacterData()
		{
			character = new MD.Character();
			attack = 0;
			isMutation = false;
			tokkouPercent = 0;
		}
	}
}
