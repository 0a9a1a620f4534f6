/*
 * A tile that pushes objects in the direction given by its rotation, with the shared strength
 * forceS. Fruit uses GetForce and forceS when it hits an escalator or impact disk.
 */
using UnityEngine;
using System;
using ZenraTra;

	public class Escalator : LevelElement
	{
		public static float forceS = 400000;
		
		public Escalator () : base ()
		{
		}
		
		public override void SetEditorMode ()
		{
			Destroy(colliderContainer.gameObject);
		}

		public override bool AllowOnSameTile(eElementType eType)
		{
			Type t = Storage.Instance.GetLevelElementByType( eType ).GetType();
			if(t == GetType())
			{
				return false;
			}
			if(t==typeof(ImpacktDisk))
			{
				return false;
			}
			return true;
		}
		public Vector3 GetForce()
		{
			Vector3 force = Vector3.up;
			// Rotation 0 gives up, 1 left, 2 down and 3 right; any other value keeps up. For
			// example, rotation 2 returns (0, -400000, 0).
			switch(rotation)
			{
			case 0:
				force = Vector3.up;
				break;
			case 1:
				force = Vector3.left;
				break;
			case 2:
				force = Vector3.down;
				break;
			case 3:
				force = Vector3.right;
				break;
			}
			return force*forceS;
		}
	}
