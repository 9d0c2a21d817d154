/*
 * Holds one payment id read from a JSON node's required payment_id key.
 */
using UnityEngine;
using LitJson;
using BL;

namespace BL.MD {
	public class ChargeIncomplete {
		public string payment_id;

		public ChargeIncomplete(){}
		public ChargeIncomplete(JsonNode jn){
			payment_id = (string)jn["payment_id"].Get<string>();
		}
	}
}
