// Stand-ins for small outside pieces: NMALibPlugin (ads, "more games"), Manifesto call states, the Interpolate wiki script and the MotionBlur image effect.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NMALibPlugin
{
	// No ad and no "more games" page is ever available.
	public static class NMALibManager
	{
		// Interstitials asked for, by ad unit id, for tests.
		public static readonly List<string> InterstitialRequests = new List<string>();

		public static bool NMAAppHasMoreGames()
		{
			return false;
		}

		public static void NMALaunchMoreGames()
		{
			PluginLog.Line("[ads] more games requested: none available");
		}

		public static void NMALaunchInterstitial(string adUnitId)
		{
			InterstitialRequests.Add(adUnitId);
			PluginLog.Line("[ads] interstitial requested " + adUnitId + ": none available");
		}

		public static bool NMALaunchRewardedVideoWithMessage(string message)
		{
			PluginLog.Line("[ads] rewarded video requested " + message + ": none available");
			return false;
		}
	}
}

namespace Manifesto
{
	public enum CallState
	{
		Idle,
		Ringing,
		OffHook
	}

	// There is no phone: the state is always Idle and never changes.
	public static class CallStates
	{
		public static event Action<CallState> OnCallStateChanged;
	}
}

public static class Interpolate
{
	// Catmull-Rom spline through the points: slices points per segment from each point towards the
	// next, then the end point (the first again if loop). End segments repeat their end point.
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] points, int slices, bool loop)
	{
		int n = points.Length;
		if (n == 0)
			yield break;
		if (n == 1)
		{
			yield return points[0];
			yield break;
		}
		int segments = loop ? n : n - 1;
		for (int i = 0; i < segments; i++)
		{
			Vector3 p0 = points[Index(i - 1, n, loop)];
			Vector3 p1 = points[i];
			Vector3 p2 = points[Index(i + 1, n, loop)];
			Vector3 p3 = points[Index(i + 2, n, loop)];
			for (int s = 0; s < slices; s++)
				yield return CatmullRom(p0, p1, p2, p3, (float)s / slices);
		}
		yield return loop ? points[0] : points[n - 1];
	}

	static int Index(int i, int n, bool loop)
	{
		if (loop)
			return ((i % n) + n) % n;
		return Math.Clamp(i, 0, n - 1);
	}

	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return new Vector3(
			Axis(p0.x, p1.x, p2.x, p3.x, t, t2, t3),
			Axis(p0.y, p1.y, p2.y, p3.y, t, t2, t3),
			Axis(p0.z, p1.z, p2.z, p3.z, t, t2, t3));
	}

	static float Axis(float p0, float p1, float p2, float p3, float t, float t2, float t3)
	{
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}

// The camera's motion blur effect: only switched on and off.
public class MotionBlur : MonoBehaviour
{
}
