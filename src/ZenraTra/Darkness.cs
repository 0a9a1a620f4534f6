/*
 * A level element with no behaviour of its own. In the editor it removes its colliders and makes
 * its sprite visible, and it refuses a second Darkness on the same tile.
 */
using UnityEngine;
using System;
using Text = I2.Loc.Localize;

namespace ZenraTra
{
	public class Darkness : LevelElement
	{
		public Darkness ()
		{
		}
		public override void SetEditorMode ()
		{
			if(colliderContainer!=null)
			{
				GameObject.Destroy(colliderContainer.gameObject);
			}
			sprite.gameObject.SetActive(true);
		}
		public override bool AllowOnSameTile(eElementType eType)
		{
			Type t = Storage.Instance.GetLevelElementByType( eType ).GetType();
			if(t == GetType())
			{
				return false;
			}
			return true;
		}
	}
}
