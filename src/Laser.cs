/*
 * A laser emitter that cycles on and off after the level starts. WaitLaser delays by waitTime and
 * then turns the beam on; from then on, StopLaser and StartLaser start each other, keeping the
 * beam on for lifeTime and off for sleepTime. While the game is in progress, each Update raycasts
 * down the emitter's axis, stretches the line to the hit, moves a spark there and kills any
 * character hit unless it is a Painter of the laser's colour. Smoke appears one frame late at the
 * previous spark position. Timings and colour are saved as sti, lti, wti and lc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;

public class Laser : LevelElement
{
	public LineRenderer line;
	GameObject spark;
	public UnityEngine.GameObject[] sparks;
	public UnityEngine.GameObject smoke_prefab;
	Vector3 dest;
	public List<Texture2D> textures;
	
	float lifeTime = 1;
	float waitTime = 0;
	float sleepTime = 0;
	
	int color;
	
	AudioSource audio_laserloop;
	
	Vector3 prevSparkPos;
	
	void Update()
	{
		if (paused)
		{
			return;
		}
		// The beam logic runs only while the game is in progress and not during a replay.
		if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress && !isReplaying)
			OnFixedUpdate();
	}
	
	IEnumerator WaitLaser()
	{
		// The countdown advances only while neither the game nor this element is paused, and it is
		// scaled by TimeElapseFactor.
		for (float t = waitTime; t > 0; )
		{
			if (CGame.gameMode.State != GameMode.eState.paused && !paused)
				t -= Time.deltaTime * CGame.gameMode.TimeElapseFactor;
			
			yield return 0;
		}
		
		audio_laserloop = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_LaserLoop, 0, true);
		if (audio_laserloop != null)
			audio_laserloop.transform.parent = transform;

		line.gameObject.SetActive(true);
		
		// With a sleepTime of 0 the beam stays on once started; otherwise the on/off cycle begins
		// here.
		if (sleepTime > 0)
			StartCoroutine(StopLaser());
	}
	
	IEnumerator StartLaser()
	{
		for (float t = sleepTime; t > 0; )
		{
			if (CGame.gameMode.State != GameMode.eState.paused && !paused)
				t -= Time.deltaTime * CGame.gameMode.TimeElapseFactor;
			
			yield return 0;
		}
		
		audio_laserloop = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_LaserLoop, 0, true);
		if (audio_laserloop != null)
			audio_laserloop.transform.parent = transform;

		line.gameObject.SetActive(true);
		StartCoroutine(StopLaser());
	}
	
	IEnumerator StopLaser()
	{
		// The on phase counts down by plain deltaTime, without TimeElapseFactor.
		for (float t = lifeTime; t > 0; )
		{
			if (CGame.gameMode.State != GameMode.eState.paused && !paused)
				t -= Time.deltaTime;
			
			yield return 0;
		}
		
		if (audio_laserloop != null)
		{
			audio_laserloop.Stop();
			Destroy(audio_laserloop.gameObject);
		}

		line.gameObject.SetActive(false);
		
		// Uses the same test as OnFixedUpdate, so smoke appears where the beam last hit when it
		// switches off.
		if (prevRootTransform != null 
			&& prevRootTransform.gameObject.layer == 16
			&& prevRootTransform.parent.gameObject.layer != 19)
		{
			showSmokeNextFrame = true;
		}
		
		StartCoroutine(StartLaser());
	}
	
	public void MuteLaser(bool mute)
	{
		if (audio_laserloop != null)
			audio_laserloop.mute = mute;
	}
	
	public override void SetEditorMode() 
	{
		if (colliderContainer != null)
			Destroy(colliderContainer);
		
		spark.gameObject.SetActive(false);
	}
	
	public override LevelElement Copy() 
	{
		LevelElement copy = base.Copy();
		
		(copy as Laser).sleepTime = sleepTime;
		(copy as Laser).lifeTime = lifeTime;
		(copy as Laser).waitTime = waitTime;
		
		return copy;
	}
	
	public void SetColor(Painter.ePaintColor i)
	{
		color = (int)i;
		sprite.PlayAnim(color);
		line.renderer.material.mainTexture = textures[color];
	}
	
	public int GetColor()
	{
		return color;
	}
	
	public void SetParams(float sleep, float live)
	{
		sleepTime = sleep;
		lifeTime = live;
	}
	
	public void SetSleep(float sleep)
	{
		sleepTime = sleep;
	}
	
	public void SetLife(float live)
	{
		lifeTime = live;
	}
	
	public float GetLife()
	{
		return lifeTime;
	}
	
	public float GetSleep()
	{
		return sleepTime;
	}
	
	public void SetWait(float wait)
	{
		waitTime = wait;
	}
	
	public float GetWait()
	{
		return waitTime;
	}
	
	public override void Init() 
	{
		base.Init();
		
		line.SetWidth(5f * Level.blockSize / 10.0f, 5f * Level.blockSize / 10.0f);
		
		line.gameObject.SetActive(false);
		
		// Colour 0 is kept for white and is raised to 1. Because sparks is indexed by colour-1,
		// sparks[0] belongs to colour 1.
		if (color == 0)
			color++; //0 for white
		
		SetColor((Painter.ePaintColor)color);
		
		spark = Instantiate(sparks[color-1]) as GameObject;
		spark.transform.parent = transform;
		spark.gameObject.SetActive(false);
		spark.transform.localRotation = transform.localRotation;

		StartCoroutine(PulseFull());
	}
	
	private IEnumerator PulseFull()
	{
		// The width swings between 45 and 60, and t moves 7 per second, so each sweep takes about
		// 1/7 second. This replaces the width set in Init.
		float minWidth = 45f;
		float maxWidth = 60f;
		float t = 0;
		int sign = 1;
		
		while (true)
		{
			float width = Mathf.Lerp(minWidth, maxWidth, t);
			line.SetWidth(width, width);
			t += Time.deltaTime * 7f * sign;
			
			if (t >= 1)
				sign = -1;
			else if (t <= 0)
				sign = 1;
			
			yield return 0;
		}
	}
	
	public override void OnLevelStarted() 
	{
		base.OnLevelStarted();
		StartCoroutine(WaitLaser());
	}
	
	public override bool AllowOnSameTile(LevelElement.eElementType eType) 
	{
		System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();
		
		if (type == GetType())
			return false;
		
		return true;
	}
	
	bool showSmokeNextFrame;
	
	Transform smokeparent;
	Transform prevSmokeParent;
	
	Transform rootTransform;
	Transform prevRootTransform;
	
	protected void OnFixedUpdate()
	{
		// Smoke is spawned if the previous frame requested it and the spark has either jumped more
		// than 20 units or is inactive. The smoke is parented to the previous hit transform and
		// destroyed after 0.82 seconds.
		if (spark.gameObject.activeInHierarchy && Vector3.Distance(prevSparkPos, spark.transform.position) > 20f
			|| !spark.gameObject.activeInHierarchy)
		{
			if (showSmokeNextFrame)
			{
				showSmokeNextFrame = false;
				GameObject smoke = Instantiate(smoke_prefab) as GameObject;
				smoke.transform.parent = prevSmokeParent;
				// The smoke sits 5 units along the laser's local down direction from the last
				// spark position.
				smoke.transform.position = prevSparkPos + transform.localRotation * Vector3.down * 5f;
				smoke.transform.rotation = Quaternion.identity;
				Destroy(smoke.gameObject, 0.82f);
			}
		}
		
		// The previous-frame values are stored before this frame's raycast overwrites the current
		// ones.
		prevSparkPos = spark.transform.position;
		
		prevSmokeParent = smokeparent;
		prevRootTransform = rootTransform;
		
		if (!line.gameObject.activeSelf)
		{
			if (spark.gameObject.activeInHierarchy) 
				spark.gameObject.SetActive(false);
			
			return;
		}
		
		if (!spark.gameObject.activeInHierarchy)
			spark.gameObject.SetActive(true);
		
		RaycastHit hit;
		// The mask starts from -1 (all bits) and subtracts three bits, so the ray hits every layer
		// except those three.
		Physics.Raycast(sprite.transform.position, transform.up*-1f, out hit, float.MaxValue, -1 - 0x200000 - 0x4000 - 0x400);
		
		// The line, spark, kill and smoke checks run only on frames where the hit point changes.
		if (hit.collider != null && hit.point != dest)
		{
			dest = hit.point;
			line.SetPosition(0, sprite.transform.position);
			line.SetPosition(1, dest);
			
			// Expects the hit collider to sit two levels below the transform that carries
			// Character.
			rootTransform = hit.collider.transform.parent.parent;
			Character chr = rootTransform.GetComponent<Character>();
			if (chr != null)
			{
				// A Painter survives only when its CurrentColor equals the laser colour; for
				// example, laser colour 2 kills a Painter of colour 1.
				if (chr.type != eElementType.Character_Friend_Painter)
					chr.Die();
				else
				{
					Painter p = chr as Painter;
					if ((int)p.CurrentColor != color)
						chr.Die();
				}
			}
			
			if (prevRootTransform != null 
				&& prevRootTransform.gameObject.layer == 16
				&& prevRootTransform.parent.gameObject.layer != 19)
			{
				showSmokeNextFrame = true;
			}
	
			smokeparent = hit.transform;
			spark.transform.position = hit.point;
		}
	}
	
	public override void LoadHashtable(Hashtable data) 
	{
		base.LoadHashtable(data);
		
		// sti and lti are required, while wti and lc keep their current values when absent.
		sleepTime = float.Parse(data["sti"].ToString());
		lifeTime = float.Parse(data["lti"].ToString());
		
		if (data["wti"] != null)
			waitTime = float.Parse(data["wti"].ToString());
		
		if (data["lc"] != null)
			color = int.Parse(data["lc"].ToString());
	}
	
	public override Hashtable ToHashtable() 
	{
		Hashtable data = base.ToHashtable();
		
		data["sti"] = sleepTime.ToString();
		data["lti"] = lifeTime.ToString();
		data["wti"] = waitTime.ToString();
		data["lc"] = color.ToString();

		return data;
	}
}
