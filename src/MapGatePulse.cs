/*
 * Pulses a tint on every not-completed gate button of the map GUI. Start gives each button's
 * material the tint color, then Animate loops forever. After each delay it ramps _TintAmount from
 * 0 up to maxAmount and back down, each half taking animTime/2, then sets it to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;

public class MapGatePulse : MonoBehaviour
{

	public MapGUI mg;
	public Color tintColor;
	public float maxAmount;
	public float delay;
	public float animTime;
	
	List<Material> gateMat;
	
	// Use this for initialization
	void Start ()
	{
		gateMat = new List<Material>();
		foreach (MapGateGUI go in mg.mapGateGUIs)
		{
			// Reading renderer.material gives each gate its own material instance, so the tint
			// does not touch the shared asset.
			gateMat.Add(go.btn_gate_notcompleted.renderer.material);
			gateMat[gateMat.Count-1].color = tintColor;
		}
		
		StartCoroutine( Animate() );
	}
	
	IEnumerator Animate()
	{
		while (true)
		{
			yield return new WaitForSeconds(delay);
			
			float time = animTime/2f;
			// The time runs down from animTime/2 to 0, so the lerp ratio goes from 1 to 0 and the
			// amount rises from 0 toward maxAmount. The second loop mirrors this back down.
			while (time >= 0)
			{
				foreach (Material mat in gateMat)
					mat.SetFloat(ShaderID._TintAmount, Mathf.Lerp(maxAmount, 0f, time/(animTime/2f)));
				yield return 0;
				
				time -= Time.deltaTime;
			}
			time = animTime/2f;
			while (time >= 0)
			{
				foreach (Material mat in gateMat)
					mat.SetFloat(ShaderID._TintAmount, Mathf.Lerp(0f, maxAmount, time/(animTime/2f)));
				yield return 0;
				
				time -= Time.deltaTime;
			}
			
			// Forces exactly 0, because the ramp may stop just above it.
			foreach (Material mat in gateMat)
				mat.SetFloat(ShaderID._TintAmount, 0f);
		}
	}
}
