// Stand-in helper (no product): the plugin stand-ins' log lines, through the engine stand-in's log sink (console and the file ZENRATRA_LOG names).
static class PluginLog
{
	public static void Line(string line)
	{
		UnityEngine.Debug.Output(line);
	}
}
