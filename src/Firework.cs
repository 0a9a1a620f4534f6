/*
 * Plays a one-shot firework. Boom starts the particle system and a coroutine that pulses the flash
 * material's saturation up and back down, then destroys the whole game object.
 */
using UnityEngine;
using System.Collections;

public class Firework : MonoBehaviour {

    public ParticleSystem particle;
    public Renderer flash;


    public void Boom()
    {
        particle.Play();
        StartCoroutine(FlashAnim());
    }

    private IEnumerator FlashAnim()
    {
        float t = 0;
        Material mat = flash.material;
        float minSat = 0;
        float maxSat = 0.87f;
        float inSpeed = 80f;
        // At 80 per second the rise takes about 1/80 s, one or two frames; at 2 per second the
        // fade takes about half a second.
        float outSpeed = 2;

        yield return new WaitForSeconds(0.05f);
        while (t <= 1)
        {
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(minSat, maxSat, t));
            t += Time.deltaTime * inSpeed;
            yield return 0;
        }

        t = 1;
        while (t >= 0)
        {
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(minSat, maxSat, t));
            t -= Time.deltaTime * outSpeed;
            yield return 0;
        }
        // Pins saturation to exactly zero, since the last value set in the fade loop came from a t
        // still at or above zero.
        mat.SetFloat(ShaderID._Sat, minSat);

        yield return new WaitForSeconds(1);
        Destroy(gameObject);        
    }
}
