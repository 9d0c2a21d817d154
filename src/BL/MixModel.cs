/*
 * Plain data holders for mixing: MixCard keeps experience values and a percent, and MixResult
 * keeps a success tier with the level, attack, defence and HP from before and after a mix.
 */
using BL.MD;

namespace BL
{
	public class MixCard
	{
		public int nextExp;
		public float percent;
		public int endExp;

		public MixCard ()
		{
		}
	}

	public class MixResult
	{
		public enum SuccessType
		{
			NORMAL,
			GREAT,
			SUPER,
		}

		public SuccessType successType;
		public int oldLevel;
		public int newLevel;
		public int oldAtk;
		public int newAtk;
		public int oldDef;
		public int newDef;
		public int oldHp;
		public int newHp;

		/// <summary>
		/// Sets the tier back to NORMAL and every stat to zero so the object can be reused.
		/// </summary>
		public void clear ()
		{
			successType = SuccessType.NORMAL;
			oldLevel = 0;
			newLevel = 0;
			oldAtk = 0;
			newAtk = 0;
			oldDef = 0;
			newDef = 0;
			oldHp = 0;
			newHp = 0;
		}
	}
}
