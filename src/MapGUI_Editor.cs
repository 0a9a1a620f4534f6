/*
 * Runs in the editor every frame and rebuilds a preview row of pellet prefabs along a Catmull-Rom
 * curve through the local positions of pelletWaypoints' children, all parented under one shared
 * test object.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MapGUI_Editor : MonoBehaviour
{
	public Transform pelletWaypoints;
	public Transform pelletPrefab;

	private Transform prt;

	private List<Transform> pellets = new List<Transform> ();

	private void Update ()
	{
		if (prt == null) {
			prt = new GameObject ("PelletTestObject").transform;
		}
		
		//Clear
		while (pellets.Count > 0) {
			if (pellets [pellets.Count - 1] != null) {
				GameObject.DestroyImmediate (pellets [pellets.Count - 1].gameObject);
			}
			pellets.RemoveAt (pellets.Count - 1);
		}
		pellets.Clear ();

		//New
		List<Vector3> wLst = new List<Vector3> ();
		for (int i = 0, cnt = pelletWaypoints.childCount; i < cnt; i++) {
			wLst.Add (pelletWaypoints.GetChild (i).localPosition);
		}
		var pellets_lst = Interpolate.NewCatmullRom (wLst.ToArray (), 20, false);
		foreach (var item in pellets_lst) {
			Transform tr = GameObject.Instantiate (pelletPrefab) as Transform;
			tr.parent = prt;
			tr.localPosition = item;
			pellets.Add (tr);
		}
	}
}
