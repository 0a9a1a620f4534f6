/*
 * Draws editor gizmos for a chain of control transforms and for the curve that Util.CatmulRom
 * samples through them. SetBounds places and scales this object between two points, then returns
 * the control positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class FruitCurve : MonoBehaviour
{
	public List<Transform> cPs;
	public float stepSize = 0.05f;
	
	void OnDrawGizmos()
	{
		// The curve needs at least four points. It is drawn starting from the second point.
		if(cPs == null || cPs.Count < 4)
			return;

		List<Vector3> positions = new List<Vector3>();

		// draw
		Gizmos.color = Color.green;
		for(int i = 0; i < cPs.Count; i++)
	    {
			Gizmos.DrawSphere(cPs[i].position, 1);
			positions.Add(cPs[i].position);
		}
		Gizmos.color = Color.blue;
		Vector3 old = positions[1];
		// The parameter runs from 0 to just under Count-3 in stepSize steps. With 5 points and
		// 0.05, that is about 40 segments, each joined to the previous sample.
		for(float i = 0; i < positions.Count - 3; i += stepSize)
		{
			Vector3 n = Util.CatmulRom(positions, i);
			Gizmos.DrawLine(old, n);
			old = n;
		}
	}

    /// <summary>
    /// copies transforms into vector3 array
    /// </summary>
    public List<Vector3> SetBounds(Vector3 start, Vector3 end)
    {
        transform.position = start;
        transform.LookAt(end);

		Vector3 scale = Vector3.one;
		// Depth scales as distance over 100, so points 500 apart give a z scale of 5. Height is
		// always multiplied by 12.
		scale.z = Vector3.Distance(start, end) / 100;
		scale.y *= 12;
        transform.localScale = scale;



        List<Vector3> positions = new List<Vector3>();
        foreach (Transform t in cPs)
        {
            positions.Add(t.position);
        }
        return positions;
    }
}
