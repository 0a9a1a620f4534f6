/*
 * Draws an editor-only rectangle of half-width w and half-height h around the world origin, not
 * the transform, with radius-10 spheres at its corners.
 */
using UnityEngine;

public class DebugFrame : MonoBehaviour
{
	public Color color;
	public float w;
	public float h;
	void OnDrawGizmos()
	{
		Gizmos.color = color;
		
		Vector3 lb = new Vector3(-w, -h);
		Vector3 rb = new Vector3(w, -h);
		Vector3 rt = new Vector3(w, h);
		Vector3 lt = new Vector3(-w, h);
		
		
		Gizmos.DrawSphere(lb, 10);
		Gizmos.DrawSphere(rb, 10);
		Gizmos.DrawSphere(lt, 10);
		Gizmos.DrawSphere(rt, 10);

		Gizmos.DrawLine(lb, rb);
		Gizmos.DrawLine(rb, rt);
		Gizmos.DrawLine(rt, lt);
		Gizmos.DrawLine(lt, lb);
	}
}
