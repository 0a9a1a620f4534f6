/*
 * Animates a charge between two points set through startPos and endPos before Start, and runs two
 * endless coroutines. SparkAnim plays the spark and a sound at a random point on the line every 1
 * to 3 s. Charge plays the sprite, moves rotateHelper along the line, then waits 1 to 4 s.
 */
using UnityEngine;
using System.Collections;

public class ElectricCharge : MonoBehaviour 
{
	public Transform	start;
	public Transform	end;
	public ParticleSystem spark;
	
	public Transform rotateHelper;
	
	public PackedSprite sprite;
	
	public float chargeLength = 256;
	
	[HideInInspector]	public Vector3	startPos;
	[HideInInspector]	public Vector3	endPos;
		
	void Start () {
		start.position = startPos;
		end.position = endPos;
		
		rotateHelper.transform.position = start.position;
		rotateHelper.transform.LookAt(end);
		
		StartCoroutine(Charge());
		StartCoroutine(SparkAnim());
	}
	
	IEnumerator SparkAnim () {				
		while (true) {
			yield return new WaitForSeconds(Random.Range(1f, 3f));
			
			spark.transform.position = Vector3.Lerp(start.position, end.position, Random.Range(0f,1f));
			spark.Play();
			SoundManager.PlayRandomSpark();
		}
	}
	
	IEnumerator Charge () {
		while (true) {
			rotateHelper.transform.position = start.position;
			sprite.renderer.enabled = true;
			sprite.PlayAnim(0);
			
			yield return new WaitForSeconds(0.1666f);
			
			float maxT = Vector3.Distance(start.position, end.position);
			// The fraction of the path where travel stops, leaving chargeLength before the end:
			// distance 1024 and length 256 give 0.75. A path shorter than chargeLength gives a
			// negative value and no travel.
			maxT = (maxT - chargeLength) / maxT;
			
			// t grows by 2 per second, so reaching 0.75 takes about 0.375 s.
			for (float t = 0; t < maxT; t += Time.deltaTime * 2.0f){
				rotateHelper.transform.position = Vector3.Lerp(start.position, end.position, t);
				yield return null;
			}
			
			// Snaps to the exact stop point, since the loop can end short of maxT.
			rotateHelper.transform.position = Vector3.Lerp(start.position, end.position, maxT);
			sprite.PlayAnim(2);
			
			yield return new WaitForSeconds(Random.Range(1f, 4f));
		}
	}
}
