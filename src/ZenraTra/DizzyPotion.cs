/*
 * A pickup element that carries an effect duration and plays a detached flare when picked up.
 * Save, load and copy go to the base class, except that loading always resets duration to
 * DURATION, so an edited duration is not kept through ToHashtable and LoadHashtable.
 */
using UnityEngine;
using System;
using System.Collections;
using PathologicalGames;
using I2.Loc;
using Hashtable = System.Collections.Hashtable;

namespace ZenraTra
{
	public class DizzyPotion : LevelElement
	{
		public const int DURATION = 5;
		public int duration = DURATION;

		public bool isPickedUp = false;

		public Animation flare;
		public DizzyPotion() {
		}
		public override void SetEditorMode ()
		{
			if(colliderContainer!=null)
			{
				GameObject.Destroy(colliderContainer.gameObject);
			}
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
		public override void Init ()
		{
			base.Init ();
		}
		public override void LoadHashtable (Hashtable data)
		{
			base.LoadHashtable (data);
			// Whatever was set before loading, duration becomes 5 here.
			duration = DURATION;

		}
		public override System.Collections.Hashtable ToHashtable ()
		{
			return base.ToHashtable ();
		}
		public override LevelElement Copy ()
		{
			return base.Copy();
		}
		public void PlayPickupAnim ()
		{
			// The flare is detached so it can finish playing apart from the potion, and it is
			// destroyed after 1.5 s.
			flare.transform.parent=null;
			flare.renderer.enabled = true;
			flare.animation.Play();
			Destroy(flare.gameObject,1.5f);
		}
	}
}
