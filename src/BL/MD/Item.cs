/*
 * Holds one item's master data read from JSON. Its kind is given by the Type enum, numbered 1 to
 * 9, which takes the JSON type number directly. The name and description come from the localized
 * item table by id. When no entry exists, they log an error and return an empty string.
 */
using System;
using static BL.Localize;

namespace BL.MD
{
	///<summary>アイテムのデータ</summary>
	[Serializable]
	public class Item
	{
		public int id;
		///<summary>アイテム名</summary>
		private string _name;
		///<summary>アイテム情報</summary>
		private string _flavor;
		public Item.Type type;
		public string image;
		public int need_coin;
		public int value;
		public int exp;
		public int rarity;
		public int attribute;
		public int sort;
		/// <summary>
		/// The JSON constructor does not read salePrice, so it stays 0 after construction.
		/// </summary>
		public int salePrice;

		///<summary>アイテムの種類</summary>
		public enum Type
		{
			///<summary>ガチャチケット</summary>
			GACHA_TICKET = 1,

			///<summary>回復アイテム</summary>
			STAMINA = 2,

			///<summary>育成アイテム</summary>
			BP = 3,

			///<summary>合成素材</summary>
			MIX = 4,

			///<summary>突然変異の木素材</summary>
			TREE = 5,

			///<summary>突然変異の木の進化素材(攻め)</summary>
			TREE_EVO_SEME = 6,

			///<summary>突然変異の木の進化素材(受け)</summary>
			TREE_EVO_UKE = 7,

			///<summary>シナリオチケット</summary>
			SCENARIO = 8, 

			///<summary>交換チケット</summary>
			EXCHANGE = 9, 
		}

		public Item(){}
		public Item(JsonNode jn)
		{
			this.id = (int)jn["id"].Get<long>();
			// The number is cast without a range check, so a value outside 1 to 9 becomes an
			// unnamed Type value.
			this.type = (MD.Item.Type)(int)jn["type"].Get<long>();
			this.image = jn["image"].Get<string>();
			this.need_coin = (int)jn["need_coin"].Get<long>();
			// value is filled from the JSON key property.
			this.value = (int)jn["property"].Get<long>();
			this.exp = (int)jn["exp"].Get<long>();
			this.rarity = (int)jn["rarity"].Get<long>();
			this.attribute = (int)jn["attribute"].Get<long>();
			this.sort = (int)jn["sort"].Get<long>();
		}

		//アイテム名
		public string name
		{
			get
			{
				if(!String.IsNullOrEmpty(this._name))
				{
					return this._name;
				}

				L_Item l = Singleton<OtherData>.instance.GetLocalizeItemById(this.id);
			 	if(l != null)
				{
					return l.name;
				}

				UnityEngine.Debug.LogError("Error:Item name");
				return String.Empty;
			}
		}

		//アイテム情報
		public string flavor
		{
			get
			{
				if(!String.IsNullOrEmpty(this._flavor))
				{
					return this._flavor;
				}

				L_Item l = Singleton<OtherData>.instance.GetLocalizeItemById(this.id);
			 	if(l != null)
				{
					return l.flavor;
				}

				// Failures of this getter are logged as "Error:Item info", not "flavor".
				UnityEngine.Debug.LogError("Error:Item info");
				return String.Empty;
			}
		}
	}
}
