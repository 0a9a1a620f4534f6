using UnityEngine;

/// <summary>
/// Screen size for GUI placement. The GUI camera shows one unit per pixel, so sizes are in
/// pixels.
/// </summary>
public class GfxSettings
{
	static GfxSettings _instance = null;
	
	public static GfxSettings Instance()
	{
		if (_instance == null)
			_instance = new GfxSettings();
		return _instance;
	}
	
	public float GetScreenWidth()
	{
		return Screen.width;
	}
	
	public float GetScreenHeight()
	{
		return Screen.height;
	}
}
