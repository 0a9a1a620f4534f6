/*
 * On a fast device with high quality on, only this component is removed; otherwise the whole
 * object is deactivated and destroyed.
 */
using UnityEngine;

public class DestroyOnSlowDevice : MonoBehaviour 
{
	void Start () 
	{
		if (!(RetinaLoader.IsFastDevice && RetinaLoader.HighQuality))
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
		else
			Destroy(this);
	}
}
