/*
 * Fades a PackedSprite's alpha back and forth between 0 and 1 with white RGB, each pass taking 1 /
 * _speed seconds, so 1.25 to 2.5 s.
 */
using UnityEngine;

public class SpriteFlashAnim : MonoBehaviour
{
    PackedSprite ps_bgr;

    float _speed;
    Color _color;

	void Awake ()
    {
        ps_bgr = GetComponent<PackedSprite>();
        _color = Color.white;
        _speed = Random.Range(.4f, .8f);
	}

    float actualT = 0f;
    float sign = 0f;

	void LateUpdate ()
    {
        ps_bgr.Color = new Color(_color.r, _color.g, _color.b, Mathf.Lerp(sign, 1f - sign, actualT));
        if (actualT >= 1f)
        {
            actualT = 0f;
            // Flipping sign swaps the lerp ends, so the next pass fades the other way.
            sign = 1f - sign;
        }
        else
        {
            actualT += Time.deltaTime * _speed;
            if (actualT > 1f)
                actualT = 1f;
        }
	}
}
