/*
 * A snap scroller whose CheckhIndex moves a horizontal index of 1 or 7 to 4; because the method is
 * declared with new, a call through a base-typed reference runs the base version.
 */
using UnityEngine;

public class GachaScroll : ScrollSnapSelector
{
	public GachaScroll()
	{
	}

	new public void CheckhIndex()
	{
		int hIndex = base.hIndex;
		if (hIndex == 1 || hIndex == 7)
		{
			this.hIndex = 4;
		}
	}
}
