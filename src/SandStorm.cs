/*
 * Moves a pool of preset planes leftward across local space while spinning them, and disables each
 * plane once it passes -startX. Whenever the spawn delay runs out, it re-enables the first
 * inactive plane at +startX, at a random height within ±yDifference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SandStorm : MonoBehaviour {
	
	public List<GameObject> planes;

	public float minDelay;
	public float maxDelay;

	public float minSpeed;
	public float maxSpeed;

	public float startX;
	public float yDifference;
	public float rotSpeed;

	
	// Use this for initialization
	void Start () {
		StartCoroutine(Animate() );
	}
	
	IEnumerator Animate () {
		while( true ){
			foreach( GameObject go in planes ){
				if( go.activeSelf ){
					// Speed is drawn again every frame, so each plane's motion jitters between
					// minSpeed and maxSpeed.
					go.transform.localPosition += Vector3.left * Random.Range( minSpeed, maxSpeed ) * Time.deltaTime;
					go.transform.Rotate( 0, 0, rotSpeed * Time.deltaTime, Space.World );
					if( go.transform.localPosition.x < -startX )
						go.SetActive( false );
				}
			}
			delay -= Time.deltaTime;
			if( delay < 0 )
				foreach( GameObject go in planes )
					if( !go.activeSelf ){
						go.SetActive( true );
						go.transform.localPosition = Vector3.right * startX + Vector3.up * Random.Range( -yDifference, yDifference );
						delay = Random.Range( minDelay, maxDelay );
						break;
					}
			yield return 0;
		}
	}
	
	/// <summary>
	/// Starts negative so the first frame spawns at once. If no plane is inactive, the delay stays
	/// negative and spawning is retried every frame.
	/// </summary>
	float delay = -1.0f;
}
