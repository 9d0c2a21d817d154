using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GarviNo
{
	/// <summary>
	/// /支払い時にフロントのおかねの名前・補足一式を管理するデータ管理庫
	/// </summary>
	public class PurchaseData : Singleton<PurchaseData>
	{
		
		private List<StoreData> data { get; set; }
		/// <summary>/// Gets the data.
		/// </summary>
		/// <returns>
		/// The data.
		/// </returns>
		public List<StoreData> getData()
		{
			// Null until setData has run once.
			return data;
		}
		/// <summary>/// Gets the name of the data by product identifier.
		/// </summary>
		/// <returns>
		/// The data by product identifier.
		/// </returns>
		/// <param name='productId'>
		/// Product identifier.
		/// </param>
		public StoreData getDataByProductId(string productId)
		{
			// Throws if setData has never run; returns null when no product matches.
			return data.FirstOrDefault (delegate(StoreData elem) {
				return elem.productId == productId;
			});
		}
		/// <summary>/// Sets the data.
		/// </summary>
		/// <param name='text'>
		/// Text.
		/// </param>
		public void setData(string text)
		{
			// The parsed node is disposed once the list is built; each StoreData keeps only
			// strings.
			using(JsonNode json = JsonNode.Parse(text))
			{
				setData(json);
			}
		}
		/// <summary>/// Sets the data.
		/// </summary>
		/// <param name='json'>
		/// Json.
		/// </param>
		public void setData(JsonNode json)
		{
			if (data == null)
			{
				data = new List<StoreData>();
			}
			else
			{
				// The list is cleared in place, so callers holding it from getData see the new
				// entries.
				data.Clear();
			}
			// A null or empty node leaves an empty list rather than null.
			if (json != null && json.Count > 0)
			{
				foreach (JsonNode node in json)
				{
					data.Add(new StoreData(node));
				}
			}
		}
	}
}
