/*
 * Plays one AudioSource as sectioned music, where loopTimes holds section boundaries in seconds
 * and coroutines seek source.time to a boundary, then wait out the section's length. Every
 * coroutine runs on AudioFileManager.Instance, so that object must have run Awake before any call.
 * A forced section (one-shot or loop) saves the current time in _actualBasicTime and sets
 * _hasForceSound, which stops basic music from re-queuing. Stopping it returns to the basic
 * section stored in _actualIndexFrom/_actualIndexTo, either at once or at the next boundary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioFile
{
	public AudioSource source;
	public List<float> loopTimes;
	public AudioFile(AudioSource source, List<float> loopTimes)
	{
		this.source = source;
		this.loopTimes = loopTimes;
	}
	
	public void PlayBasicMusic(int indexFrom, int indexTo, bool instant, Action onEnded)
	{
		AudioFileManager.Instance.StartCoroutine(PlayBasicMusicIE(indexFrom, indexTo, instant, onEnded));
	}
	public void PlayForceOneShot(int indexFrom, int indexTo, Action onEnded)
	{
		AudioFileManager.Instance.StartCoroutine(PlayForceOneShotIE(indexFrom, indexTo, onEnded));
	}
	public void StopForceOneShot(bool instant)
	{
		AudioFileManager.Instance.StartCoroutine(StopForceOneShotIE(instant));
	}
	public void PlayForceLoop(int indexFrom, int indexTo)
	{
		AudioFileManager.Instance.StartCoroutine(PlayForceLoopIE(indexFrom, indexTo));
	}
	public void StopForceLoop(bool instant)
	{
		AudioFileManager.Instance.StartCoroutine(StopForceLoopIE(instant));
	}

	/// <summary>
	/// Saved playback time of the basic music; -1 means nothing is saved.
	/// </summary>
	float _actualBasicTime = -1;
	int _actualIndexFrom;
	int _actualIndexTo;
	bool _hasForceSound;

	public void PlayActualBasicMusic(bool instant)
	{
		AudioFileManager.Instance.StartCoroutine(PlayBasicMusicIE(_actualIndexFrom, _actualIndexTo, instant, null));
	}
	public void Pause()
	{
		if (source != null)
		{
			source.Pause();
		}
		// This stops every coroutine on the shared manager, including those started by other
		// AudioFile instances.
		AudioFileManager.Instance.StopAllCoroutines();
		ShotActualBasicTime();
	}
	public void Resume()
	{
		if (source != null && CGame.gameMode != null)
		{
			if (!source.isPlaying)
			{
				source.Play();
			}

			// Lets the game mode re-issue the right track: the chase sound while a red ghost is
			// awake, otherwise the basic sound.
			if (Ghost.WakedUpRedGhostCount > 0)
			{
				CGame.gameMode.PlayGhostChasingSound();
			}
			else
			{
				CGame.gameMode.PlayBasicSound(CGame.gameMode.IngameSoundType);
			}
		}
	}
	
	public void ShotActualBasicTime()
	{
		if(source != null)
		{
			_actualBasicTime = source.time;
		}
	}
	
	IEnumerator PlayForceOneShotIE(int indexFrom, int indexTo, Action onEnded)
	{
		if (loopTimes != null &&
			source != null && source.gameObject != null)
		{
			_hasForceSound = true;
			_actualBasicTime = source.time;
			source.time = loopTimes[indexFrom];
			yield return new WaitForSeconds(loopTimes[indexTo] - loopTimes[indexFrom]);
			// Returns to basic music before onEnded runs; if the forced sound was already stopped,
			// this does nothing but onEnded still fires.
			yield return AudioFileManager.Instance.StartCoroutine(StopForceOneShotIE(true));
			
			if (onEnded != null)
			{
				onEnded();
			}
		}
	}
	
	IEnumerator StopForceOneShotIE(bool instant)
	{
		if (_hasForceSound)
		{
			_hasForceSound = false;
			if (instant)
			{
				PlayActualBasicMusic(true);
			}
			else
			{
				// Finds the first boundary after the current time; if none lies ahead, nextTime
				// stays 0 and the wait is zero or negative.
				float nextTime = 0f;
				for (int i = 0; i < loopTimes.Count; ++i)
				{
					if (loopTimes[i] > source.time)
					{
						nextTime = loopTimes[i];
						break;
					}
				}
				yield return new WaitForSeconds(nextTime - source.time);
				PlayActualBasicMusic(true);
			}
		}
	}
	
	IEnumerator PlayForceLoopIE(int indexFrom, int indexTo)
	{
		if (loopTimes != null &&
			source != null && source.gameObject != null)
		{
			_hasForceSound = true;
			_actualBasicTime = source.time;
			source.time = loopTimes[indexFrom];
			yield return new WaitForSeconds(loopTimes[indexTo] - loopTimes[indexFrom]);
			// Restarts itself after each pass until StopForceLoop clears the flag.
			if (_hasForceSound)
			{
				PlayForceLoop(indexFrom, indexTo);
			}
		}
	}
	
	IEnumerator StopForceLoopIE(bool instant)
	{
		if (_hasForceSound)
		{
			_hasForceSound = false;
			if (instant)
			{
				PlayActualBasicMusic(true);
			}
			else
			{
				float nextTime = 0f;
				for (int i = 0; i < loopTimes.Count; ++i)
				{
					if (loopTimes[i] > source.time)
					{
						nextTime = loopTimes[i];
						break;
					}
				}
				yield return new WaitForSeconds(nextTime - source.time);
				// Resumes only if no new forced sound began during the wait and no red ghost is
				// awake.
				if (!_hasForceSound && Ghost.WakedUpRedGhostCount == 0)
				{
					PlayActualBasicMusic(true);
				}
			}
		}
	}
	
	IEnumerator PlayBasicMusicIE(int indexFrom, int indexTo, bool instant, Action onEnded)
	{
		// Nothing happens unless the source is already playing.
		if (loopTimes != null && loopTimes.Count > indexFrom &&
			source != null && source.gameObject != null &&
			source.isPlaying)
		{
			_actualIndexFrom = indexFrom;
			_actualIndexTo = indexTo;
			if (!_hasForceSound)
			{
				if (instant)
				{
					// A saved time is used only if it lies inside the section, and only once,
					// since it is then reset to -1.
					if (_actualBasicTime >= 0 && _actualBasicTime <= loopTimes[_actualIndexTo] && _actualBasicTime >= loopTimes[_actualIndexFrom])
					{
						source.time = _actualBasicTime;
						_actualBasicTime = -1;
						yield return new WaitForSeconds(loopTimes[indexTo] - source.time);
					}
					else
					{
						source.time = loopTimes[_actualIndexFrom];
						yield return new WaitForSeconds(loopTimes[indexTo] - loopTimes[_actualIndexFrom]);

					}
				}
				else
				{
					float nextTime = 0f;
					for (int i = 0; i < loopTimes.Count; ++i)
					{
						if (loopTimes[i] > source.time)
						{
							nextTime = loopTimes[i];
							break;
						}
					}
					yield return new WaitForSeconds(nextTime - source.time);
				}
				Debug.Log("endmusic = " + (onEnded != null) + " - " + _actualIndexFrom + " - " + indexFrom + " - " + indexTo);
				if (onEnded != null)
				{
					onEnded();
				}
				else if (_actualIndexFrom == indexFrom)
				{
					PlayBasicMusic(_actualIndexFrom, indexTo, true, null);
				}
			}
		}
	}
	
	IEnumerator WaitForEndOfMusic(float endTime)
	{
		// Polls every 0.01 s until playback reaches endTime or the source is gone.
		while (true)
		{
			if (source == null ||
				endTime <= source.time)
			{
				break;
			}
			
			yield return new WaitForSeconds(0.01f);
		}
	}
}
