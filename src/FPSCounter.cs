/*
 * Measures frame rate from post-render callbacks in windows of refreshRate seconds. Between
 * StartAverageFPS and EndAverageFPS, each window's rate feeds a shared running mean. EndAverageFPS
 * then uses that mean to switch RetinaLoader.HighQuality off below 35 or on at 41 and above.
 */
using UnityEngine;

/// <summary>
/// Counts FPS and updates average FPS if necessary
/// </summary>
public class FPSCounter : MonoBehaviour {
	public float refreshRate=0.2f;
	
	private static int avgCount=0;
	private static float avgSum=0;
	private static bool isCountingAvg=false;
	private float elapsedTime=0;
	private int count=0;
	private float fps;
	
	public static float averageFPS=0;
	
	void OnPostRender()
	{
		count++;
		elapsedTime+=Time.deltaTime;
		if (elapsedTime >= refreshRate)
		  {
			// Frames over the window: 12 frames in 0.2 s give 60.
			fps=count/elapsedTime;
	        count = 0;
	        elapsedTime = 0;
			if (isCountingAvg) 
			{
	          avgCount++;
	          avgSum += fps;
	          averageFPS = avgSum / (float)avgCount;
		    }			
		}
	}
	
	
	
	public static void StartAverageFPS()
	{
	  isCountingAvg=true;
	  avgSum=0;
	  avgCount=0;
	}
	
	public static void EndAverageFPS()
	{
	  isCountingAvg=false;
	  // Below 35, quality drops and textures reload. From 35 up to 41 the setting is left as it
	  // is.
	  if (averageFPS<35 && RetinaLoader.HighQuality)
	  {
		RetinaLoader.HighQuality=false;
		RetinaLoader.LoadTextures(true);
	  }
	  else if (averageFPS>=41 && !RetinaLoader.HighQuality)
	  {
		RetinaLoader.HighQuality=true;
	  }
	}
}
