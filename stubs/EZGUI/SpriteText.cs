// Stand-in for EZ GUI's SpriteText: a label that keeps its text, colours, size and clipping and draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Color borderColor = Color.black;
	public float characterSize = 1f;
	public float lineSpacing = 1f;
	public float maxWidth;
	public float maxHeight;
	public bool multiline = true;
	public bool needToLocalize = true;
	public Vector3 topClipPosition;
	public Vector3 bottomClipPosition;
	public Vector3 leftClipPosition;
	public Vector3 rightClipPosition;

	bool hidden;

	public string Text
	{
		get { return text; }
		set { SetText(value); }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetText(string t)
	{
		text = t ?? "";
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetGUITextColor(Color c)
	{
		SetColor(c);
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// Nothing is drawn, so there are no bounds to refresh.
	public void UpdateBounds()
	{
	}

	// Breaks the text into lines of at most maxChars characters, at spaces where it can.
	public void Wrap(int maxChars)
	{
		List<string> lines = new List<string>();
		foreach (string line in text.Split('\n'))
			WrapLine(line, maxChars, lines);
		text = string.Join("\n", lines);
	}

	public int GetNumberOfLines()
	{
		return Lines().Count;
	}

	// Width of the widest line, taking a character as half as wide as it is high.
	public float GetTextWidth()
	{
		int longest = 0;
		foreach (string line in Lines())
			longest = System.Math.Max(longest, line.Length);
		return longest * CharWidth();
	}

	float CharWidth()
	{
		return characterSize * 0.5f;
	}

	List<string> Lines()
	{
		List<string> lines = new List<string>();
		string plain = Regex.Replace(text, @"\[#[0-9A-Fa-f]{6,8}\]", "");
		if (plain.Length == 0)
			return lines;
		int maxChars = (multiline && maxWidth > 0f) ? System.Math.Max(1, (int)(maxWidth / CharWidth())) : int.MaxValue;
		foreach (string line in plain.Split('\n'))
			WrapLine(line, maxChars, lines);
		return lines;
	}

	static void WrapLine(string line, int maxChars, List<string> lines)
	{
		while (line.Length > maxChars)
		{
			int cut = line.LastIndexOf(' ', maxChars);
			if (cut <= 0)
			{
				lines.Add(line.Substring(0, maxChars));
				line = line.Substring(maxChars);
			}
			else
			{
				lines.Add(line.Substring(0, cut));
				line = line.Substring(cut + 1);
			}
		}
		lines.Add(line);
	}
}
