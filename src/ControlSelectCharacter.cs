/*
 * Tilts a character sprite toward the direction of world gravity, and sets the character's
 * rigidbody drag from the angle between its velocity and that gravity. LateUpdate rebuilds the
 * sprite rotation each frame from Physics.gravity. FixedUpdate pushes the body along gravity and
 * picks a drag value by rules that depend on the saved control mode.
 */
using UnityEngine;
using ZenraTra;

public class ControlSelectCharacter : MonoBehaviour
{
	public PackedSprite sprite;

	Vector3 velocity = Vector3.zero;
	Quaternion lastSpriteRotation;
	Quaternion rot = Quaternion.identity;
	Quaternion q_last;
	Vector3 rotationFrom = new Vector3(-1f, -1f, 0f);
	static Quaternion q_135 = Quaternion.Euler(0f, 0f, -135f);
	static Quaternion q_45 = Quaternion.Euler(0f, 180f, -45f);
	/// <summary>
	/// Starts high so that the first frame with nonzero gravity is already past the 0.5 s wait and
	/// picks a base rotation at once.
	/// </summary>
	float rotWaitTime = 1000f;

	[HideInInspector]public float minDrag = 2f;
	[HideInInspector]public float maxDrag = 5f;
	public float dragMultiplier = 1f;
	public float minHelperAngle = 20f;
	public float maxSpeed = 500f;

	void LateUpdate()
	{
		RotateUpdate();
	}

	void RotateUpdate()
	{
		velocity = Physics.gravity;
		velocity.z = 0f;

		if (velocity.x != 0f || velocity.y != 0f)
		{
			rotWaitTime += Time.deltaTime;
			
			// Any horizontal value smaller than 10 in size, such as -3, becomes +10, so the
			// left-facing branch below runs only when gravity.x is -10 or less.
			if (Mathf.Abs(velocity.x) < 10f)
			{
				velocity.x = 10f;
			}

			// q_last switches with a delay: the timer is reset on every frame that stays on the
			// current side, so flipping needs 0.5 s of unbroken gravity on the other side.
			if (velocity.x > 5f || rot == Quaternion.identity)
			{
				if (rotWaitTime > 0.5f)
				{
					q_last = q_135;
				}
				
				if (q_last == q_135)
				{
					rotWaitTime = 0f;
				}
				
				rot = Quaternion.FromToRotation(rotationFrom, velocity) * q_last;
			}
			else if (velocity.x < -5f)
			{
				if (rotWaitTime > 0.5f)
				{
					q_last = q_45;
				}
				
				if (q_last == q_45)
				{
					rotWaitTime = 0f;
				}
				
				rot = Quaternion.FromToRotation(rotationFrom, velocity) * q_last;
			}
		}

		// Only z is smoothed, moving deltaTime*5 of the way each frame (about 8% at 60 fps), while
		// x and y snap to rot.
		lastSpriteRotation = Quaternion.Euler(rot.eulerAngles.x, rot.eulerAngles.y, Mathf.LerpAngle(lastSpriteRotation.eulerAngles.z, rot.eulerAngles.z, Time.deltaTime * 5f));
		sprite.transform.rotation = lastSpriteRotation;

		if (this.rigidbody.IsSleeping())
		{
			this.rigidbody.WakeUp();
		}
	}

	void FixedUpdate()
	{
		OnFixedUpdate();
	}

	protected void OnFixedUpdate()
	{
		Vector3 force;
		force.x = Physics.gravity.x;
		force.y = Physics.gravity.y;
		force.z = Physics.gravity.z;
		this.rigidbody.AddForce (force, ForceMode.Acceleration);

		// Vector2.Angle returns 0 to 180, so the 165 to 195 snap below only turns 165 to 180 into
		// 180.
		float angle = Vector2.Angle(this.rigidbody.velocity, force);
		
		if (UserSaveData.Control == UserSaveData.eControl.touch ||
		    UserSaveData.Control == UserSaveData.eControl.touch_d ||
		    UserSaveData.Control == UserSaveData.eControl.touch_j)
		{
			if (angle > 165f && angle < 195f)
			{
				angle = 180f;
			}
			
			if (angle < minHelperAngle)
			{
				if (this.rigidbody.velocity.magnitude > 25f)
				{
					if (Physics.gravity.magnitude > 5f)
					{
						this.rigidbody.drag = Mathf.Lerp(minDrag, maxDrag, angle / 180f) * dragMultiplier;
					}
					else
					{
						if (Physics.gravity.x == 0 && Physics.gravity.y == 0 || this.rigidbody.drag >= maxDrag)
						{
							this.rigidbody.drag = 3 * GameMode.globalDragMultiplier;
						}
					}
				}
				else
				{
					if (Physics.gravity.x == 0 && Physics.gravity.y == 0 || this.rigidbody.drag >= maxDrag)
					{
						this.rigidbody.drag = 3 * GameMode.globalDragMultiplier;
					}
				}
			}
			else
			{
				if (Physics.gravity.x == 0 && Physics.gravity.y == 0 || this.rigidbody.drag >= maxDrag)
				{
					this.rigidbody.drag = 3 * GameMode.globalDragMultiplier;
				}
			}
		}
		else
		{
			if (angle > minHelperAngle)
			{
				if (this.rigidbody.velocity.magnitude > 50f)
				{
					if (Physics.gravity.magnitude > 5f)
					{
						this.rigidbody.drag = Mathf.Lerp(minDrag, maxDrag, angle / 180f) * dragMultiplier;
					}
					else
					{
						this.rigidbody.drag = 0f;
					}
				}
				else
				{
					this.rigidbody.drag = 0f;
				}
			}
			else
			{
				this.rigidbody.drag = 0f;
			}
		}
	}
}
