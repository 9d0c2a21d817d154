/*
 * Holds an expedition area and the stages built from its JSON stage array. Its name comes from the
 * localized area table, looked up by id.
 */
using System;
using System.Collections.Generic;

namespace BL.MD
{
	///<summary>探検エリアのデータ</summary>
	[Serializable]
	public class ExpeditionArea
	{
		///<summary>ID</summary>
		public int id;

		///<summary>名前</summary>
		private string _name;

		///<summary>画像</summary>
		public string image;

		///<summary>ステージ配列</summary>
		public List<MD.ExpeditionStage> stage;

		public ExpeditionArea(JsonNode jn)
		{
			this.id = (int)jn["id"].Get<long>();
			this.image = jn["image"].Get<string>();

			this.stage = new List<MD.ExpeditionStage>();
			// A missing or empty stage array leaves stage as an empty list rather than null.
			if(jn["stage"] != null && jn["stage"].Count > 0)
			{
				foreach(JsonNode setJn in jn["stage"])
				{
					var es = new MD.ExpeditionStage(setJn);
					this.stage.Add(es);
				}
			}
		}

		///<summary>探検エリアの名前を返却する</summary>
		public string name
		{
			get
			{
				if(!String.IsNullOrEmpty(this._name))
				{
					return this._name;
				}

				// Falls back to the localized entry for this area's id; logs an error and returns
				// an empty string if there is none.
				BL.Localize.L_ExpeditionArea l = Singleton<OtherData>.instance.GetLocalizeExpeditionAreaById(this.id);
				if(l != null)
				{
					return l.name;
				}

				UnityEngine.Debug.LogError("Error:ExpeditionArea name");
				return String.Empty;
			}
		}
	}
}
