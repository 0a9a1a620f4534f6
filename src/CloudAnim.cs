using UnityEngine;

/// <summary>
/// Cloud that drifts to the right at a speed eased towards its target, then hides itself when its
/// duration has passed.
/// </summary>
public class CloudAnim : MonoBehaviour
{
    private float speed = 0.0f;
    private float speed_need = 0.0f;

    private float duration = 0.0f;
    private float elapsed = 0.0f;

    void Update()
    {
        // A target speed of zero, the initial value, keeps the cloud idle and stops its timer.
        if (!Mathf.Approximately(speed_need, 0.0f))
        {
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                gameObject.SetActive(false);
                return;
            }

            // The factor of 100 makes the speed reach its target almost within one frame; when
            // deltaTime exceeds 0.01 the step is capped so it lands on the target.
            this.speed += (speed_need - this.speed) * Mathf.Min(Time.deltaTime * 100.0f, 1.0f);

            transform.localPosition += Vector3.right * speed * Time.deltaTime;
        }
    }

    public void PlayAnim(float s, float dur)
    {
        speed_need = s;
        duration = dur;
    }
}
