/*
 * Hashes a string's UTF-8 bytes with MD5 into lowercase hex, and Sign passes that digest with a
 * key, by default the device identifier, to StringCipher.Encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class MD5
{
	public static string Sum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding ();
		byte[] bytes = ue.GetBytes (strToEncrypt);

		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash (bytes);

		// Convert the hash bytes to a string (base 16)
		string hashString = string.Empty;

		for (int i = 0; i < hashBytes.Length; i++) 
		{
			// PadLeft keeps single-digit bytes two characters wide, so 0x0a becomes "0a" rather
			// than "a".
			hashString += Convert.ToString (hashBytes [i], 16).PadLeft (2, '0');
		}

		return hashString.PadLeft (32, '0');
	}

	public static string Sign(string strToEncrypt)
	{
		return Sign (strToEncrypt, SystemInfo.deviceUniqueIdentifier);
	}

	public static string Sign(string strToEncrypt, string GUID)
	{
		string sum = MD5.Sum (strToEncrypt);
		string encrypted = StringCipher.Encrypt (sum, GUID);

		return encrypted;
	}
}
