/*
 * Fades the broken hearts out. Play waits 0.3 seconds, and then Update lowers the alpha of each
 * renderer's material _Color every frame until it reaches 0.
 */
using UnityEngine;
using System.Collections;

public class LoseLifeAnimationFix : MonoBehaviour
{
    public MeshRenderer[]   brokenHearts;

    private float           a = 1f;
    private bool            isFade = false;

    public IEnumerator Play()
    {
        yield return new WaitForSeconds(0.3f);
        isFade = true;
    }

	void Update ()
	{
	    if (isFade)
	    {
	        // At two per second, alpha falls from 1 to 0 in 0.5 seconds.
	        a -= Time.deltaTime * 2.0f;
	        if (a <= 0.0f)
	        {
	            a = 0.0f;
                isFade = false;
	        }

	        foreach (var renderer in brokenHearts)
	        {
	            var color = renderer.material.GetColor(ShaderID._Color);
	            color.a = a;
	            renderer.material.SetColor(ShaderID._Color, color);
	        }
	    }
	}
}
