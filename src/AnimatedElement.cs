/*
 * Drives a level element that slides back and forth along one axis and spins about Z by setting
 * its Rigidbody's velocity on every physics step. Start turns the bound offsets into absolute
 * limits around the starting position and locks the Rigidbody to the axes in use. FixedUpdate then
 * pushes the body at direction times speed and flips direction once it passes a limit. Both
 * methods skip physics while a LevelEditorLogic instance exists. ToHashtable and LoadHashtable
 * convert the settings to and from a table with short string keys.
 */
using ZenraTra;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedElement : MonoBehaviour
{
	public enum ePivotType
	{
		Center,
		TopLeft,
		TopRight,
		BottomRight,
		BottomLeft
	}

	public enum eType
	{
		Horizontal,
		Vertical
	}

	public List<int> blockIndexes = new List<int>();

	public eType type;

	/// <summary>
	/// These are offsets, not absolute positions: Start adds them to the starting x or y
	/// coordinate.
	/// </summary>
	public int motionBoundMin;

	public int motionBoundMax;

	public float speed;

	public float rotationSpeed;

	public int pivotIndex;

	public ePivotType pivotType;

	public Vector3 centerOfMass;

	private float minPos;

	private float maxPos;

	/// <summary>
	/// Holds +1 or -1 and multiplies speed in FixedUpdate; it flips only after the element has
	/// passed a limit.
	/// </summary>
	private int direction = 1;

	/// <summary>
	/// Every value is stored as a string, including each block index inside the "i" ArrayList;
	/// centerOfMass and the private runtime fields are not written.
	/// </summary>
	public Hashtable ToHashtable()
	{
		Hashtable hashtable = new Hashtable();
		hashtable["mbm"] = motionBoundMin.ToString();
		hashtable["mbx"] = motionBoundMax.ToString();
		hashtable["t"] = ((int)type).ToString();
		hashtable["s"] = speed.ToString();
		hashtable["rs"] = rotationSpeed.ToString();
		hashtable["x"] = pivotIndex.ToString();
		hashtable["pt"] = ((int)pivotType).ToString();
		ArrayList arrayList = new ArrayList();
		foreach (int blockIndex in blockIndexes)
		{
			arrayList.Add(blockIndex.ToString());
		}
		hashtable["i"] = arrayList;
		return hashtable;
	}

	/// <summary>
	/// A missing key leaves its field unchanged, and a present value goes through int.Parse or
	/// float.Parse, so non-numeric text throws.
	/// </summary>
	public void LoadHashtable(Hashtable ht)
	{
		if (ht["mbm"] != null)
		{
			motionBoundMin = int.Parse(ht["mbm"].ToString());
		}
		if (ht["mbx"] != null)
		{
			motionBoundMax = int.Parse(ht["mbx"].ToString());
		}
		if (ht["t"] != null)
		{
			type = (eType)int.Parse(ht["t"].ToString());
		}
		if (ht["s"] != null)
		{
			speed = float.Parse(ht["s"].ToString());
		}
		if (ht["rs"] != null)
		{
			rotationSpeed = float.Parse(ht["rs"].ToString());
		}
		if (ht["x"] != null)
		{
			pivotIndex = int.Parse(ht["x"].ToString());
		}
		if (ht["pt"] != null)
		{
			pivotType = (ePivotType)int.Parse(ht["pt"].ToString());
		}
		// Indexes are appended to whatever the list already holds, and the foreach cast requires
		// every entry to be a string.
		ArrayList arrayList = ht["i"] as ArrayList;
		if (arrayList == null)
		{
			return;
		}
		foreach (string item in arrayList)
		{
			blockIndexes.Add(int.Parse(item));
		}
	}

	private void Start()
	{
		// Example: start x 4 with motionBoundMin -2 and motionBoundMax 3 gives a horizontal range
		// of 2 to 7.
		if (type == eType.Horizontal)
		{
			minPos = base.transform.position.x + (float)motionBoundMin;
			maxPos = base.transform.position.x + (float)motionBoundMax;
		}
		else if (type == eType.Vertical)
		{
			minPos = base.transform.position.y + (float)motionBoundMin;
			maxPos = base.transform.position.y + (float)motionBoundMax;
		}
		// Physics setup runs only outside the level editor.
		if (!(LevelEditorLogic.instance != null))
		{
			base.rigidbody.centerOfMass = centerOfMass;
			// Only the moving axis stays free; speed 0 freezes both X and Y, and rotationSpeed 0
			// also freezes Z rotation.
			base.rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			if (type == eType.Vertical || speed == 0f)
			{
				base.rigidbody.constraints |= RigidbodyConstraints.FreezePositionX;
			}
			if (type == eType.Horizontal || speed == 0f)
			{
				base.rigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
			}
			if (rotationSpeed == 0f)
			{
				base.rigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
			}
			base.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		}
	}

	private void FixedUpdate()
	{
		if (LevelEditorLogic.instance != null)
		{
			return;
		}
		// Velocities are zeroed on every step while paused or in endgame, so the body stays still
		// instead of keeping its last velocity.
		if (CGame.gameMode.State == GameMode.eState.paused || CGame.gameMode.State == GameMode.eState.endgame)
		{
			base.rigidbody.angularVelocity = new Vector3(0f, 0f, 0f);
			base.rigidbody.velocity = new Vector3(0f, 0f, 0f);
			return;
		}
		base.rigidbody.angularVelocity = new Vector3(0f, 0f, rotationSpeed);
		switch (type)
		{
		case eType.Horizontal:
			// Velocity is set before the bound check, so a reversal takes effect on the next step
			// and the element can pass slightly beyond minPos or maxPos.
			base.rigidbody.velocity = new Vector3((float)direction * speed, 0f, 0f);
			if (base.transform.position.x < minPos)
			{
				direction = 1;
			}
			else if (base.transform.position.x > maxPos)
			{
				direction = -1;
			}
			break;
		case eType.Vertical:
			base.rigidbody.velocity = new Vector3(0f, (float)direction * speed, 0f);
			if (base.transform.position.y < minPos)
			{
				direction = 1;
			}
			else if (base.transform.position.y > maxPos)
			{
				direction = -1;
			}
			break;
		}
	}
}
