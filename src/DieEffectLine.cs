/*
 * Animates a flashing line over a 0.5 s cycle, picking a new random angle and length each cycle
 * while playing. It registers itself with the current game mode at Start, so a session must exist.
 */
using UnityEngine;

public class DieEffectLine : MonoBehaviour 
{
	private Material mat;
	
	private bool isPlaying = false;
	private float time = 0;
	private float lifeTime = 0.5f;
	
	void Start () {
		CGame.gameMode.dieEffectLines.Add(this);
		mat = GetComponentInChildren<Renderer>().material;
		
		Play();
	}
	
	void Update () {
		// Triangle wave: alpha is 0 at time 0, 1 at 0.25 and 0 again at 0.5.
		mat.color = new Color(1, 1, 1, 1 - Mathf.Abs((time - lifeTime / 2) / (lifeTime / 2)));
		
		time += Time.deltaTime;
		if (time >= lifeTime && isPlaying)
		{
			time -= lifeTime;
			
			transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
			transform.localScale = new Vector3(Random.Range(3, 4.5f), 1, 1);
		}
	}
	
	public void Stop () {
		isPlaying = false;
	}
	
	public void Play () {
		// A random start phase keeps several lines from flashing together.
		time = Random.Range(0, lifeTime);
		transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
		transform.localScale = new Vector3(Random.Range(3, 4.5f), 1, 1);
		isPlaying = true;
	}
	
	void OnEnable () {
		Play();
	}
}
