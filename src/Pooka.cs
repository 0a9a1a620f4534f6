/*
 * A Character drawn by two parallel sprite lists, one lit and one unlit, each holding one sprite
 * per stage numbered 1 to 3. SetActiveSprite hides every sprite and shows a single one, picked by
 * stage and by the isLighting flag. Flashing is a self-restarting coroutine. It picks the blink
 * interval and stage from pookaLife, and at the two lower life levels it flips isLighting so the
 * sprite alternates between lit and unlit. FadeOut and FadeIn step the alpha of every sprite in
 * both lists, at a rate that depends on speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using ZenraTra;

public class Pooka : Character
{

    [FormerlySerializedAs("light")]
    public List<PackedSprite> lights; //Видимые пуки

    [FormerlySerializedAs("no_light")]
    public List<PackedSprite> no_lights; //Невидимые пуки



    public const float flashTime1 = 1.0f;
    public const float flashTime2 = 0.3f;
    public const float flashTime3 = 0.15f;


    bool isLighting = false; //Видимый или нет

    /// <summary>
    /// state is 1-based, so state 3 reads index 2. Each list needs at least state entries.
    /// </summary>
    void SetActiveSprite(int state)
    {
      
        // Hides every sprite in both lists first, so that exactly one stays visible after the
        // call.
        foreach (var sprite in no_lights)
        {
            sprite.renderer.enabled = false;
        }
            foreach (var sprite in lights)
            {
                sprite.renderer.enabled = false;
            }

            // isLighting picks the list, and state picks the entry within it.
            if (isLighting)
            {

                lights[state - 1].renderer.enabled = true;
            }
            else
            {

                no_lights[state - 1].renderer.enabled = true;
            }

       
    }

    public void InitPooka()
    {
        foreach (var sp in lights)
        {
            // 10 * blockSize / 10f equals blockSize, so each sprite becomes a square one block
            // wide.
            sp.SetSize( 10*ZenraTra.Level.blockSize/10f, 10*ZenraTra.Level.blockSize/10f);
        }

        foreach (var sp in no_lights)
        {
            sp.SetSize(10*ZenraTra.Level.blockSize/10f, 10*ZenraTra.Level.blockSize/10f);
        }
    }

    public override IEnumerator FadeOut()
    {
        // The loop test and every new colour read the base sprite's alpha rather than each list
        // sprite's own alpha. All sprites therefore get the same value on each tick.
        while (sprite.color.a > 0.1f)
        {
            yield return new WaitForSeconds(0.05f);
            foreach (var sp in lights)
            {

                // Fade step scales with speed above 20; slower, or standing, alpha drops 0.05 per
                // 0.05 s tick.
                sp.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                        sprite.color.a - 0.05f*Mathf.Max(rigidbody.velocity.magnitude, 20f)/20f));
             
            }

            foreach (var sp in no_lights)
            {

                sp.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                        sprite.color.a - 0.05f*Mathf.Max(rigidbody.velocity.magnitude, 20f)/20f));
            }


        }
    }

    public override IEnumerator FadeIn()
    {
        // Same speed dependence as FadeOut, at least 0.05 per tick.
        while (sprite.color.a < 1f)
        {
            // FadeIn ticks every 0.01 s against FadeOut's 0.05 s, so at the same speed it is five
            // times faster. At speed 40 each tick adds 0.1.
            yield return new WaitForSeconds(0.01f);
            foreach (var sp in lights)
            {

                sp.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                        sprite.color.a + 0.05f*Mathf.Max(rigidbody.velocity.magnitude, 20f)/20f));
            }

            foreach (var sp in no_lights)
            {

                sp.SetColor(new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                        sprite.color.a + 0.05f*Mathf.Max(rigidbody.velocity.magnitude, 20f)/20f));
            }
        }
    }

    public IEnumerator Flashing()
    {
        // Thresholds are checked from the lowest up, so life 2 takes the 0.15 s branch and not the
        // 7 or 10 branch.
        if (pookaLife <= 3)
        {
            yield return new WaitForSeconds(flashTime3);
            SetActiveSprite(3);
            isLighting = !isLighting;
            // Each run starts a new Flashing before it ends, which forms a chain that checks
            // pookaLife again after every wait.
            StartCoroutine(Flashing());
            yield break;
        }

        if (pookaLife <= 7)
        {
            yield return new WaitForSeconds(flashTime2);
            StartCoroutine(Flashing());
            SetActiveSprite(2);
            isLighting = !isLighting;
            yield break;
        }

        // At life 8 to 10 isLighting is not flipped, so stage 1 stays in whichever set was last
        // chosen. Above 10 no branch runs and the chain stops.
        if (pookaLife <= 10)
        {
          
       

        yield return new WaitForSeconds(flashTime1);
            StartCoroutine(Flashing());
           
            SetActiveSprite(1);

            yield break;
        }
    }
}
