/*
 * Fades a sprite's alpha back and forth between 0.2 and 0.8, at a speed picked at random for each
 * instance.
 */
using System;
using UnityEngine;

public class MapGUICastleShine : MonoBehaviour
{
	private PackedSprite ps_shine;

	private float _speed;
	private Color _color;
	private float actualT;
	
	private float sign = 0.2f;

	#region MonoBehaviour methods

	private void Awake ()
	{
		ps_shine = GetComponent<PackedSprite> ();
		_color = Color.white;
		_speed = UnityEngine.Random.Range (0.4f, 1.2f);
	}

	private void LateUpdate ()
	{
		// Setting sign to 1 - sign swaps the ends, so the sweeps alternate between 0.2 to 0.8 and
		// 0.8 to 0.2.
		ps_shine.Color = new Color (_color.r, _color.g, _color.b, Mathf.Lerp (sign, 1 - sign, actualT));
		
		if (actualT > 1) {
			actualT = 0;
			sign = 1 - sign;
		} else {
			actualT += Time.deltaTime * _speed;
		}
	}

	#endregion
}
