/*
 * Holds one deck of five card slots plus its id, order and serial, partly filled from a JSON node.
 * The slots can be set one at a time through SetCard or all at once through the cards list, and
 * can be turned into character type ids.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace BL
{
	[Serializable]
	public class UserDeck
	{
		public int id;
		public string name;
		public int deck_order;
		public int card_serial;
		public int card1;
		public int card2;
		public int card3;
		public int card4;
		public int card5;
		public int main1;
		public int main2;

		public UserDeck()
		{
		}

		public UserDeck(JsonNode jn)
		{
			id = (int)jn["deck_id"].Get<long>();
			deck_order = (int)jn["deck_order"].Get<long>();
			// The JSON constructor fills only these three fields; the name, card slots and main
			// fields stay at their defaults.
			card_serial = (int)jn["u_partner_card_id"].Get<long>();
		}

		public List<int> cards
		{
			get
			{
				// A new list is built on every read, so editing it leaves the deck unchanged until
				// it is assigned back through the setter.
				var ret = new List<int>{ card1, card2, card3, card4, card5 };
				return ret;
			}

			set
			{
				// Positions the list lacks are set to 0 and items past the fifth are dropped, e.g.
				// assigning [7, 9] gives card1=7, card2=9 and card3 to card5=0.
				card1 = value.Count > 0 ? value[0] : 0;
				card2 = value.Count > 1 ? value[1] : 0;
				card3 = value.Count > 2 ? value[2] : 0;
				card4 = value.Count > 3 ? value[3] : 0;
				card5 = value.Count > 4 ? value[4] : 0;
			}
		}

		public void SetCard(int _number, int _cardId)
		{
			// A number outside 1 to 5 matches no case and changes nothing.
			switch (_number)
			{
				case 1:
					card1 = _cardId;
					break;
				case 2:
					card2 = _cardId;
					break;
				case 3:
					card3 = _cardId;
					break;
				case 4:
					card4 = _cardId;
					break;
				case 5:
					card5 = _cardId;
					break;
			}
		}

		public List<int> GetCharacterIdList()
		{
			var userData = Singleton<UserData>.instance;
			// A slot holding 0 gives 0 without a lookup; every other slot is resolved through the
			// user's own card data.
			var list = new List<int>{ card1 != 0 ? userData.GetCardkById(card1).GetCharaTypeId() : 0, card2 != 0 ? userData.GetCardkById(card2).GetCharaTypeId() : 0, card3 != 0 ? userData.GetCardkById(card3).GetCharaTypeId() : 0, card4 != 0 ? userData.GetCardkById(card4).GetCharaTypeId() : 0, card5 != 0 ? userData.GetCardkById(card5).GetCharaTypeId() : 0 };

			return list;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		public bool Equal(UserDeck _userDeck)
		{
			// Only the five slots are compared; id, name, order and main1/main2 play no part.
			if (_userDeck.card1 == card1 && _userDeck.card2 == card2 && _userDeck.card3 == card3 && _userDeck.card4 == card4 && _userDeck.card5 == card5)
			{
				return true;
			}
			return false;
		}

		public int GetCharaTypeId(int cardId)
		{
			// Resolves through master data rather than user data, so any master card id can be
			// passed.
			var card = Singleton<MasterData>.instance.GetCardById(cardId);
			return card.GetCharaTypeId();
		}
	}
}
