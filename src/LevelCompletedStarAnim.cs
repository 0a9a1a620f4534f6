/*
 * Coroutine that moves this object along a straight line from startPos to target, then stops the
 * trail, fires the firework and plays a burst sound.
 */
using System.Collections;
using UnityEngine;

public class LevelCompletedStarAnim : MonoBehaviour 
{
    public Transform target;
    public Transform startPos;
    public ParticleSystem particles;
    public ParticleSystem trailParticle;

    public Firework firework;

    public float speed = 3f;

    public IEnumerator Animate()
    {
        float t = 0f;

        particles.Play();

        Vector3 sp = startPos.position;
        Vector3 tp = target.position;
        while (true)
        {
            transform.position = Vector3.Lerp(sp, tp, t);
            // At speed 3 the flight takes about a third of a second.
            t += Time.deltaTime * speed;
            if (t > 1f)
            {
                break;
            }
            yield return 0;
        }

        trailParticle.Stop();
        // Snaps onto target, since the loop's last lerp used a t at or below 1.
        transform.position = Vector3.Lerp(sp, tp, 1f);

        firework.Boom();

        SoundManager.PlayRandomParticleBumm();
    }
}
