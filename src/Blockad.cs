/*
 * A level element that loses hp from impacts of force 300 or more and picks a damage animation
 * from its remaining hp. At zero hp it writes a fixed value into its cell of the level's ghost
 * path map and deactivates itself.
 */
using UnityEngine;

public class Blockad : LevelElement
{
	public ParticleSystem fx_wallhit;
	
	public float hp = 100;
	
	public override void SetEditorMode()
	{
		if(colliderContainer != null)
		{
			Destroy(colliderContainer.gameObject);
		}
	}
	
	public override bool AllowOnSameTile(LevelElement.eElementType eType)
	{
		// A second element of this exact class is refused on the same tile.
		System.Type type_a = Storage.Instance.GetLevelElementByType(eType).GetType();
		if(type_a == this.GetType() )
			return false;
		return true;
	}
	
	public void Collide(float force)
	{
		Debug.Log(force);
		if(force < 300 ) return;
		ShowParticle(fx_wallhit, false);
		
		// Damage is 6% of force, capped at 100: force 500 takes 30, so 100 hp drops to 70 and
		// plays anim 1.
		hp -= Mathf.Min(force * 0.06f,100);
		
		if(hp <= 0 )
		{
			Level level = CGame.gameMode.Level;	
			level.ghostPathMap[grid.y][grid.x] = 10001;
			DestroyBlockad();
		}
		else
		{
			gameObject.SetActive(true);
			if(hp <= 20)
				sprite.PlayAnim(3);
			else if(hp <= 50)
				sprite.PlayAnim(2);
			else if(hp <= 80)
				sprite.PlayAnim(1);
			else
				sprite.PlayAnim(0);
		}
		
	}
	
	private void DestroyBlockad()
	{
		gameObject.SetActive(false);
	}
	
	
}
