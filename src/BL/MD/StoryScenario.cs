/*
 * Holds one story scenario entry read from JSON. Its ids place the entry in a group and point to
 * its script data. The title comes from one of five localized scenario tables, chosen by type and
 * looked up by scenario_id. In Scenario.Type, CARD is set to 99, apart from the 0 to 3 run of the
 * other kinds.
 */
using System;

namespace BL.MD
{
	///<summary>ストーリーシナリオデータ</summary>
	[Serializable]
	public class StoryScenario
	{
		public StoryScenario(JsonNode jn)
		{
			this.id = (int)jn ["id"].Get<long>();
			// sheet is the node's text form with every double quote removed, the same treatment
			// Config gives value.
			this.sheet = jn ["sheet"].ToString(false);
			this.sheet = this.sheet.Replace ("\"", String.Empty);
			this.sort = (int)jn ["sort"].Get<long>();
			this.type = (Scenario.Type)(int)jn ["type"].Get<long>();
			this.scenario_id = (int)jn ["scenario_id"].Get<long>();

			this.group_id = (int)jn["group_id"].Get<long>();
			this.detail_group_id = (int)jn["detail_group_id"].Get<long>();
			this.rating = (int)jn ["rating"].Get<long>();

			//グループIDから各IDを設定する
			this.areaId = this.group_id;
			this.m_partner_id = this.group_id;
			this.m_partner_card_id = this.detail_group_id;
		}

		public int id;
		///<summary>シナリオタイトル</summary>
		private string _title;
		///<summary>シート欄</summary>
		public string sheet;
		///<summary>グループID</summary>
		public int group_id;
		///<summary>詳細グループID</summary>
		public int detail_group_id;
		///<summary>レイティングかどうか</summary>
		public int rating;
		///<summary>表示順番</summary>
		public int sort;
		///<summary>シナリオスクリプトデータのID</summary>
		public int scenario_id;
		///<summary>シナリオの種類</summary>
		public Scenario.Type type;
		///<summary>エリアID</summary>
		public int areaId;

		///<summary>パートナーID</summary>
		public int m_partner_id;
		///<summary>カードID</summary>
		public int m_partner_card_id;

		//シナリオタイトル
		public string title
		{
			get
			{
				if(!String.IsNullOrEmpty(this._title))
				{
					return this._title;
				}

				string str = string.Empty;
				switch (type) {
				case Scenario.Type.MAIN:
					// The lookup result is used directly, so scenario_id must exist in the table
					// that matches the type.
					str = Singleton<OtherData>.instance.GetLocalizeStoryScenarioById (this.scenario_id).title;
					break;

				case Scenario.Type.SUB:
					str = Singleton<OtherData>.instance.GetLocalizeSubScenarioById (this.scenario_id).title;
					break;

				case Scenario.Type.BATTLE:
					str = Singleton<OtherData>.instance.GetLocalizeBattleScenarioById (this.scenario_id).title;
					break;
				case Scenario.Type.EVENT:
					str = Singleton<OtherData>.instance.GetLocalizeEventScenarioById (this.scenario_id).title;
					break;
					case Scenario.Type.CARD:
					str = Singleton<OtherData>.instance.GetLocalizeCardScenarioById (this.scenario_id).title;
					break;
				// A type outside the five cases returns an empty string, with no error logged.
				default:
					break;
				}
				return str;
			}
		}
	}

	///<summary>ストーリーシナリオタイプのデータ</summary>
	public class Scenario
	{
		///<summary>シナリオタイプ</summary>
		public enum Type
		{
			MAIN  = 0,
			SUB   = 1,
			BATTLE= 2,
			EVENT = 3,
			CARD = 99,
		}
	}
}
