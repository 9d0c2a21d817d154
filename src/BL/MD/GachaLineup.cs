/*
 * Maps one gacha lineup row from JSON into fields; the item_id, item_type and item_count keys land
 * in data_id, data_type and count.
 */
using System;
using UnityEngine;
using Ionic.Zlib;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class GachaLineup
	{
        public int id;
        public int m_gacha_id;
        public int data_id;
        public int data_type;
        public int rate;
        public int count;
        public int fix_count;

        public GachaLineup()
		{

		}

        public GachaLineup(JsonNode jn)
        {
            id = (int)jn["id"].Get<long>();
            m_gacha_id = (int)jn["m_gacha_id"].Get<long>();
            data_id = (int)jn["item_id"].Get<long>();
            data_type = (int)jn["item_type"].Get<long>();
            rate = (int)jn["rate"].Get<long>();
            count = (int)jn["item_count"].Get<long>();
            fix_count = (int)jn["fix_count"].Get<long>();
        }

    }
}
