/*
 * Flies a mission-complete star from a random point on a screen edge to a target point, then plays
 * an optional sound and removes itself. Start sizes the star from index and picks the start edge
 * from the target's quadrant, then starts Animate. Animate moves the object over about a third of
 * a second, stops the trail, plays the clip if one is set, waits 1.7 seconds and destroys the game
 * object.
 */
using UnityEngine;
using System.Collections;

public class LevelMissionCompleteEffect : MonoBehaviour {
	public Vector3 target;
	public ParticleSystem trail;
	public ParticleSystem star;
	[HideInInspector]
	public int index = 0;
    public SoundManager.eSoundClip clip = SoundManager.eSoundClip.PAC_Music_Ingame1;
	
	Vector3 startPos;
	
	void Start ()
	{
		// Index 0, 1 and 2 give star sizes 150, 200 and 250; any other index keeps the particle
		// system's own size.
		switch (index) {
		case 0:
			star.startSize = 150f;
			break;
		case 1:
			star.startSize = 200f;
			break;
		case 2:
			star.startSize = 250f;
			break;
		}
		
		startPos = target;
		float w = GfxSettings.Instance().GetScreenWidth()/2;
		float h = CGame.Instance.GUICamera.orthographicSize;
		// Each quadrant starts the star either on the vertical edge opposite the target's side or
		// on the horizontal edge opposite its half, with even odds. For example, a target at (100,
		// -50) starts either at x = -w with a random y, or at y = h with a random x.
		if (target.x >= 0 && target.y >= 0)
		{
			if (Random.Range(0f, 100f) < 50)
			{
				startPos.x = -w;
				startPos.y = Random.Range(-h, h);
			}
			else
			{
				startPos.x = Random.Range(-w, w);
				startPos.y = -h;
			}
		}
		else if (target.x >= 0 && target.y < 0)
		{
			if (Random.Range(0f, 100f) < 50)
			{
				startPos.x = -w;
				startPos.y = Random.Range(-h, h);
			}
			else
			{
				startPos.x = Random.Range(-w, w);
				startPos.y = h;
			}
		}
		else if (target.x < 0 && target.y >= 0)
		{
			if (Random.Range(0f, 100f) < 50)
			{
				startPos.x = w;
				startPos.y = Random.Range(-h, h);
			}
			else
			{
				startPos.x = Random.Range(-w, w);
				startPos.y = -h;
			}
		}
		else if (target.x < 0 && target.y < 0)
		{
			if (Random.Range(0f, 100f) < 50)
			{
				startPos.x = w;
				startPos.y = Random.Range(-h, h);
			}
			else
			{
				startPos.x = Random.Range(-w, w);
				startPos.y = h;
			}
		}
		
		StartCoroutine( Animate() );
	}
	
	IEnumerator Animate()
	{
		float t = 0f;
		while (true)
		{
			transform.position = Vector3.Lerp(startPos, target, t);
			
			// At speed 3, t passes 1 after about 0.33 seconds. The loop breaks before drawing that
			// frame, so the last position set can fall just short of target.
			t += Time.deltaTime * 3f;
			if (t > 1)
				break;
			
			yield return 0;
		}
		
		if (trail != null)
		{
			trail.Stop();
		}
        // The default clip PAC_Music_Ingame1 means no sound; any other clip is played once the
        // flight ends.
        if (clip != SoundManager.eSoundClip.PAC_Music_Ingame1)
        {
            SoundManager.Instance.Play(clip, 1);
        }
		
		yield return new WaitForSeconds(1.7f);
		
		Destroy(gameObject);
	}
}
