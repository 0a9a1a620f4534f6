/*
 * Collectable dot that stays frozen once the level starts and becomes a dynamic body on its first
 * trigger or collision contact.
 */
using ZenraTra;
using UnityEngine;

public class PacDot : LevelElement
{
	public override void SetEditorMode()
	{
		// The editor copy keeps no collider container.
		Destroy(colliderContainer.gameObject);
	}

	public override bool AllowOnSameTile(LevelElement.eElementType eType)
	{
		// prototype
		var type = ZenraTra.Storage.Instance.GetLevelElementByType(eType).GetType();
		if (type == GetType())
		{
			return false;
		}
		return true;
	}

	public override void OnLevelStarted()
	{
		// Kinematic from the start, so the dot does not move until something touches it.
		if (rigidbody != null)
		{
			rigidbody.isKinematic = true;
		}
	}

	void OnTriggerEnter(Collider coll)
	{
		rigidbody.isKinematic = false;
	}

	void OnCollisionEnter(Collision coll)
	{
		rigidbody.isKinematic = false;
	}
}
