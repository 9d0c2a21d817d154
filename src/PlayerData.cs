/*
 * SaveData gives every save a registration time, a last-saved time and an isDirty flag kept out of
 * the XML, which FileIO uses to skip clean saves. PlayerData wraps each field in a property whose
 * setter marks the object dirty only when the value actually changes. On construction it registers
 * itself in FileIO.PLAYER_DATA and sets SaveVer to 1.0.
 */
using System;
using BL;

#pragma warning disable 0169,0649
public abstract class SaveData
{
	public DateTime registDate;
	public DateTime lastDate;

	/// <summary>
	/// XmlIgnore keeps the flag out of the file; it starts true so that a new object is written by
	/// the first Save.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public bool isDirty = true;

	public SaveData()
	{
		// XmlSerializer also runs this constructor, and the stored timestamps then overwrite these
		// values.
		registDate = DateTime.Now;
		lastDate = DateTime.Now;
	}

	public void SetDirty(bool flag)
	{
		isDirty = flag;
	}
}

public class PlayerData : SaveData
{
	public PlayerData()
	{
		FileIO.PLAYER_DATA = this;
		// Goes through the SaveVer setter, so a new object is dirty as well as registered.
		InitPlayerData();
	}

	private float m_SaveVer;
	public float SaveVer
	{
		get { return m_SaveVer; }
		set
		{
			if (m_SaveVer != value)
			{
				m_SaveVer = value;
				isDirty = true;
			}
		}
	}

	private string m_DeviceToken = string.Empty;
	public string DeviceToken
	{
		get { return m_DeviceToken; }
		set
		{
			if (m_DeviceToken != value)
			{
				m_DeviceToken = value;
				isDirty = true;
			}
		}
	}

	private string m_DeviceTokenOld = string.Empty;
	public string DeviceTokenOld
	{
		get { return m_DeviceTokenOld; }
		set
		{
			if (m_DeviceTokenOld != value)
			{
				m_DeviceTokenOld = value;
				isDirty = true;
			}
		}
	}

	private string m_UID;
	public string uid
	{
		get { return m_UID; }
		set
		{
			if (m_UID != value)
			{
				m_UID = value;
				isDirty = true;
			}
		}
	}

	private string m_Link_id;
	public string link_id
	{
		get { return m_Link_id; }
		set
		{
			if (m_Link_id != value)
			{
				m_Link_id = value;
				isDirty = true;
			}
		}
	}

	private int m_Lock_Status;
	public int lock_status
	{
		get { return m_Lock_Status; }
		set
		{
			if (m_Lock_Status != value)
			{
				m_Lock_Status = value;
				isDirty = true;
			}
		}
	}

	private int m_StartCount = 0;
	public int StartCount
	{
		get { return m_StartCount; }
		set
		{
			if (m_StartCount != value)
			{
				// Values above 9999999 are clamped, so 10000005 stores 9999999, while negative
				// values pass through unchanged.
				if (value > 9999999)
				{
					value = 9999999;
				}
				m_StartCount = value;
				isDirty = true;
			}
		}
	}

	public void InitPlayerData()
	{
		SaveVer = 1.0f;
	}

	/// <summary>
	/// Resets the identity fields to empty and the counter to 0; each setter marks dirty only when
	/// the value differs, so a null uid changed to empty does mark it.
	/// </summary>
	public void FirstPlayerData()
	{
		uid = string.Empty;
		link_id = string.Empty;
		lock_status = 0;
		StartCount = 0;
	}
}
