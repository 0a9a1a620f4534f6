/*
 * Fades and shrinks a cherry mesh, starts a particle burst partway through, and deactivates the
 * object once the burst ends. Play arms the fade one frame later and stops the legacy animation.
 * Update then lowers alpha each frame and applies it to the material colour and the scale. When
 * alpha reaches zero it starts WaitForBummAnimEnd, which polls the particles. Show restores full
 * size, opacity and a stopped burst.
 */
using System.Collections;
using UnityEngine;

public class CherryUseAnim : MonoBehaviour
{
    private float alpha = 1f;
    public MeshRenderer cherry;
    private bool isFade;
    public ParticleSystem psBumm;

    private void Update()
    {
        if (this.isFade)
        {
            // Alpha falls by 2 per second, so the fade from 1 to 0 lasts about half a second.
            this.alpha -= Time.deltaTime * 2f;
            if (this.alpha <= 0f)
            {
                this.alpha = 0f;
                // Clearing isFade here means the end-of-burst coroutine is started only once per
                // fade.
                this.isFade = false;
                base.StartCoroutine(this.WaitForBummAnimEnd());
            }
            // The burst starts when alpha drops below 0.5, about a quarter second in; the
            // isPlaying check keeps it from restarting every frame.
            if ((this.alpha < 0.5f) && !this.psBumm.isPlaying)
            {
                this.psBumm.Play(true);
            }
            Color color = this.cherry.material.GetColor(ShaderID._Color);
            color.a = this.alpha;
            this.cherry.material.SetColor(ShaderID._Color, color);
            // Scale is half the alpha; for example, alpha 0.5 gives 0.25, and alpha 1 gives 0.5.
            this.cherry.transform.localScale = (Vector3.one * this.alpha) / 2f;
        }
    }

    public IEnumerator Play()
    {
        yield return 0;
        this.isFade = true;
        this.alpha = 1f;
        base.animation.Stop();
    }

    public void Show()
    {
        this.cherry.transform.localScale = new Vector3(1f, 1f, 1f);
        this.isFade = false;
        this.alpha = 1f;
        this.psBumm.Stop(true);
        Color color = this.cherry.material.GetColor(ShaderID._Color);
        color.a = 1f;
        this.cherry.material.SetColor(ShaderID._Color, color);
    }

    public IEnumerator WaitForBummAnimEnd()
    {
        while (this.psBumm.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        this.psBumm.Stop(true);
        base.gameObject.SetActive(false);
        yield break;
    }
}
