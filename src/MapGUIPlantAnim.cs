/*
 * Makes a plant sprite sway by scaling its height within 90–100% of its starting height, with a
 * random speed and phase for each instance.
 */
using System;
using UnityEngine;

public class MapGUIPlantAnim : MonoBehaviour
{
	private PackedSprite ps_plant;

	private float _width;
	private float _heightMax;
	private float _speed;
	private float actualT;
	
	private float sign = 1;

	#region MonoBehaviour methods

	private void Awake ()
	{
		ps_plant = GetComponent<PackedSprite> ();
		_width = ps_plant.width;
		_heightMax = ps_plant.height;
		_speed = UnityEngine.Random.Range (0.3f, 0.8f);
		// The random starting point keeps neighbouring plants out of step.
		actualT = UnityEngine.Random.Range (0.0f, 1.0f);
		
		sign = UnityEngine.Random.Range (0, 1) * -1;
	}

	private void LateUpdate ()
	{
		// The height is 0.9 + 0.1 × the lerp value, times the original; e.g. sign 0 at t 0.5 gives
		// 0.95 × height.
		ps_plant.SetSize (_width, _heightMax * (0.9f + 0.1f * Mathf.Lerp (sign, 1 - sign, actualT)));
		
		if (actualT > 1) {
			actualT = 0;
			sign = 1 - sign;
		} else {
			actualT += Time.deltaTime * _speed;
		}
	}

	#endregion
}
