/*
 * Draws a sphere in the Scene view at the object's position: type 1 blue radius 20, 2 yellow
 * radius 10, 3 red radius 15, any other value nothing.
 */
using UnityEngine;

public class EditorGizmo : MonoBehaviour 
{
	public int type = 1;
	
	void OnDrawGizmos () 
	{
		switch (type)
		{
			case 1:
				Gizmos.color = Color.blue;
				Gizmos.DrawSphere (transform.position, 20);
				break;
			case 2:
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere (transform.position, 10);
				break;
			case 3:
				Gizmos.color = Color.red;
				Gizmos.DrawSphere (transform.position, 15);
				break;
		}
	}
}
