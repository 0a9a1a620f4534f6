using UnityEngine;

/// <summary>
/// Maze-wall effect. The game sets its mode (idle, final, death, slow motion, escape and pellet
/// flashes); with no wall art to light, a mode changes nothing. One lives in each scene that shows
/// a level, and Awake makes it the instance.
/// </summary>
public class WallEffect : MonoBehaviour
{
	public static WallEffect instance;

	void Awake()
	{
		instance = this;
	}

	public void SetIdleMode()
	{
	}

	public void SetFinalMode()
	{
	}

	public void SetPacDieMode()
	{
	}

	public void SetSlowmoMode()
	{
	}

	public void SetEscapeFlashMode()
	{
	}

	public void SetPelletFlashMode(Vector3 position)
	{
	}
}
