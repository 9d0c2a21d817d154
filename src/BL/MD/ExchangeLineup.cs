/*
 * Holds one exchange lineup entry: a partner card's identity, rarity, attribute, base and maximum
 * stats, skill ids, area and image paths. The JSON constructor fills part of these fields, and the
 * parameterless one leaves all of them at their defaults.
 */
using System;
using UnityEngine;
using Ionic.Zlib;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class ExchangeLineup
	{
        public int id;
        public int m_partner_id;
        public string name;
        public int rarety;
        public int attribute;
        public int default_exp;
        public int default_hp;
        public int default_atk;
        public int default_def;
        public int max_hp;
        public int max_atk;
        public int max_def;
        public int m_skill_id1;
        public int m_skill_id2;
        public int m_leader_skill_id;
        public int m_battle_area_id;
        public int up_percent;
        public string image;
        public string image_s;
        public string image_m;
        public string image_a;
        public string image_a_s;
        public string image_a_m;
        public string image_b;
        public string image_b_s;
        public string image_b_m;

        public ExchangeLineup()
		{

		}

        /// <summary>
        /// Reads id, partner id, attribute and nine image paths: the base, a and b sets, each in
        /// plain, _s and _m form. Name, rarity, stats, skills, area and up_percent are not set
        /// here.
        /// </summary>
        public ExchangeLineup(JsonNode jn)
        {
            id = (int)jn["id"].Get<long>();
            m_partner_id = (int)jn["m_partner_id"].Get<long>();
            attribute = (int)jn["attribute"].Get<long>();
            image = jn["image"].Get<string>();
            image_s = jn["image_s"].Get<string>();
            image_m = jn["image_m"].Get<string>();
            image_a = jn["image_a"].Get<string>();
            image_a_s = jn["image_a_s"].Get<string>();
            image_a_m = jn["image_a_m"].Get<string>();
            image_b = jn["image_b"].Get<string>();
            image_b_s = jn["image_b_s"].Get<string>();
            image_b_m = jn["image_b_m"].Get<string>();
        }

    }
}
