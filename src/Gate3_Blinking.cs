/*
 * Flickers the renderer on and off, keeping it shown for 0.1 to 0.2 seconds and hidden for 0.5 to
 * 2.5 seconds.
 */
using UnityEngine;

public class Gate3_Blinking : MonoBehaviour
{
    private float t = 0.0f;

    void Update()
    {
        t -= Time.deltaTime;

        if (t <= 0.0f)
        {
            renderer.enabled = !renderer.enabled;

            if (renderer.enabled)
            {
                t = Random.Range(0.1f, 0.2f);
            }
            else
            {
                t = Random.Range(0.5f, 2.5f);
            }
        }
    }
}
