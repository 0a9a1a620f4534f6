/*
 * Drives a countdown label and a flare pulse: callers call Init once, then SetTime repeatedly.
 * Work happens only when the whole-second value changes, and the last ten seconds turn the label
 * red with a tick sound.
 */
using UnityEngine;
using System.Collections;

public class LevelEndCounterGUI : MonoBehaviour 
{
    public SpriteText lbl_text;

    public Animation anim;

    public Transform flare;

    int _lastTime = 0;

	public void Init()
    {
        flare.renderer.material.SetFloat(ShaderID._Sat, 0f);
    }

	public void SetTime(float time)
    {
        if (_lastTime != (int)time)
        {
            _lastTime = (int)time;

            lbl_text.SetColor(Util.HexToColor(time <= 10f ? "FF0000" : "FFFFFF"));

            lbl_text.SetText("" + (int)time);

            if(time <= 10f)
            {
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EndGameCounter, 1);
            }

            if(_lastTime == 10)
            {
                flare.renderer.material.SetColor(ShaderID._Color, new Color(1f, 0.117f, 0f));
            }

            if(_lastTime > 10)
            {
                // Above 10 the flare pulses every fifth second (15, 20, ...). From 10 down it
                // pulses every second, and at exactly 10 its colour also changes.
                if (_lastTime % 5 == 0)
                {
                    StartCoroutine(FlareAnim());
                }
            }
            else
            {
                StartCoroutine(FlareAnim());
            }
        }
    }

    IEnumerator FlareAnim()
    {
        Material mat = flare.renderer.material;

        float minSat = 0f;
        float maxSat = 5f;

        // Saturation climbs from 0 to 5 in about 0.1 s, then falls back in about 0.14 s; each loop
        // ends by setting the exact end value.
        for (float t = 0f; t < 1f; t += Time.deltaTime * 10f)
        {
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(minSat, maxSat, t));
            yield return 0;
        }
        mat.SetFloat(ShaderID._Sat, maxSat);

        for (float t = 0f; t < 1f; t += Time.deltaTime * 7f)
        {
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(maxSat, minSat, t));
            yield return 0;
        }
        mat.SetFloat(ShaderID._Sat, minSat);
    }
}
