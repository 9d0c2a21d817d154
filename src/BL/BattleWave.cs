/*
 * Parses a stage's monster_wave array into nested lists. Each element of that array becomes a
 * TotalWave, and each element inside it becomes a Wave holding one enemy's name, level, stats,
 * attribute, skill, image and drop. An absent or empty monster_wave leaves totalWave as an empty
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace BL
{
    [System.Serializable]
    public class BattleWave
    {
        public int stageId;
        public List<TotalWave> totalWave;

        public BattleWave()
        {
        }
        public BattleWave(JsonNode jn)
        {
			totalWave = new List<TotalWave>();

            if ((jn["monster_wave"] != null)&& (jn["monster_wave"].Count>0)) {

                foreach (JsonNode v in jn["monster_wave"]) {

                    TotalWave wave = new TotalWave (v);

                    totalWave.Add (wave);

                }

            }
        }

    }
	
	public class TotalWave
	{
		public int waveId;
		public List<Wave> wave;

		public TotalWave()
		{
		}
		public TotalWave(JsonNode jn){
			wave = new List<Wave> ();
			// Elements are read by index from 0 up to Count, so the enemies keep their JSON array
			// order.
			for(int i = 0; i < jn.Count; i++){
				Wave wa = new Wave (jn [i]);

				wave.Add (wa);
			}
		}
	}
    
    public class Wave
    {
        public int id;
        public int level; //HP表示で使います
        public DropType dropType;
        public int dropGold;
        public string name; //HP表示で使います
        public int hp; //HP表示で使います
        public int atk;
        public int def;
        public MD.Attribute attribute;
        public int skill_id;
        public string skill_trigger;
        public string image; //HP表示で使います
        public int drop_item_id;
        public int drop_count;
        public bool isAppear;
        public bool isBoss;
		public Wave()
        {
            isAppear = false;
        }

        public Wave(JsonNode jn)
        {
            name = jn["name"].Get<string>();
            level = (int)jn["lv"].Get<long>();
            hp = (int)jn["hp"].Get<long>();
            atk = (int)jn["atk"].Get<long>();
            def = (int)jn["def"].Get<long>();
            // The numeric attribute is cast straight to the MD.Attribute member with the same
            // number.
            attribute = (MD.Attribute)(int)jn["attribute"].Get<long>();
            skill_id = (int)jn["m_skill_id"].Get<long>();
            skill_trigger = jn["skill_trigger"].Get<string>();
            image = jn["image1"].Get<string>();
            drop_item_id = (int)jn["m_item_id"].Get<long>();
            drop_count = (int)jn["item_count"].Get<long>();
            // Both flags start false on every parse; no JSON key sets them.
            isAppear = false;
            isBoss = false;
        }
    }
}
