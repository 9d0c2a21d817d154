/*
 * Holds one expedition stage with its duration, coin amount and item rewards, built from a JSON
 * node. The node's m_expedition_area_id links the stage to its area. Each reward entry becomes an
 * ExpeditionStageReward, and the stage name comes from the localized stage table, looked up by id.
 */
using System;
using System.Collections.Generic;

namespace BL.MD
{
	///<summary>探検ステージのデータ</summary>
	[Serializable]
	public class ExpeditionStage
	{
		///<summary>所属エリアid</summary>
		public int areaId;

		///<summary>ID</summary>
		public int id;

		///<summary>名前</summary>
		private string _name;

		///<summary>画像</summary>
		public string image;

		///<summary>探検時間</summary>
		public int time;

		///<summary>探検コイン</summary>
		public int coin;

		///<summary>報酬</summary>
		public List<MD.ExpeditionStageReward> reward;
		
		public ExpeditionStage(){}

		///<summary>サーバーからの探検ステージデータの設定する</summary>
		public ExpeditionStage(JsonNode jn)
		{
			// areaId comes from the stage's own JSON, not from the ExpeditionArea that builds it.
			this.areaId = (int)jn["m_expedition_area_id"].Get<long>();
			this.id = (int)jn["id"].Get<long>();
			this.image = jn["image"].Get<string>();
			this.time = (int)jn["time"].Get<long>();
			this.coin = (int)jn["coin"].Get<long>();
			this.reward = new List<MD.ExpeditionStageReward>();

			// A missing or empty reward array leaves reward as an empty list rather than null.
			if(jn["reward"] != null && jn["reward"].Count > 0)
			{
				foreach(JsonNode setJn in jn["reward"])
				{
					var esr = new MD.ExpeditionStageReward(setJn);
					this.reward.Add(esr);
				}
			}
		}
		
		///<summary>探検ステージの名前を返却する</summary>
		public string name
		{
			get
			{
				if(!String.IsNullOrEmpty(this._name))
				{
					return this._name;
				}

				// Looks up by the stage id, not areaId; logs an error and returns an empty string
				// when no entry exists.
				BL.Localize.L_ExpeditionStage l = Singleton<OtherData>.instance.GetLocalizeExpeditionStageById(this.id);
				if(l != null)
				{
					return l.name;
				}

				UnityEngine.Debug.LogError("Error:ExpeditionStage name");
				return String.Empty;
			}
		}
	}

	///<summary>アイテムごとの報酬</summary>
	public class ExpeditionStageReward
	{
		public int item_id;
		public int count;

		///<summary>サーバーから報酬情報を設定する</summary>
		public ExpeditionStageReward(JsonNode jn)
		{
			this.item_id = (int)jn["item_id"].Get<long>();
			this.count = (int)jn["count"].Get<long>();
		}
	}
}
