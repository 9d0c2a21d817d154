/*
 * Reads the login response. Most of the identity and session values it contains are written into
 * the shared UserData singleton rather than kept on this object.
 */
using System;
using UnityEngine;

namespace BL
{
	[Serializable]
	public class UserLogin
	{
		public int error_code;
		public string message;
		public DateTime system_time;
		public string token;
		public string session_key;
		public int app_id;
		public string app_ver;
		public int data_ver;
		/// <summary>
		/// Starts at -1, so it stays -1 when the info node is empty.
		/// </summary>
		public int status = -1;

		public string pc_url_scheme;
		public string android_url_scheme;

		public UserLogin()
		{
		}

		public UserLogin(JsonNode jnInfo, JsonNode jnIndex = null)
		{
			if (jnInfo.Count > 0)
			{
				Debug.Log("jnInfo");
				// status, error_code, message, system_time and token are read without a presence
				// check; the URL schemes and player_info fields are read only when their keys
				// exist.
				status = (int)jnInfo["status"].Get<long>();
				error_code = (int)jnInfo["error_code"].Get<long>();
				message = jnInfo["message"].Get<string>();
				system_time = Utility.Time.GetDateTimeByString(jnInfo["system_time"].Get<string>());
				// The token goes to UserData, and the token field of this object stays unset.
				Singleton<UserData>.instance.token = jnInfo["token"].Get<string>();
				if (jnInfo.ContainsKey("pc_url_scheme"))
				{
					pc_url_scheme = jnInfo["pc_url_scheme"].Get<string>();
				}
				if (jnInfo.ContainsKey("android_url_scheme"))
				{
					android_url_scheme = jnInfo["android_url_scheme"].Get<string>();
				}
				if (jnInfo.ContainsKey("player_info"))
				{
					if (jnInfo["player_info"].ContainsKey("uid"))
					{
						Singleton<UserData>.instance.uid = (int)jnInfo["player_info"]["uid"].Get<long>();
					}

					if (jnInfo["player_info"].ContainsKey("dmm_game_id"))
					{
						Singleton<UserData>.instance.dmm_id = jnInfo["player_info"]["dmm_game_id"].Get<string>();
					}
				}
				Debug.Log("EndjnInfo");
			}

			// The index node is optional. Its session values also go only to UserData, leaving
			// this object's session_key, app_id and data_ver at their defaults.
			if (jnIndex != null && jnIndex.Count > 0)
			{
				Debug.Log("jnIndex");
				Singleton<UserData>.instance.open_unique_id = jnIndex["open_unique_id"].Get<string>();
				Singleton<UserData>.instance.session_key = jnIndex["session_key"].Get<string>();
				Singleton<UserData>.instance.app_id = (int)jnIndex["app_id"].Get<long>();
				Singleton<UserData>.instance.data_ver = (int)jnIndex["data_ver"].Get<long>();
			}
		}
	}
}
