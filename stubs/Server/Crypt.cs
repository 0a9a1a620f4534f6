// Stands in for the game's servers: the coding of Util.Encrypt / Util.Decrypt (src/Util.cs: UTF-8 XOR "ZenraTra-protocol", then Base64), read and written by the revenue and gift endpoints.
using System;
using System.Text;

static partial class Program
{
	const string protocolKey = "ZenraTra-protocol";

	static string Encrypt(string text)
	{
		return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
	}

	static string Decrypt(string text)
	{
		return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text.Trim())));
	}

	static byte[] Xor(byte[] data)
	{
		byte[] key = Encoding.UTF8.GetBytes(protocolKey);
		for (int i = 0; i < data.Length; i++)
			data[i] ^= key[i % key.Length];
		return data;
	}
}
