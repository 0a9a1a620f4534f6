/*
 * Records real-time stamps and logs the gap between each consecutive pair; fewer than two stamps
 * logs nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugLogTimer
{
	List<float> times = new List<float>();
	public DebugLogTimer()
	{
		times = new List<float>();
	}

	public void Add()
	{
		times.Add(Time.realtimeSinceStartup);
	}
	
	public void Log()
	{
		for (int i = 0; i < times.Count-1; ++i)
		{
			Debug.Log("time["+i+"] = " + (times[i+1] - times[i]));
		}
	}
}
