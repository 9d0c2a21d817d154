/*
 * Holds one pooled card read from JSON: its serial, card id, rebirth, level, stats and rarity. A
 * nested CardInfo shape sits alongside, and Clone gives a shallow copy.
 */
using System;
using UnityEngine;
using Ionic.Zlib;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class GetPoolCard{

        public int defalutLv;
        public int defalutAtk;
        public int defalutDef;
        public int defalutHp;
        public int rarity;
        public int serial;
        public int cardId;
        public int rebirth;
        public int type;
        public UserItem gachaitem;

        /// <summary>
        /// MemberwiseClone copies the value fields, while gachaitem in the copy still refers to the
        /// same UserItem object.
        /// </summary>
        public object Clone()
        {

            return this.MemberwiseClone();
        }

        public class CardInfo
        {
            public int id { get; private set; }
            public int uniqueId { get; private set; }
            public int level { get; private set; } //そのまま表示(LVとして)
            public string name { get; private set; } //そのまま表示(キャラ名として)
            public int rarity { get; private set; }
            public int hp { get; private set; }//x201(カード詳細)
            public int atk { get; private set; }//x201(カード詳細)
            public int def { get; private set; }//x201(カード詳細)
            public int count { get; private set; }//合成画面でと進化画面で使っています
            public bool isItem { get; private set; } // falseと表示
            public bool isExceed { get; private set; }
        }

        public GetPoolCard()
        {

        }

        public GetPoolCard(JsonNode jn)
        {
            // The JSON id becomes serial and m_partner_card_id becomes cardId; level and stats go
            // into the defalut-prefixed fields.
            serial = (int)jn["id"].Get<long>();
            cardId = (int)jn["m_partner_card_id"].Get<long>();
            rebirth = (int)jn["rebirth"].Get<long>();

            defalutLv = (int)jn["lv"].Get<long>();
            defalutAtk = (int)jn["atk"].Get<long>();
            defalutHp = (int)jn["hp"].Get<long>();
            defalutDef = (int)jn["def"].Get<long>();
            rarity = (int)jn["rarity"].Get<long>();
        }

	}
}
