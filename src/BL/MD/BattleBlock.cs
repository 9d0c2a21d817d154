/*
 * Master-data record for a battle block inside an area, read from a JsonNode, whose name comes
 * from OtherData's localized block table.
 */
using System;
using LitJson;

namespace BL.MD
{
	[System.Serializable]
	public class BattleBlock
	{
		public int id;
		public int areaId;

		private string _name;

		public AreaType areaType;

		public BattleBlock()
		{
		}

		public BattleBlock(JsonNode jn)
		{
			long l;

			//ID
			l = jn["id"].Get<long>();
			id = (int)l;

			//プレイヤーエリア
			l = jn["m_battle_area_id"].Get<long>();
			areaId = (int)l;

			//タイプ
			l = jn["type"].Get<long>();
			areaType = (AreaType)l;
		}

		/// <summary>
		/// ブロック名
		/// </summary>
		public string name
		{
			get
			{
				// With _name unset, each read queries OtherData; a missing entry logs an error and
				// returns an empty string.
				if (!string.IsNullOrEmpty(_name))
				{
					return _name;
				}

				BL.Localize.L_BattleBlock monster = Singleton<OtherData>.instance.GetLocalizeBattleBlockById(id);
				if (monster != null)
				{
					return monster.name;
				}

				UnityEngine.Debug.LogError("Error:BattleBlock name");
				return string.Empty;
			}
		}
	}
}
