/*
 * Grows the object and fades its material every frame. The growth rate drops by acc per second
 * down to a floor of minScaleSpeed, so with the defaults it goes from 50 to 10 in one second.
 */
using UnityEngine;

public class PowerPelletEffect : MonoBehaviour
{
    public float scaleSpeed = 50;
    public float acc = 40;
    public float minScaleSpeed = 10;
    public float fadeSpeed = 50;

    private void Update()
    {
        // The clamp runs before the step, so scaleSpeed can sit up to one frame's decrease below
        // the floor between frames.
        if (scaleSpeed < minScaleSpeed)
            scaleSpeed = minScaleSpeed;

        float scale = Time.deltaTime * scaleSpeed;
        transform.localScale += new Vector3(scale, scale, 0);

        Color color = renderer.material.color;
        color.a -= Time.deltaTime * fadeSpeed;
        renderer.material.color = color;

        scaleSpeed -= Time.deltaTime * acc;
    }
}
