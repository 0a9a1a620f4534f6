using UnityEngine;

/// <summary>
/// Maze-wall effect. It keeps the mode the game asks for; the walls' look follows the mode.
/// One lives in each scene that shows a level, and Awake makes it the instance.
/// </summary>
public class WallEffect : MonoBehaviour
{
	public enum eMode
	{
		idle,
		final,
		pacDie,
		slowmo,
		escapeFlash,
		pelletFlash
	}

	public static WallEffect instance;

	public eMode mode = eMode.idle;

	/// <summary>
	/// Where the pellet flash starts from (the escape door's pipe).
	/// </summary>
	public Vector3 flashPosition;

	void Awake()
	{
		instance = this;
	}

	public void SetIdleMode()
	{
		mode = eMode.idle;
	}

	public void SetFinalMode()
	{
		mode = eMode.final;
	}

	public void SetPacDieMode()
	{
		mode = eMode.pacDie;
	}

	public void SetSlowmoMode()
	{
		mode = eMode.slowmo;
	}

	public void SetEscapeFlashMode()
	{
		mode = eMode.escapeFlash;
	}

	public void SetPelletFlashMode(Vector3 position)
	{
		mode = eMode.pelletFlash;
		flashPosition = position;
	}
}
