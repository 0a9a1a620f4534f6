/*
 * Physics-driven hazard that warns when a character comes near and explodes on demand. On each
 * physics step it sets rigidbody drag from the angle between its velocity and gravity, with a
 * different drag range and different thresholds under touch controls. Each frame it finds the
 * nearest character; within alertDistance it alternates between its normal and red sprites at a
 * rate that rises as the character gets closer, and its float animation speeds up. Explode runs a
 * coroutine on the game mode that shows the blast, leaves a crater and kills the given character
 * after a short delay.
 */
using Facebook.MiniJSON;
using ZenraTra;
using UnityEngine;

public class Neander : LevelElement
{
	public PackedSprite ps_explosion;
	public PackedSprite spr_red;

	/// <summary>
	/// Distance in world units, measured on x and y, inside which the alert blinking starts.
	/// </summary>
	public float alertDistance = 300f;

	/// <summary>
	/// Blink rate range: maxFPS at zero distance, minFPS at alertDistance.
	/// </summary>
	public float minFPS = 2f;
	public float maxFPS = 15f;

	/// <summary>
	/// Float animation speed range, fastest at zero distance.
	/// </summary>
	public float minAnimSpeed = 120f;
	public float maxAnimSpeed = 1500f;

	[HideInInspector]
	public float minDrag = 2f;
	[HideInInspector]
	public float maxDrag = 5f;
	float dragMultiplier = 1f;

	float minHelperAngle = 20f;

	bool isColliding;
	Vector3 _savedVelocity;
	Vector3 _savedAngularVelocity;

	float alertWaitTime;
	float alertTime;
	bool alertSprite;

	GameObject activeSprite;

	bool isAlertEnabled;

	public override void Init()
	{
		base.Init();

		// Touch control modes use a wider drag range than other control modes.
		if (UserSaveData.Control == UserSaveData.eControl.touch || UserSaveData.Control == UserSaveData.eControl.touch_d
			|| UserSaveData.Control == UserSaveData.eControl.touch_j)
		{
			minDrag = 2.5f;
			maxDrag = 9f;
		}

		// Scaled by blockSize/10, like the main sprite in base.Init.
		spr_red.SetSize(spr_red.width * Level.blockSize / 10f, spr_red.height * Level.blockSize / 10f);
		spr_red.transform.localPosition *= Level.blockSize / 10f;

		ps_explosion.SetSize(ps_explosion.width * Level.blockSize / 10f, ps_explosion.height * Level.blockSize / 10f);
		ps_explosion.transform.localPosition *= Level.blockSize / 10f;

		spr_red.gameObject.SetActive(false);

		// Starts on the normal sprite at the slowest float speed.
		activeSprite = sprite.gameObject;
		activeSprite.animation["neander_float"].speed = minAnimSpeed;
	}

