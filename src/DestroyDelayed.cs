/*
 * Removes its GameObject duration seconds after the component starts.
 */
using UnityEngine;

public class DestroyDelayed : MonoBehaviour 
{
	public float duration;
	
	private void Start () 
	{
		Destroy(gameObject, duration);
	}
}
