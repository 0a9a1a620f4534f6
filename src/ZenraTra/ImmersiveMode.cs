/*
 * Turns on Android immersive mode when loaded and again each time the app resumes from pause.
 */
using UnityEngine;

namespace ZenraTra
{
	public sealed class ImmersiveMode : MonoBehaviour
	{
		private void Awake()
		{
			EtceteraAndroid.enableImmersiveMode(true);
		}

		private void OnApplicationPause(bool paused)
		{
			if (!paused)
			{
				EtceteraAndroid.enableImmersiveMode(true);
			}
		}
	}
}
