/*
 * Collects the electric child object of every electric-coloured wall in a level, each paired with
 * a rotation taken from the wall's rotation index. A coroutine then repeatedly jitters all of them
 * to random offsets for a burst, returns them to rest and waits. Init fills the lists that Animate
 * reads and starts it; Deinit stops it by the same name. Outside the level editor, Init also
 * spawns ElectricCharge objects with fixed start and end points for a few specific level ids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra
{
	public class ElectricWallEffect : MonoBehaviour {	
		/// <summary>
		/// Set in Awake to whichever component ran it last.
		/// </summary>
		public static ElectricWallEffect instance;
		List<GameObject> walls;
		/// <summary>
		/// Parallel to walls: rotations[i] turns the shared offset into wall i's orientation.
		/// </summary>
		List<Quaternion> rotations;
		/// <summary>
		/// Jitter targets are at most this far from rest in the xy plane.
		/// </summary>
		float radius=3;
		/// <summary>
		/// Seconds per jitter step, and also the amount subtracted from time after each step.
		/// </summary>
		float waitTime = 0.02f;
		/// <summary>
		/// Length of a burst, counted in step time rather than real time.
		/// </summary>
		float animTime=2;
		/// <summary>
		/// Pause in seconds between bursts.
		/// </summary>
		float delay = 5;
		float t=2;
		/// <summary>
		/// fromPos stays zero, so every step starts at the wall's rest position.
		/// </summary>
		Vector3 fromPos, toPos;
		float time;
		
		void Awake () {
			instance = this;
		}		
		
		public void Init(Level level)
		{
			walls = new List<GameObject>();
			rotations = new List<Quaternion>();
			foreach (List<Block> list in level.rows)
			{
				foreach (Block block in list)
				{
					foreach (LevelElement e in block.levelElements)
					{
						if (e is Wall && (e as Wall).WallColor == Wall.eWallColor.Electric)
						{
							walls.Add((e as Wall).electric.gameObject);
							Quaternion q = new Quaternion();
							// Rotation index 0 to 3 maps to 0, -90, -180 or -270 degrees about z.
							switch((e as Wall).rotation)
							{
							case 0:
								q.eulerAngles = new Vector3(0,0,0);
								break;
							case 1:
								q.eulerAngles = new Vector3(0,0,-90);
								break;
							case 2:
								q.eulerAngles = new Vector3(0,0,-180);
								break;
							case 3:
								q.eulerAngles = new Vector3(0,0,-270);
								break;
							}
							rotations.Add(q);
						}
					}
				}
			}
			fromPos = Vector3.zero;
			time = 0;
			// Animate is started by string name because Deinit stops it with StopCoroutine using
			// the same name. With no electric walls, it is not started at all.
			if (walls.Count > 0)
			{
				StartCoroutine("Animate");
			}
			// Charges are spawned only when no LevelEditorLogic instance exists.
			if(!LevelEditorLogic.instance) 
				SetupElectricCharges();
		}
		
		public void Deinit()
		{
			StopCoroutine("Animate");
		}
		
		
		IEnumerator Animate()
		{
			while (true)
			{
				// A burst is animTime/waitTime steps, so 2 / 0.02 gives about 100. Each step lasts
				// at least one frame. At 30 fps a step takes one frame, so the burst lasts about
				// 3.3 s.
				time = animTime;
				
				while (time >= 0)
				{
					t = waitTime;

					// A random unit-sphere point scaled by radius and flattened to xy, so the
					// offset is never longer than radius.
					toPos = Random.onUnitSphere * radius;
					toPos.z = 0;
					while (t >= 0)
					{
						// t counts down from waitTime, so the weight goes from 1 to 0. The
						// position therefore moves from fromPos out to toPos.
						Vector3 newPos = Vector3.Lerp(toPos, fromPos, t/waitTime);
                        for (int i = 0; i < walls.Count; i++ )
							walls[i].transform.localPosition = rotations[i] * newPos;
						t -= Time.deltaTime;
						yield return 0;
					}
					time-=waitTime;
				}
                // After each burst, every wall is reset to rest before the pause.
                foreach (GameObject go in walls)
				{					
					go.transform.localPosition = fromPos;
				}
				yield return new WaitForSeconds(delay);
			}
		}
		void SetupElectricCharges(){
			// Only level ids 61, 96, 248 and 267 get charges; any other id adds none.
			switch(CGame.gameMode.Level.id){
			case 61:
				// Level 61 parents its charges to its first moving element, so they move with it.
				// The other levels parent to the level transform.
				var pt =CGame.gameMode.Level.movingElements[0].transform;
				// These four charges form two pairs, each running one vertical line at x 365 or x
				// 435 in opposite directions.
				var e = Resources.Load<ElectricCharge>("ElectricCharge");
				var ec = Instantiate(e) as ElectricCharge;
				ec.startPos = new Vector3(365,550,-10);
				ec.endPos = new Vector3(365,150,-10);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(365,150,-10);
				ec.endPos = new Vector3(365,550,-10);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(435,150,-10);
				ec.endPos = new Vector3(435,550,-10);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(435,550,-10);
				ec.endPos = new Vector3(435,150,-10);
				ec.transform.parent = pt;
				
				break;
			case 96:	

				pt = CGame.gameMode.Level.transform;
				e = Resources.Load<ElectricCharge>("ElectricCharge");
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos = new Vector3(100,635,-10);
				ec.endPos = new Vector3(1000,635,-10);
				// Horizontal runs have their sprite turned -90 degrees about world x. The vertical
				// runs at the end keep the prefab's orientation.
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(1000,635,-10);
				ec.endPos = new Vector3(100,635,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(100,65,-10);
				ec.endPos = new Vector3(1000,65,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  =new Vector3(100,65,-10);
				ec.endPos = new Vector3(1000,65,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
	
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  =new Vector3(65,100,-10);
				ec.endPos = new Vector3(65,600,-10);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(65,600,-10);
				ec.endPos = new Vector3(65,100,-10);
				ec.transform.parent = pt;
				break;
			// Level 248 uses one horizontal pair at y 630 and one at y 365, each charge running
			// opposite to its partner.
			case 248:
				pt = CGame.gameMode.Level.transform;
				e = Resources.Load<ElectricCharge>("ElectricCharge");
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos = new Vector3(100,630,-10);
				ec.endPos = new Vector3(600,630,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(600,630,-10);
				ec.endPos = new Vector3(100,630,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
	
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  =new Vector3(800,365,-10);
				ec.endPos = new Vector3(1300,365,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(1300,365,-10);
				ec.endPos = new Vector3(800,365,-10);
				ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;

				break;			
			// Level 267 places two horizontal pairs along y 1035, two along y 65, and one vertical
			// pair at x 165.
			case 267:
				pt = CGame.gameMode.Level.transform;
				e = Resources.Load<ElectricCharge>("ElectricCharge");
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos = new Vector3(200,1035,-10);
				ec.endPos = new Vector3(900,1035,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(900,1035,-10);
				ec.endPos = new Vector3(200,1035,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;

				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  =new Vector3(1200,1035,-10);
				ec.endPos = new Vector3(1600,1035,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(1600,1035,-10);
				ec.endPos = new Vector3(1200,1035,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos = new Vector3(200,65,-10);
				ec.endPos = new Vector3(900,65,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(900,65,-10);
				ec.endPos = new Vector3(200,65,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;

				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  =new Vector3(1100,65,-10);
				ec.endPos = new Vector3(1600,65,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(1600,65,-10);
				ec.endPos = new Vector3(1100,65,-10);
	            ec.sprite.transform.Rotate(-90,0,0,Space.World);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  =new Vector3(165,1000,-10);
				ec.endPos = new Vector3(165,100,-10);
				ec.transform.parent = pt;
				
				ec = Instantiate(e) as ElectricCharge;
				ec.startPos  = new Vector3(165,100,-10);
				ec.endPos = new Vector3(165,1000,-10);
				ec.transform.parent = pt;
				break;
			}
		}
	}
}
