/*
 * Pairs a rarity with a rebirth value, both read from JSON keys of the same names.
 */
using System;
using UnityEngine;
using Ionic.Zlib;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class MaxRebirthData
	{
        public int rarity;
        public int rebirth;

        public MaxRebirthData()
		{

		}

        public MaxRebirthData(JsonNode jn)
        {
            rarity = (int)jn["rarity"].Get<long>();
            rebirth = (int)jn["rebirth"].Get<long>();
        }
    }
}
