using System.Collections;
using UnityEngine;

/// <summary>
/// Usage counters, kept on this machine. LogEvent sends nothing anywhere: it only saves the session total.
/// </summary>
public class Analytiks
{
	public static int runs;
	public static int session;
	public static int totalsessions;

	public static IEnumerator LogEvent(string eventName)
	{
		PlayerPrefs.SetInt("TotalSessions", totalsessions);
		yield break;
	}
}
