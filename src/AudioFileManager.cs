/*
 * Singleton host for AudioFile coroutines; Instance is whichever ran Awake last.
 */
using UnityEngine;

public class AudioFileManager : MonoBehaviour
{
	public static AudioFileManager Instance;
	private void Awake()
	{
		Instance = this;
	}
}
