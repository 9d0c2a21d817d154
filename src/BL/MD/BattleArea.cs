/*
 * Builds master-data records for banners, battle areas and area rewards from JsonNode objects,
 * narrowing each number read as long to int or to an enum. BattleArea creates one Reward for each
 * element of its reward array. Its display name is looked up lazily through OtherData's localized
 * battle-area table.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class Banner
	{
		public int id;
		public ScreenName screenName;
		public int screenId;
		public string image;

		public Banner(JsonNode jn)
		{
			long l;

			l = jn["id"].Get<long>();
			id = (int)l;

			l = jn["screen_type"].Get<long>();
			// screen_type is cast straight to ScreenName with no range check, so a number with no
			// matching member gives an undefined enum value.
			screenName = (ScreenName)l;

			l = jn["screen_id"].Get<long>();
			screenId = (int)l;

			image = jn["image"].Get<string>();
		}
	}

	[System.Serializable]
	public class BattleArea
	{
		public int id;

		private string _name;

		public int pinPosX;
		public int pinPosY;

		public AreaType areaType;

		public List<Reward> reward;

		public string banner;
		public string image2;
		public string image3;

		public BattleArea()
		{
		}

		public BattleArea(JsonNode jn)
		{
			long l;

			//ID
			l = jn["id"].Get<long>();
			id = (int)l;

			//ピンのポジション
			pinPosX = (int)jn["pin_x"].Get<long>();
			pinPosY = (int)jn["pin_y"].Get<long>();

			//タイプ
			l = jn["type"].Get<long>();
			areaType = (AreaType)l;

			reward = new List<Reward>();
			// A missing or empty reward array leaves an empty list, not null.
			if (jn["reward"] != null && jn["reward"].Count > 0)
			{
				foreach (JsonNode rewardJn in jn["reward"])
				{
					Reward rewardData = new Reward(rewardJn);
					reward.Add(rewardData);
				}
			}

			// The JSON key image1 is stored in the field banner.
			banner = jn["image1"].Get<string>();
			image2 = jn["image2"].Get<string>();
			image3 = jn["image3"].Get<string>();
		}

		/// <summary>
		/// エリア名
		/// </summary>
		public string name
		{
			get
			{
				// _name is never assigned in this class, so each read queries OtherData; if no
				// entry is found, an error is logged and an empty string is returned.
				if (!string.IsNullOrEmpty(_name))
				{
					return _name;
				}

				BL.Localize.L_BattleArea monster = Singleton<OtherData>.instance.GetLocalizeBattleAreaById(id);
				if (monster != null)
				{
					return monster.name;
				}

				UnityEngine.Debug.LogError("Error:BattleArea name");
				return string.Empty;
			}
		}
	}

	public class Reward
	{
		public int item_id;     //アイテムID
		public int count;       //所持数
		public int type;        //アイテムタイプ

		public Reward()
		{
		}

		public Reward(JsonNode jn)
		{
			long l;

			l = jn["item_id"].Get<long>();
			item_id = (int)l;

			l = jn["item_count"].Get<long>();
			count = (int)l;

			l = jn["item_type"].Get<long>();
			type = (int)l;
		}
	}
}
