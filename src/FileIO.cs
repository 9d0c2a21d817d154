/*
 * Saves and loads SaveData objects as XML that is gzip-compressed and then encrypted with
 * CryptData under a fixed key string. Save serializes to memory, compresses, encrypts into a
 * temporary file and copies that over the real file; Load reverses these steps into the requested
 * type. Both catch exceptions, log the message and report failure as false or default. Save skips
 * clean objects and clears isDirty only on success, and Load returns objects marked clean.
 */
using System;
using LitJson;
using BL;

public class FileIO
{
	public static int MOJI_TYPECOUT;

	/// <summary>
	/// Set by the PlayerData constructor, so it points at the most recently built PlayerData,
	/// including one that Load's XmlSerializer creates.
	/// </summary>
	public static PlayerData PLAYER_DATA = null;

	public static bool Save<Type>(string filePath, Type obj) where Type : SaveData
	{
		// A null or clean object writes nothing and returns false, the same result as a failure.
		if (obj == null || !obj.isDirty)
			return false;

		UnityEngine.Debug.Log("SAVE_PLAYERDATA:" + filePath);

		// Stamped before serializing so it is written to the file; if saving later fails, the
		// in-memory value still keeps the new time.
		obj.lastDate = DateTime.Now;

		try
		{
			var settings = new System.Xml.XmlWriterSettings()
			{
				Indent = true,
				Encoding = System.Text.Encoding.UTF8,
			};
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms, settings))
				{
					// Serializes by runtime type, so a subclass's fields are written even when
					// Type is a base class.
					System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer((obj.GetType()));
					serializer.Serialize(writer, obj);
				}

				// The data is written to a temporary file first, so a failed encrypt leaves the
				// previous save in place.
				using (System.IO.FileStream fs = new System.IO.FileStream(filePath + ".tmp", System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{
					using (System.IO.MemoryStream gzms = new System.IO.MemoryStream())
					{
						// leaveOpen true keeps gzms usable after gz is disposed, and that disposal
						// flushes the gzip trailer before the stream is rewound and encrypted.
						using (Ionic.Zlib.GZipStream gz = new Ionic.Zlib.GZipStream(gzms, Ionic.Zlib.CompressionMode.Compress, true))
						{
							ms.Position = 0;

							int bytesRead;
							byte[] buffer = new byte[1024];
							while ((bytesRead = ms.Read(buffer, 0, buffer.Length)) > 0)
							{
								gz.Write(buffer, 0, bytesRead);
							}
						}

						gzms.Position = 0;

						if (!CryptData.Encrypt(fs, gzms, "SAVE_DATA_KEY_PLACEHOLDER"))
						{
							return false;
						}
					}
				}
			}

			// The copy overwrites the old save before the temporary file is deleted; an exception
			// between the two leaves the .tmp file behind and ends in the catch.
			System.IO.File.Copy(filePath + ".tmp", filePath, true);
			System.IO.File.Delete(filePath + ".tmp");

			// Cleared only after the file is in place, so a failed save stays dirty and is written
			// again on the next call.
			obj.isDirty = false;
			return true;
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.Log(ex.Message);
		}

		return false;
	}

	public static Type Load<Type>(string filePath) where Type : SaveData
	{
		try
		{
			using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				using (System.IO.MemoryStream gzms = new System.IO.MemoryStream())
				{
					// A failed decrypt logs and returns default, which is null for these reference
					// types, so callers must check for null.
					if (!CryptData.Decrypt(gzms, fs, "SAVE_DATA_KEY_PLACEHOLDER"))
					{
						UnityEngine.Debug.Log("Player save data has been destroyed");
						return default(Type);
					}
					gzms.Position = 0;

					using (Ionic.Zlib.GZipStream gz = new Ionic.Zlib.GZipStream(gzms, Ionic.Zlib.CompressionMode.Decompress, false))
					{
						using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
						{
							int bytesRead;
							byte[] buffer = new byte[1024];
							while ((bytesRead = gz.Read(buffer, 0, buffer.Length)) > 0)
							{
								ms.Write(buffer, 0, bytesRead);
							}
							ms.Position = 0;

							// The serializer is built for the requested Type, so the class passed
							// to Load should match the one that was saved.
							var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Type));
							Type cdata = serializer.Deserialize(ms) as Type;

							// Cleared because construction during deserialization marks new
							// objects dirty.
							cdata.isDirty = false;
							return cdata;
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.Log(ex.Message);
		}
		return default(Type);
	}

	public static bool CopyFile(string inputFileName, string outputFileName)
	{
		try
		{
			// Overwrites an existing destination; any error is logged and returned as false.
			System.IO.File.Copy(inputFileName, outputFileName, true);
			return true;
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.Log(ex.Message);
		}
		return false;
	}

	public static bool DeleteFile(string fileName)
	{
		try
		{
			// File.Delete does not throw for a missing file, so that case still returns true.
			System.IO.File.Delete(fileName);
			return true;
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.Log(ex.Message);
		}
		return false;
	}
}
