/*
 * Fades the PackedSprite's alpha back and forth between 0 and 1 at a random speed. Whenever a
 * frame draws alpha of exactly 0, it pauses for a random number of seconds. elapsedWaitingTime is
 * also the state: -1 means fading, and any other value is the seconds waited so far.
 */
using UnityEngine;

public class EyeAnim : MonoBehaviour
{
    private PackedSprite ps_bgr;
    private float _speed;
    private Color _color;
    private float _waitingTime;

    private float actualT = 0.0f;
    private float sign = 0.0f;
    private float elapsedWaitingTime = -1.0f;

    void Awake()
    {
        ps_bgr = GetComponent<PackedSprite>();
        _color = Color.white;
        _speed = Random.Range(0.8f, 1.5f);
        // The integer overloads of Random.Range exclude the maximum. The pause is therefore 3 or 4
        // seconds, and each eye starts mid-pause with 0 to 4 seconds already counted.
        _waitingTime = Random.Range(3, 5);
        elapsedWaitingTime = Random.Range(0, 5);
    }

    void LateUpdate()
    {
        if (elapsedWaitingTime == -1.0f)
        {
            ps_bgr.Color = new Color(_color.r, _color.g, _color.b, Mathf.Lerp(sign, 1.0f - sign, actualT));

            if (actualT >= 1.0f)
            {
                actualT = 0.0f;
                sign = 1.0f - sign;
            }
            else
            {
                actualT += Time.deltaTime * _speed;

                if (actualT > 1.0f)
                {
                    actualT = 1.0f;
                }
            }

            if (ps_bgr.Color.a == 0.0f)
            {
                elapsedWaitingTime = 0.0f;
            }
        }
        else
        {
            elapsedWaitingTime += Time.deltaTime;
            if (elapsedWaitingTime >= _waitingTime)
            {
                elapsedWaitingTime = -1.0f;
            }
        }
    }
}
