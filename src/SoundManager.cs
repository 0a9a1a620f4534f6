using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays game and GUI sounds, each on its own AudioSource under this object, so sounds overlap
/// and a caller may stop, mute, move or destroy the source it gets. Channel 0 is for music and
/// sounds the caller keeps (loops it stops itself): the source stays until the caller destroys
/// it. The other channels are for effects: an effect's source removes itself when its clip has
/// played once. Music follows the sound option; effects need both the sound and the voice option.
/// Made on first use and kept across scenes; clips come from Resources/Sounds/&lt;clip name&gt;.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public enum eSoundClip
	{
		EPISODEEND_1star,
		EPISODEEND_2star,
		EPISODEEND_3star,
		EPISODEEND_filledin,
		GUI_ButtonTap,
		GUI_HidePopup,
		GUI_LevelCompleted,
		GUI_LevelFailed,
		GUI_MainMenuWhoosh,
		GUI_NewFriend,
		GUI_PopupShowComponent,
		GUI_ResultStar1,
		GUI_ResultStar2,
		GUI_ResultStar3,
		GUI_SaveHim,
		Game_BombExplode,
		Game_ConfettiBumm,
		Game_DizzyPotion,
		Game_DrakoBulletBang,
		Game_DrakoBulletLoop,
		Game_DrakoShoot,
		Game_DrataNexDie,
		Game_EatGhost,
		Game_EatGhost5sec,
		Game_EatPellet,
		Game_EatPowerPellet,
		Game_EndGameCounter,
		Game_EndGameCounterTicking,
		Game_Escalator,
		Game_ExitDoor,
		Game_FatPacIncrease,
		Game_FruitParticle,
		Game_GhostAwake,
		Game_IDisc,
		Game_LaserLoop,
		Game_LevelStart,
		Game_MapWalk,
		Game_OpenDoorLevelCompleted,
		Game_PacJump,
		Game_Particle,
		Game_ParticleBumm1,
		Game_ParticleBumm2,
		Game_ParticleBumm3,
		Game_PickCollection,
		Game_PickFruit,
		Game_Shield,
		Game_ShowDrataNex,
		Game_ShowFruit,
		Game_SlowMotion,
		Game_Spark1,
		Game_Spark2,
		Game_Spark3,
		Game_Teleport,
		Game_freeTimeLoop,
		PAC_Music_Ingame1,
		PAC_Music_Menu,
	}
	
	static SoundManager _instance = null;
	public static SoundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("SoundManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<SoundManager>();
			}
			return _instance;
		}
	}
	
	Dictionary<eSoundClip, AudioClip> _clips = new Dictionary<eSoundClip, AudioClip>();
	
	public AudioSource Play(eSoundClip clip, int channel = 1, bool loop = false)
	{
		AudioSource source = CreateSource(clip, loop);
		
		if (channel != 0)
			Destroy(source.gameObject, source.clip.length);
		
		return source;
	}
	
	/// <summary>
	/// An effect the caller stops itself, e.g. the results count-up loop; its source is removed
	/// once it has stopped.
	/// </summary>
	public AudioSource PlayForResult(eSoundClip clip, int channel, bool loop)
	{
		AudioSource source = CreateSource(clip, loop);
		
		StartCoroutine(DestroyWhenStopped(source));
		
		return source;
	}
	
	/// <summary>
	/// Stops every sound of that clip still under this object.
	/// </summary>
	public void Stop(eSoundClip clip)
	{
		AudioClip audioClip = GetClip(clip);
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>())
		{
			if (source.clip == audioClip)
				source.Stop();
		}
	}
	
	public static void PlayButtonTapSound()
	{
		Instance.Play(eSoundClip.GUI_ButtonTap, 1);
	}
	
	public static void PlayHidePopupSound()
	{
		Instance.Play(eSoundClip.GUI_HidePopup, 1);
	}
	
	public static void PlayRandomParticleBumm()
	{
		Instance.Play(eSoundClip.Game_ParticleBumm1 + Random.Range(0, 3), 1);
	}
	
	public static void PlayRandomSpark()
	{
		Instance.Play(eSoundClip.Game_Spark1 + Random.Range(0, 3), 1);
	}
	
	AudioSource CreateSource(eSoundClip clip, bool loop)
	{
		AudioSource source = new GameObject("Sound_" + clip).AddComponent<AudioSource>();
		source.transform.parent = transform;
		source.clip = GetClip(clip);
		source.loop = loop;
		
		bool isMusic = clip == eSoundClip.PAC_Music_Ingame1 || clip == eSoundClip.PAC_Music_Menu;
		source.mute = !UserSaveData.IsSoundEnabled || (!isMusic && !UserSaveData.IsVoiceEnabled);
		
		source.Play();
		return source;
	}
	
	AudioClip GetClip(eSoundClip clip)
	{
		AudioClip audioClip;
		if (!_clips.TryGetValue(clip, out audioClip))
		{
			audioClip = Resources.Load<AudioClip>("Sounds/" + clip);
			_clips[clip] = audioClip;
		}
		return audioClip;
	}
	
	IEnumerator DestroyWhenStopped(AudioSource source)
	{
		while (source != null && source.isPlaying)
			yield return null;
		
		if (source != null)
			Destroy(source.gameObject);
	}
}
