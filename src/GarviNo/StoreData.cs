using UnityEngine;

namespace GarviNo
{
	/// <summary>
	///それぞれのストア固有パラメータ
	/// </summary>
	public class StoreData
	{
		public string productId;
		//チャージ名
		public string displayName;
		
		public string description;
		
		public string price;
		
		public string apiDisplayName;
		
		public string apiDescription;
		
		public string apiPrice;
		
		/// <summary>
		/// Always true here, so DisplayName and Description return the api fields.
		/// </summary>
		private readonly bool useApiParam = true;
		
		/// <summary>/// Initializes a new instance of the <see cref="StoreData"/> class.
		/// </summary>
		public StoreData()
		{
		}
		/// <summary>/// Initializes a new instance of the <see cref="StoreData"/> class.
		/// </summary>
		/// <param name='sd'>
		/// Sd.
		/// </param>
		public StoreData(StoreData sd)
		{
			productId = sd.productId;
			// Both the api and the plain fields start from the same source value.
			apiDisplayName = displayName = sd.displayName;
			apiDescription = description = sd.description;
			apiPrice = price = sd.price;
		}
		/// <summary>/// Initializes a new instance of the <see cref="StoreData"/> class.
		/// </summary>
		/// <param name='json'>
		/// Json.
		/// </param>
		public StoreData(JsonNode json)
		{
			productId = json["item_code"].GetString();
			apiDisplayName = displayName = json["item_name"].GetString();
			apiDescription = description = json["description"].GetString();
			// The price arrives as an integer and is stored as its decimal string, so 120 becomes
			// "120".
			apiPrice = price = json["price"].Get<long>().ToString();
		}
		/// <summary>/// Gets the name of the display.
		/// </summary>
		/// <value>
		/// The name of the display.
		/// </value>
		public string DisplayName
		{
			get
			{
				return useApiParam ? apiDisplayName : displayName;
			}
		}
		/// <summary>/// Gets the description.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public string Description
		{
			get
			{
				return useApiParam ? apiDescription : description;
			}
		}
		/// <summary>/// Gets the price.
		/// </summary>
		/// <value>
		/// The price.
		/// </value>
		public string Price
		{
			// Always returns price, whatever useApiParam says, so setPrice changes what is shown.
			get
			{
				return price;
			}
		}
		/// <summary>/// Sets price.
		/// </summary>
		/// <param name='str'>
		/// Str.
		/// </param>
		public void setPrice(string str)
		{
			price = str;
		}
	}
}
