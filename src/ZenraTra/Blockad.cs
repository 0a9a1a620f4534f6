/*
 * Breakable level element that loses health on impacts of force 300 or more and switches its
 * damage animation. At zero health it marks its ghost path cell and deactivates itself.
 */
using UnityEngine;

namespace ZenraTra
{
	public class Blockad : LevelElement
	{
		public ParticleSystem fx_wallhit;

		public float hp = 100f;

		public override void SetEditorMode()
		{
			if (colliderContainer != null)
			{
				Object.Destroy(colliderContainer.gameObject);
			}
		}

		public override bool AllowOnSameTile(eElementType eType)
		{
			return Storage.Instance.GetLevelElementByType(eType).GetType() != GetType();
		}

		public void Collide(float force)
		{
			Debug.Log(force);
			if (force >= 300f)
			{
				ShowParticle(fx_wallhit, false, 1f);
				// Example: force 500 removes 30 hp, so 100 becomes 70 and animation 1 plays; a
				// force of about 1667 or more removes the full 100.
				hp -= Mathf.Min(force * 0.06f, 100f);
				if (hp <= 0f)
				{
					Level level = CGame.gameMode.Level;
					level.ghostPathMap[grid.y][grid.x] = 10001;
					DestroyBlockad();
				}
				else
				{
					base.gameObject.SetActive(true);
					if (hp <= 20f)
					{
						sprite.PlayAnim(3);
					}
					else if (hp <= 50f)
					{
						sprite.PlayAnim(2);
					}
					else if (hp <= 80f)
					{
						sprite.PlayAnim(1);
					}
					else
					{
						sprite.PlayAnim(0);
					}
				}
			}
		}

		private void DestroyBlockad()
		{
			base.gameObject.SetActive(false);
		}
	}
}
