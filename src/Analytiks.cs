using System.Collections;
using UnityEngine;

/// <summary>
/// Usage counters. Events are only counted here, on this machine: nothing is sent anywhere.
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
