/*
 * Encrypts or decrypts whole streams with Rijndael, using a key and IV derived from a password, so
 * both directions need the same password. Data is copied through a CryptoStream in 1024-byte
 * chunks, and any exception is logged and returned as false instead of thrown.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public static class CryptData
{
	public static bool Encrypt( Stream dst, Stream src, string password )
	{
		try 
		{
			using( RijndaelManaged rijndael = new RijndaelManaged() )
			{
				GenerateKeyFromPassword( rijndael, password );

				using( ICryptoTransform encrypter = rijndael.CreateEncryptor() )
				{
					// The final padded block is written when encstream is disposed, so dst is
					// complete only after this using block ends; on failure dst may keep partial
					// output.
					using( CryptoStream encstream = new CryptoStream( dst, encrypter, CryptoStreamMode.Write ) )
					{
						int len = 0;
				    	byte[] buffer = new byte[1024];
				   		while ( (len = src.Read(buffer, 0, buffer.Length)) > 0 )
				    	{
							encstream.Write(buffer, 0, len);
						}
					}
				}
			}
		}
		catch( System.Exception ex )
		{
			Debug.Log( ex.Message );
			return false;
		}

		return true;
	}
	
	public static bool Decrypt( Stream dst, Stream src, string password )
	{
		try 
		{
			using( RijndaelManaged rijndael = new RijndaelManaged() )
			{
				GenerateKeyFromPassword( rijndael, password );
				
				using( ICryptoTransform decrypter = rijndael.CreateDecryptor() )
				{
					// Reads decrypted bytes from src through decstream into dst; a failure partway
					// leaves what was already written.
					using( CryptoStream decstream = new CryptoStream( src, decrypter, CryptoStreamMode.Read ) )
					{
						int len = 0;
						byte[] buffer = new byte[1024];
						while( (len = decstream.Read( buffer, 0, buffer.Length)) > 0 )
						{
							dst.Write( buffer, 0, len );
						}
					}
				}
			}
		}
		catch( System.Exception ex )
		{
			Debug.Log( ex.Message );
			return false;
		}
		
		return true;
	}

	private static void GenerateKeyFromPassword( RijndaelManaged rijndael, string password )
	{
		// PBKDF2 with a fixed salt and 512 iterations, so one password always maps to one key and
		// IV. The key bytes come first and the IV bytes next from the same stream; with
		// RijndaelManaged defaults that is 32 bytes, then 16.
		var salt = Encoding.UTF8.GetBytes( "SALT_PLACEHOLDER" );
		var pbkdf = new Rfc2898DeriveBytes( password, salt );
		pbkdf.IterationCount = 512;
		rijndael.Key = pbkdf.GetBytes( rijndael.KeySize / 8 );
		rijndael.IV = pbkdf.GetBytes( rijndael.BlockSize / 8 );
	}
}
