/*
 * Physics behaviour for a body moving through the level: on each physics step it applies slow-time
 * damping and caps speed, and when its triggers touch level elements it reacts according to the
 * element's type. Escalators and impact disks reset the body's motion and push it. Teleports run a
 * coroutine that fades the body out, moves it next to the paired teleport and pushes it out. The
 * enteredElements list and the teleports' immune lists together stop one contact from being
 * handled twice before the body leaves the trigger.
 */
using System.Collections;
using System.Collections.Generic;
using ZenraTra;
using UnityEngine;

namespace ZenraTra
{
	public class MovingElement : MonoBehaviour
	{
		public int id;

		//switch to true after some initial condition
		public bool canTeleport;

		Vector3 velo;
		Vector3 _savedVelocity;
		Vector3 _savedAngularVelocity;

		/// <summary>
		/// Elements whose triggers the body is currently inside; OnCollision ignores repeats and
		/// OnTriggerExit clears them.
		/// </summary>
		List<LevelElement> enteredElements = new List<LevelElement>();

		void Update()
		{
			// Keeps the body from staying asleep, so it is simulated every step.
			if (rigidbody != null && rigidbody.IsSleeping())
			{
				rigidbody.WakeUp();
			}
		}

		void FixedUpdate()
		{
			if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
			{
				OnFixedUpdate();
			}
		}

		protected void OnFixedUpdate()
		{
			// Slow time removes 5% of the speed on every physics step.
			if (CGame.gameMode != null && CGame.gameMode.IsSlowTime)
			{
				rigidbody.velocity *= 0.95f;
			}

			velo = rigidbody.velocity;
			float speed = velo.magnitude;

			// Caps speed at 750 while keeping direction: a velocity of (900, 1200, 0), magnitude
			// 1500, is halved to (450, 600, 0).
			if (speed > 750f)
			{
				velo *= 750f / speed;
			}

			// A kinematic body, such as a paused one, keeps its velocity untouched.
			if (!rigidbody.isKinematic)
			{
				rigidbody.velocity = velo;
			}
		}

		public void Pause(bool pause)
		{
			// Pausing stores the motion and freezes the body, and unpausing restores it, so calls
			// should alternate; otherwise zero or old saved values are restored.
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

		#region collision
		public void OnTriggerEnter(Collider coll)
		{
			// The LevelElement is looked up two transform levels above the collider that was
			// touched.
			var le = coll.collider.transform.parent.parent.GetComponent<LevelElement>();
			OnCollision(le);
		}

		public void OnTriggerExit(Collider coll)
		{
			var le = coll.collider.transform.parent.parent.GetComponent<LevelElement>();
			if (enteredElements.Contains(le))
			{
				enteredElements.Remove(le);
			}

			// Leaving a teleport clears this body's immunity there, so it can use that teleport
			// again.
			var temp = coll.transform.parent.parent.GetComponent<LevelElement>();
			if (temp == null)
			{
				return;
			}

			switch (temp.type)
			{
				case LevelElement.eElementType.Teleport:
				case LevelElement.eElementType.TeleportInside:
					(temp as Teleport).RemoveImmuneObject(this);
					break;
			}
		}

		void OnCollision(LevelElement le)
		{
			// Contacts are ignored while a game mode exists but is not in progress; with no game
			// mode they are still handled.
			if (CGame.gameMode != null && CGame.gameMode.State !=
				GameMode.eState.inprogress)
			{
				return;
			}

			if (le == null)
			{
				return;
			}

			// The body is already inside this element's trigger, so the contact was handled on
			// entry.
			if (enteredElements.Contains(le))
			{
				return;
			}

			enteredElements.Add(le);

			if (le.type == LevelElement.eElementType.Escalator)
			{
				// Motion is cleared and the kinematic flag is toggled on and off before the push;
				// the escalator's force is halved and multiplied by mass, so bodies of any mass
				// get the same change in velocity.
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				rigidbody.inertiaTensorRotation = Quaternion.identity;

				rigidbody.isKinematic = true;
				rigidbody.isKinematic = false;

				rigidbody.AddForceAtPosition(((le as Escalator).GetForce() / 2f) * rigidbody.mass, le.transform.position);
			}
			else if (le.type == LevelElement.eElementType.Teleport || le.type == LevelElement.eElementType.TeleportInside)
			{
				if (!canTeleport)
				{
					return;
				}

				StartCoroutine(Teleport(le));
			}
			else if (le.type == LevelElement.eElementType.ImpacktDisk)
			{
				// The direction is taken before velocity is cleared; the push sends the body
				// straight back the way it came, with half of Escalator.forceS and no mass
				// scaling.
				var incomingDirection = rigidbody.velocity.normalized;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				rigidbody.inertiaTensorRotation = Quaternion.identity;

				rigidbody.isKinematic = true;
				rigidbody.isKinematic = false;
				rigidbody.AddForceAtPosition((-incomingDirection * Escalator.forceS / 2f), le.transform.position);
			}
		}

		#endregion

		IEnumerator Teleport(LevelElement le)
		{
			// A body that has just arrived through the paired teleport is immune here and is
			// ignored.
			if ((le as Teleport).IsImmuneObject(this))
			{
				yield break;
			}

			var other = (le as Teleport).GetOtherTeleport();
			// Marks the body as immune on the destination so that landing there does not send it
			// straight back; OnTriggerExit lifts the immunity.
			other.AddImmuneObject(this);

			var colliders = GetComponentsInChildren<Collider>();

			// Collider objects are deactivated during the fade, so no other contacts happen
			// mid-jump.
			foreach (var c in colliders)
			{
				c.gameObject.SetActive(false);
			}

			var oneLe = GetComponentInChildren<LevelElement>();
			yield return StartCoroutine(oneLe.FadeOut());

			var exitDirection = new Vector3(0, 1, 0);
			if (le.type == LevelElement.eElementType.Teleport)
			{
				// The exit side comes from the destination's rotation: 0 is down, 1 right, 2 up, 3
				// left. For example, rotation 5 gives 1 and the body leaves to the right; a
				// negative rotation keeps the default (0, 1, 0).
				var r = (le as Teleport).GetOtherTeleport().rotation % 4;

				switch (r)
				{
					case 0:
						exitDirection = Vector3.down;
						break;
					case 1:
						exitDirection = Vector3.right;
						break;
					case 2:
						exitDirection = Vector3.up;
						break;
					case 3:
						exitDirection = Vector3.left;
						break;
				}
			}
			else
			{
				// An inside teleport has no exit side: the body lands on its centre and gets no
				// push.
				exitDirection = Vector3.zero;
			}

			// Offset by half a block from the destination's centre along the exit direction; the
			// body keeps its own z.
			var newpos = other.transform.position + exitDirection * Level.blockSize / 2f;

			// Removed so that the entry teleport is handled again the next time the body reaches
			// it.
			if (enteredElements.Contains(le))
			{
				enteredElements.Remove(le);
			}

			transform.position = new Vector3(newpos.x, newpos.y, transform.position.z);

			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.inertiaTensorRotation = Quaternion.identity;

			rigidbody.isKinematic = true;
			rigidbody.isKinematic = false;

			// Pushes the body out with one fifth of Escalator.forceS, with no mass scaling.
			rigidbody.AddForce(exitDirection * Escalator.forceS / 5f);

			foreach (var c in colliders)
			{
				c.gameObject.SetActive(true);
			}

			// Colliders are back on before the fade-in starts.
			yield return StartCoroutine(oneLe.FadeIn());
		}
	}
}
