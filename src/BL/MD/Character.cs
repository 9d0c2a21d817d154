/*
 * Holds one character's master data. The JSON constructor copies the numeric and text fields
 * directly. Each name, reading and profile property resolves its text only when read. It first
 * returns its private field if that holds text. Otherwise it asks the OtherData singleton for the
 * localized record with the same id. If that lookup finds nothing, it logs an error and returns an
 * empty string. GetFullName and GetFullNameRuby are built on these getters, so they share the same
 * lookup and fallback.
 */
using System;
using static BL.Localize;

namespace BL.MD
{
	///<summary>キャラクターデータ</summary>
	[Serializable]
	public class Character
	{
		///<summary>表示順</summary>
		public int sort;

		///<summary>ID</summary>
		public int id;

		///<summary>リソースID</summary>
		public int resourceId;

		///<summary>苗字</summary>
		private string _familyName;

		///<summary>名前</summary>
		private string _firstName;

		///<summary>苗字フリガナ</summary>
		private string _familyNameRuby;

		///<summary>名前フリガナ</summary>
		private string _firstNameRuby;
		
		///<summary>プレイヤーかどうか</summary>
		public bool isPlayer;

		///<summary>誕生日</summary>
		private string _birthday;

		///<summary>血液型</summary>
		private string _bloodType;

		///<summary>身長</summary>
		private string _height;

		///<summary>図鑑の説明</summary>
		private string _flavor;

		/// <summary>
		/// Filled from the JSON key "vc" by the node constructor; name_roman comes from the key of
		/// the same name.
		/// </summary>
		public string characterVoice;
		public string name_roman;

		public Character() {}
		/// <summary>
		/// Fills only sort, id, resourceId, isPlayer, characterVoice and name_roman. The private
		/// name and profile fields stay unset, so the getters reach the localized lookup unless
		/// those fields are filled some other way.
		/// </summary>
		public Character(JsonNode jn)
		{
			this.sort = (int)jn["sort"].Get<long>();
			this.id = (int)jn["id"].Get<long>();
			this.resourceId = (int)jn["resource_id"].Get<long>();
			// Any nonzero is_player value counts as true, so 1 and 2 both mark a player; only 0
			// gives false.
			this.isPlayer = ((int)jn["is_player"].Get<long>() != 0);
			this.characterVoice = jn["vc"].Get<string>();
			this.name_roman = jn["name_roman"].Get<string>();
		}

		//苗字
		public string familyName
		{
			get
			{
				if(!String.IsNullOrEmpty(this._familyName))
				{
					return this._familyName;
				}

				// The lookup is keyed by id and runs again on every read, because its result is
				// not kept on this object.
				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.familyName;
				}

				// Reached when neither the field nor a localized entry was found; this path
				// returns an empty string rather than null.
				UnityEngine.Debug.LogError("Error:Character familyName");
				return String.Empty;
			}
		}
		//名前
		public string firstName
		{
			get
			{
				if(!String.IsNullOrEmpty(this._firstName))
				{
					return this._firstName;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.firstName;
				}

				UnityEngine.Debug.LogError("Error:Character firstName");
				return String.Empty;
			}
		}
		//苗字フリガナ
		public string familyNameRuby
		{
			get
			{
				if(!String.IsNullOrEmpty(this._familyNameRuby))
				{
					return this._familyNameRuby;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.familyNameRuby;
				}

				UnityEngine.Debug.LogError("Error:Character familyNameRuby");
				return String.Empty;
			}
		}
		//名前フリガナ
		public string firstNameRuby
		{
			get
			{
				if(!String.IsNullOrEmpty(this._firstNameRuby))
				{
					return this._firstNameRuby;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.firstNameRuby;
				}

				UnityEngine.Debug.LogError("Error:Character firstNameRuby");
				return String.Empty;
			}
		}
		//誕生日
		public string birthday
		{
			get
			{
				if(!String.IsNullOrEmpty(this._birthday))
				{
					return this._birthday;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.birthday;
				}

				UnityEngine.Debug.LogError("Error:Character birthday");
				return String.Empty;
			}
		}
		//血液型
		public string bloodType
		{
			get
			{
				if(!String.IsNullOrEmpty(this._bloodType))
				{
					return this._bloodType;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.bloodType;
				}

				UnityEngine.Debug.LogError("Error:Character bloodType");
				return String.Empty;
			}
		}
		//身長
		public string height
		{
			get
			{
				if(!String.IsNullOrEmpty(this._height))
				{
					return this._height;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.height;
				}

				UnityEngine.Debug.LogError("Error:Character height");
				return String.Empty;
			}
		}
		//図鑑の説明
		public string flavor
		{
			get
			{
				if(!String.IsNullOrEmpty(this._flavor))
				{
					return this._flavor;
				}

				L_Character l = Singleton<OtherData>.instance.GetLocalizeCharacterById(this.id);
			 	if(l != null)
				{
					return l.flavor;
				}

				UnityEngine.Debug.LogError("Error:Character flavor");
				return String.Empty;
			}
		}

		/// <summary>
		/// フルネームを取得する
		/// </summary>
		public string GetFullName()
		{
			// firstName is read twice here, so a missing entry means two lookups and, on failure,
			// two error logs. Example: familyName "A" and firstName "B" give "A B"; an empty
			// firstName gives just "A" with no trailing space.
			return this.familyName + ((!String.IsNullOrEmpty(this.firstName)) ? (" " + this.firstName) : String.Empty);
		}

		/// <summary>
		/// フルネームフリガナを取得する
		/// </summary>
		public string GetFullNameRuby()
		{
			return this.familyNameRuby + ((!String.IsNullOrEmpty(this.firstNameRuby)) ? (" " + this.firstNameRuby) : String.Empty);
		}
	}
}
