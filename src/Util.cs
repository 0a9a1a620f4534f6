using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

public static class Util
{
	/// <summary>
	/// Key of the server protocol's encoding; the servers must use the same one.
	/// </summary>
	private const string protocolKey = "ZenraTra-protocol";

	/// <summary>
	/// Catmull-Rom spline through pts. The integer part of t picks the segment, which runs from
	/// pts[i + 1] to pts[i + 2], so t goes from 0 to pts.Count - 3.
	/// </summary>
	public static Vector3 CatmulRom(List<Vector3> pts, float t)
	{
		int i = Math.Max(0, Math.Min((int)t, pts.Count - 4));
		float u = t - i;
		float u2 = u * u;
		float u3 = u2 * u;
		Vector3 p0 = pts[i];
		Vector3 p1 = pts[i + 1];
		Vector3 p2 = pts[i + 2];
		Vector3 p3 = pts[i + 3];

		return (p1 * 2f
			+ (p2 - p0) * u
			+ (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2
			+ (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
	}

	/// <summary>
	/// Cubic Hermite curve from p1 (tangent t1) to p2 (tangent t2), t from 0 to 1.
	/// </summary>
	public static Vector3 Hermite(Vector3 p1, Vector3 t1, Vector3 p2, Vector3 t2, float t)
	{
		float tt = t * t;
		float ttt = tt * t;
		float h1 = 2f * ttt - 3f * tt + 1f;
		float h2 = -2f * ttt + 3f * tt;
		float h3 = ttt - 2f * tt + t;
		float h4 = ttt - tt;

		return p1 * h1 + p2 * h2 + t1 * h3 + t2 * h4;
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		hex = hex.TrimStart('#');
		float r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
		float g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
		float b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
		float a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// Groups thousands with commas: 12345 becomes "12,345".
	/// </summary>
	public static string FormatCash(int cash)
	{
		return cash.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "m:ss", or "h:mm:ss" from one hour up.
	/// </summary>
	public static string TimeToStr(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		int h = seconds / 3600;
		int m = (seconds % 3600) / 60;
		int s = seconds % 60;
		if (h > 0)
			return string.Format("{0}:{1:00}:{2:00}", h, m, s);
		return string.Format("{0}:{1:00}", m, s);
	}

	/// <summary>
	/// Server protocol encoding: the UTF-8 bytes XORed with protocolKey, then Base64.
	/// </summary>
	public static string Encrypt(string text)
	{
		return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
	}

	/// <summary>
	/// Reverses Encrypt.
	/// </summary>
	public static string Decrypt(string text)
	{
		return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text.Trim())));
	}

	private static byte[] Xor(byte[] data)
	{
		byte[] key = Encoding.UTF8.GetBytes(protocolKey);
		for (int i = 0; i < data.Length; i++)
		{
			data[i] ^= key[i % key.Length];
		}
		return data;
	}

	public static void SetLayerRecursively(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform child in t)
		{
			SetLayerRecursively(child, layer);
		}
	}

	/// <summary>
	/// The Documents folder sits beside the app bundle, two levels above dataPath
	/// (&lt;app&gt;/&lt;name&gt;.app/Data).
	/// </summary>
	public static DateTime GetIPhoneDocumentsFolderCreationDate()
	{
		string appFolder = Path.GetDirectoryName(Path.GetDirectoryName(Application.dataPath));
		return Directory.GetCreationTime(Path.Combine(appFolder, "Documents"));
	}

	public static void Each<T>(this IEnumerable<T> items, Action<T> action)
	{
		foreach (T item in items)
		{
			action(item);
		}
	}

	public static void ReverseEach<T>(this IList<T> items, Action<T> action)
	{
		for (int i = items.Count - 1; i >= 0; i--)
		{
			action(items[i]);
		}
	}

	/// <summary>
	/// Fisher-Yates shuffle in place, using UnityEngine.Random.
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
