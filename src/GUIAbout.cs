using System;
using UnityEngine;

/// <summary>
/// The About screen, and the licence state the intro works out at start.
/// </summary>
[Serializable]
public class GUIAbout : MonoBehaviour
{
	public static AppStore appStore;
	public static bool unibill;
	public static bool unlocked;
	public static bool coincharged;
	public static int koins;
	public static string expiration = string.Empty;
	
	// The licence servers: subscription, pay per play and market keys.
	public static string thesaddress = "http://www.quabetix.example/Licence/subscription.php";
	public static string thepaddress = "http://www.quabetix.example/Licence/payperplay.php";
	public static string themaddress = "http://www.quabetix.example/Licence/market.php";
	
	public GUISkin skinrest;
	
	// A stand-in: the maker's key algorithm is not part of this source, so no saved KeyCode equals its answer.
	public static string generatePassword(string email, string kind)
	{
		return null;
	}
	
	public virtual void OnGUI()
	{
		GUI.skin = skinrest;
		GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 60, 400, 40), PlayIntroSound.gameNameKEY + " " + PlayIntroSound.gameversion);
		GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height / 2 - 20, 400, 40), unlocked ? "Registered" + (expiration != string.Empty ? " until " + expiration : string.Empty) : "Unregistered");
	}
}