	void FixedUpdate()
	{
		if (paused)
		{
			return;
		}

		// Skipped while a replay runs, so drag changes do not disturb the replayed pose.
		if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress
			&& !isReplaying)
		{
			OnFixedUpdate();
		}
	}

	public override void SetEditorMode()
	{
		rigidbody.isKinematic = true;

		if (colliderContainer != null)
		{
			Destroy(colliderContainer);
		}
	}

	public override bool AllowOnSameTile(LevelElement.eElementType eType)
	{
		// prototype
		var type = ZenraTra.Storage.Instance.GetLevelElementByType(eType).GetType();
		if (type == GetType())
		{
			return false;
		}
		else if (type == typeof(Drako))
		{
			return false;
		}

		return true;
	}

	public void Explode(Character c)
	{
		// Runs on the game mode rather than on this object, so the coroutine keeps going if this
		// object is destroyed.
		CGame.gameMode.StartCoroutine(Explosion(c));
	}

	System.Collections.IEnumerator Explosion(Character c)
	{
		// Detached so the blast stays in place if the element moves or is removed.
		ps_explosion.transform.parent = null;
		ps_explosion.renderer.enabled = true;
		ps_explosion.SetState(0);

		var crater = Instantiate(Resources.Load<GameObject>("BombCrater")) as GameObject;
		crater.transform.position = transform.position;
		crater.transform.parent = CGame.gameMode.Level.transform;

		// The crater is set 100 units along z in the level's local space and given a random turn.
		var locpos = crater.transform.localPosition;
		locpos.z = 100f;
		crater.transform.localPosition = locpos;

		crater.transform.Rotate(0, 0, Random.Range(0, 360));

		SoundManager.Instance.Play(SoundManager.eSoundClip.Game_BombExplode, 1);

		yield return new WaitForSeconds(0.4f);
		// The character dies 0.4 s after the blast starts; the explosion sprite is reparented 1.6
		// s later if it still exists.
		c.Die();
		yield return new WaitForSeconds(1.6f);

		if (ps_explosion != null)
		{
			ps_explosion.transform.parent = transform;
		}
	}

	public override void Pause(bool pause)
	{
		base.Pause(pause);

		if (pause)
		{
			_savedVelocity = rigidbody.velocity;
			_savedAngularVelocity = rigidbody.angularVelocity;

			rigidbody.isKinematic = true;
		}
		else
		{
			rigidbody.isKinematic = false;
			rigidbody.velocity = _savedVelocity;
			rigidbody.angularVelocity = _savedAngularVelocity;
			rigidbody.WakeUp();
		}
	}

	protected void OnFixedUpdate()
	{
		// Vector2.Angle uses only x and y and gives 0 to 180 degrees between motion and gravity.
		// With minDrag 2 and maxDrag 5, an angle of 90 gives drag 3.5; an angle at or below
		// minHelperAngle gives zero drag under non-touch controls.
		float a = Vector2.Angle(rigidbody.velocity, Physics.gravity);
		if (UserSaveData.Control != UserSaveData.eControl.touch && UserSaveData.Control != UserSaveData.eControl.touch_d && UserSaveData.Control != UserSaveData.eControl.touch_j)
		{
			if (a > minHelperAngle && rigidbody.velocity.magnitude > 50f)
			{
				if (Physics.gravity.magnitude > 5f && !isColliding)
				{
					rigidbody.drag = Mathf.Lerp(minDrag, maxDrag, a / 180f) * dragMultiplier;
				}
				else
				{
					rigidbody.drag = 0f;
				}
			}
			else
			{
				rigidbody.drag = 0f;
			}
		}
		else
		{
			// With touch controls the speed threshold is 25 instead of 50; when gravity is zero on
			// x and y, drag is fixed at 3, and otherwise the previous drag is kept.
			if (a > minHelperAngle && rigidbody.velocity.magnitude > 25f
				&& Physics.gravity.magnitude > 5f && !isColliding)
			{
				rigidbody.drag = Mathf.Lerp(minDrag, maxDrag, a / 180f) * dragMultiplier;
			}
			else if (Physics.gravity.x == 0f && Physics.gravity.y == 0f)
			{
				rigidbody.drag = 3;
			}
		}
		isColliding = false;

		if (rigidbody.IsSleeping())
		{
			rigidbody.WakeUp();
		}

		// Slow time removes 5% of velocity on every physics step.
		if (CGame.gameMode != null && CGame.gameMode.IsSlowTime)
		{
			rigidbody.velocity *= 0.95f;
		}
	}

	void Update()
	{
		OnUpdate();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (CGame.gameMode == null || CGame.gameMode.State != GameMode.eState.inprogress)
		{
			return;
		}

		// With no character, the distance is set to twice alertDistance, so the alert turns off.
		var character = CGame.gameMode.Level.GetNearestCharacter(transform.position);
		float distance;

		if (character != null)
		{
			distance = Vector2.Distance(character.transform.position, transform.position);
		}
		else
		{
			distance = alertDistance * 2f;
		}

		if (distance <= alertDistance)
		{
			// For example, at 150 of 300 units the rate is halfway between 15 and 2, 8.5 blinks
			// per second, about 0.12 s per swap.
			EnableAlert(Mathf.Lerp(maxFPS, minFPS, distance / alertDistance));
		}
		else
		{
			DisableAlert();
		}

		if (isAlertEnabled)
		{
			alertTime += Time.deltaTime;
			if (alertTime >= alertWaitTime)
			{
				alertTime = 0f;

				if (alertSprite)
				{
					// The animation time is copied across, so the float motion continues smoothly
					// from one sprite to the other.
					var time = spr_red.animation["neander_float"].time;
					sprite.gameObject.SetActive(true);
					spr_red.gameObject.SetActive(false);
					sprite.animation["neander_float"].time = time;
					activeSprite = sprite.gameObject;
				}
				else
				{
					var timer = sprite.animation["neander_float"].time;
					sprite.gameObject.SetActive(false);
					spr_red.gameObject.SetActive(true);
					spr_red.animation["neander_float"].time = timer;
					activeSprite = spr_red.gameObject;
				}

				alertSprite = !alertSprite;
			}
		}

		// Mathf.Lerp clamps its factor, so beyond alertDistance the speed stays at minAnimSpeed.
		activeSprite.animation["neander_float"].speed = Mathf.Lerp(maxAnimSpeed, minAnimSpeed, distance / alertDistance);
	}

	void EnableAlert(float fps)
	{
		// While the red sprite is showing, the wait is capped at 0.15 s, so red flashes stay short
		// even at low rates: at 2 blinks per second the normal sprite shows for 0.5 s and red for
		// at most 0.15 s.
		alertWaitTime = 1f / fps;

		if (alertSprite)
		{
			alertWaitTime = Mathf.Min(alertWaitTime, 0.15f);
		}

		if (isAlertEnabled)
		{
			return;
		}

		// The timer is reset only when the alert first turns on, not on every call.
		alertTime = 0f;

		isAlertEnabled = true;
	}

	void DisableAlert()
	{
		if (!isAlertEnabled)
		{
			return;
		}

		isAlertEnabled = false;
	}
}
