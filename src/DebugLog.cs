/*
 * Collects Unity log messages from Start onward, dropping those that contain "typeTree", and draws
 * the accumulated text in a scrolling box near the bottom of the screen.
 */
using UnityEngine;

public class DebugLog : MonoBehaviour {

		public string logmsg = string.Empty;
		Vector2 scrollPosition = Vector2.zero;
	void Start()
	{
		Application.RegisterLogCallback(HandleLog);
	}

	void HandleLog(string logString, string stackTrace, LogType type)
	{
				if (logString == null || !logString.Contains("typeTree"))
				{
						logmsg += logString + "\n";
				}
		}

	void OnGUI() 
	{
			
	scrollPosition = GUI.BeginScrollView (new Rect(0,550, 1000, 218), scrollPosition, new Rect(0, 0, 900, 10000));
	GUI.Label (new Rect (0, 0, 1024, 218),logmsg);
	GUI.EndScrollView();

    }
}
