// Stands in for the game's servers: the coding of Util.Encrypt (src/Util.cs: UTF-8 XOR "ZenraTra-protocol", then Base64), read by the revenue endpoints.
using System;
using System.Text;

static partial class Program
{
	const string protocolKey = "ZenraTra-protocol";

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
