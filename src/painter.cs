/*
 * Friendly character that carries a paint colour: the colour selects which of its sprites is
 * visible and which animation the character uses, and the fades run over every colour sprite at a
 * rate tied to how fast the body moves.
 */
using System.Collections;
using System.Collections.Generic;
using ZenraTra;
using UnityEngine;
using Random = UnityEngine.Random;

public class Painter : Character
{
	/// <summary>
	/// Values double as indexes into sprites, so the list is ordered None, Red, Blue, Green.
	/// </summary>
	public enum ePaintColor
	{
		None = 0,
		Red = 1,
		Blue = 2,
		Green = 3,
		MAX = 4,
	}

	ePaintColor _color;

	public List<PackedSprite> sprites = new List<PackedSprite>();

	public ePaintColor CurrentColor
	{
		get { return _color; }
		set
		{
			_color = value;

			for (var i = 0; i < sprites.Count; i++)
			{
				sprites[i].renderer.enabled = (i == (int)_color);

				if (i == (int)_color)
				{
					// The character's animation now comes from the visible sprite.
					spriteAnim = sprites[i].animation;
				}
			}
		}
	}

	public void InitPainter()
	{
		foreach (var item in sprites)
		{
			item.SetSize(10 * Level.blockSize / 10f, 10 * Level.blockSize / 10f);
		}

		// Starts with no colour, showing the sprite at index 0.
		CurrentColor = ePaintColor.None;
	}

	public override IEnumerator FadeOut()
	{
		// Each tick, every colour sprite gets the main sprite's RGB and a lowered alpha; the loop
		// ends once the main sprite's alpha is at or below 0.1.
		while (sprite.color.a > 0.1f)
		{
			yield return new WaitForSeconds(0.05f);
			foreach (var item in sprites)
			{
				// The fade step grows with speed above 20; slower bodies, and one at rest, drop 0.05
				// per tick.
				item.SetColor(
					new Color(sprite.color.r, sprite.color.g, sprite.color.b,
						sprite.color.a - 0.05f * Mathf.Max(rigidbody.velocity.magnitude, 20f) / 20f));
			}
		}
	}

	public override IEnumerator FadeIn()
	{
		// Runs until the main sprite is fully opaque.
		while (sprite.color.a < 1f)
		{
			yield return new WaitForSeconds(0.01f);
			foreach (var item in sprites)
			{
				// Same speed-based step as FadeOut, at least 0.05 per tick.
				item.SetColor(
					new Color(sprite.color.r, sprite.color.g, sprite.color.b,
						sprite.color.a + 0.05f * Mathf.Max(rigidbody.velocity.magnitude, 20f) / 20f));
			}
		}
	}
}
