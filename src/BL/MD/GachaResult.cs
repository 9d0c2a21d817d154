/*
 * Describes one gacha outcome through a card or item id, type, count and rebirth data, plus a
 * nested CardInfo shape. Four JSON constructors read different key sets, chosen by their argument
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class GachaResult
	{
        public bool isFree;
		public class CardInfo
		{
			public int id { get; private set; }
			public int uniqueId { get; private set; }
			public int level { get; private set; }
			public string name { get; private set; }
			public int rarity { get; private set; }
			public int hp { get; private set; }
			public int atk { get; private set; }
			public int def { get; private set; }
			public int count { get; private set; }
			public bool isItem { get; private set; }
            public bool isExceed { get; private set; }
        }

		public List<CardInfo> cardInfo;

        public int cardId;
        public int type;
        public UserItem gachaitem;

        public int rebirth;
        public int material;

        public int count; 
        public bool isRebirth;
        public bool isSample;
        public int rebirthcnt;

        public GachaResult()
		{        

		}
        /// <summary>
        /// Reads only the partner card id.
        /// </summary>
        public GachaResult(JsonNode jn, string n)
        {
            cardId = (int)jn["m_partner_card_id"].Get<long>();
        }

        /// <summary>
        /// material holds the number of elements under the material key. It is -1 when that key is
        /// null, so -1 marks absence while 0 means an empty array.
        /// </summary>
        public GachaResult(JsonNode jn,int n)
        {
            cardId = (int)jn["m_partner_card_id"].Get<long>();
            rebirth = (int)jn["rebirth"].Get<long>();
            if (jn["material"] != null) {
                material = jn["material"].Count;
            }else {
                material = -1;
            }
        }

        /// <summary>
        /// Reads the same three values as the (jn, int) overload, but always takes the material
        /// count directly.
        /// </summary>
        public GachaResult(JsonNode jn, int n, int m)
        {
            cardId = (int)jn["m_partner_card_id"].Get<long>();
            rebirth = (int)jn["rebirth"].Get<long>();
            material = jn["material"].Count;
        }

        /// <summary>
        /// For item-shaped entries, item_id goes into cardId, with the item type and count
        /// alongside.
        /// </summary>
        public GachaResult(JsonNode jn)
        {
            cardId = (int)jn["item_id"].Get<long>();
            type = (int)jn["item_type"].Get<long>();
            count = (int)jn["item_count"].Get<long>();

        }

	}
}
