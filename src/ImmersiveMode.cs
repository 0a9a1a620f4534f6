/*
 * Keeps this object alive across scene loads and keeps Android immersive mode switched on.
 */
using System.Collections;
using UnityEngine;

public class ImmersiveMode : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
        GameObject.DontDestroyOnLoad(gameObject);
        StartCoroutine(CheckImmersive());
    }

    private IEnumerator CheckImmersive()
    {
        EtceteraAndroid.enableImmersiveMode(true);
        yield return new WaitForSeconds(2);
        // Each pass starts a fresh coroutine, so the re-enable repeats every two seconds
        // indefinitely.
        StartCoroutine(CheckImmersive());
    }
}
