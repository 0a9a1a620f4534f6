/*
 * After each random pause between minDelay and maxDelay, sweeps this renderer's material offset
 * from minUV to maxUV, advancing speed units of progress per second one frame at a time, then
 * holds it at maxUV until the next sweep.
 */
using System;
using System.Collections;
using UnityEngine;

public class IceShineAnimator : MonoBehaviour
{
	public float minUV;

	public float maxUV;

	public float speed;

	public float minDelay;

	public float maxDelay;

	private Material mat;

	private void Start()
	{
		mat = base.renderer.material;
		mat.SetFloat(ShaderID._Offset, minUV);
		StartCoroutine(Animate());
	}

	private IEnumerator Animate()
	{
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(minDelay, maxDelay));
			for (float t = 0f; t <= 1f; t += speed * Time.deltaTime)
			{
				mat.SetFloat(ShaderID._Offset, Mathf.Lerp(minUV, maxUV, t));
				yield return 0;
			}
			mat.SetFloat(ShaderID._Offset, maxUV);
		}
	}
}
