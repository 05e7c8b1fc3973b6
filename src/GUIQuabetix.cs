using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Online play on the Settings scene, beside GUISettingss: login to the chat room, the list of
/// players online and the invitations. The game itself talks to the room through ChessManager.
/// </summary>
[Serializable]
public class GUIQuabetix : MonoBehaviour {

	public const string		protocol		   = "CHESSQBX";
	public static string	servername		   = "http://www.chessroom.example/ChessRoom/";
	public static string	username		   = "";
	public static string	password		   = "";
	public static string	userid			   = "";
	// A prefix of the name sent to the room: "" in the Settings scene, "playing " in a game.
	public static string	status			   = "";
	public static string	lastID			   = "";
	public static string	errorstring		   = "";
	public static string	msgstring		   = "";
	public static string	invited			   = "";
	public static string	invitedby		   = "";
	public static string	opponent		   = "";
	public static string	gameID			   = "";
	public static bool		loggedin		   = false;
	public static bool		allTests		   = false;
	public static string[]	friendslist		   = new string[0];
	public static string[]	statuslist		   = new string[0];
	public static int		selectfriend	   = 0;
	public static int		prevSelectfriend   = 0;
	public static Vector2	scrollViewVector   = Vector2.zero;
	public static GUIQuabetix instance;

	private float			nextPoll		   = 0;

	public virtual void Awake () {
		instance = this;
	}

	public virtual void Start () {
		status = "";
	}

	public virtual void Update () {
		if(loggedin && Time.time >= nextPoll) {
			nextPoll = Time.time + 2f;
			StartCoroutine(Poll());
		}
	}

	/// <summary>
	/// One poll of the room, posted as ChessManager.Beam posts. The answer is
	/// "lastID^messages^users": messages "time*id#sender*text", users "id#name*status", joined by '|'.
	/// </summary>
	public virtual IEnumerator Poll () {
		WWW hs_post = new WWW(servername + "aroom.php", RoomForm());
		yield return hs_post;
		if(!string.IsNullOrEmpty(hs_post.error)) {
			print("Error: " + hs_post.error);
			yield break;
		}
		// An answer arriving after a logout must not fill the list again.
		if(!loggedin)
			yield break;
		string[] parts = hs_post.text.Split('^');
		lastID = parts[0];
		List<string> names = new List<string>();
		List<string> states = new List<string>();
		foreach(string u in parts[2].Split('|')) {
			if(u == "")
				continue;
			string name = u.Substring(u.IndexOf("#") + 1, u.IndexOf("*") - u.IndexOf("#") - 1);
			if(name != username && name.ToLower().IndexOf("quabetix") < 0) {
				names.Add(name);
				states.Add(u.Substring(u.IndexOf("*") + 1));
			}
		}
		friendslist = names.ToArray();
		statuslist = states.ToArray();
		foreach(string m in parts[1].Split('|')) {
			if(m == "")
				continue;
			int end = m.IndexOf("*", m.IndexOf("#"));
			string sender = m.Substring(m.IndexOf("#") + 1, end - m.IndexOf("#") - 1);
			string text = m.Substring(end + 1);
			// The invitations GUISettingss answers: protocol + " Invitation [accepted|denied|cancelled] from A to B".
			string fromto = " from " + sender + " to " + username;
			if(text == protocol + " Invitation" + fromto && invited == "" && invitedby == "") {
				invitedby = sender;
				msgstring = sender + " invites you to play. Accept?";
			}
			if(text == protocol + " Invitation accepted" + fromto && sender == invited) {
				opponent = sender;
				msgstring = "Connecting. Please wait...";
				Gotoplay(1);
			}
			if((text == protocol + " Invitation denied" + fromto && sender == invited) ||
			   (text == protocol + " Invitation cancelled" + fromto && sender == invitedby)) {
				invited = "";
				invitedby = "";
				msgstring = "";
			}
		}
	}

	/// <summary>
	/// The Check Login button: a plain request to the room tests the connection, then Login runs.
	/// </summary>
	public virtual IEnumerator TestAndLogin () {
		WWW hs_test = new WWW(servername + "aroom.php");
		yield return hs_test;
		if(!string.IsNullOrEmpty(hs_test.error)) {
			errorstring = "Cannot reach the game room: " + hs_test.error;
			yield break;
		}
		allTests = true;
		StartCoroutine(Login());
	}

	/// <summary>
	/// The room answers the user's id, or a text starting with "Error".
	/// </summary>
	public virtual IEnumerator Login () {
		WWWForm form = new WWWForm();
		form.AddField( "blab_name", username );
		form.AddField( "blab_pass", password );
		WWW hs_login = new WWW(servername + "login.php", form);
		yield return hs_login;
		if(!string.IsNullOrEmpty(hs_login.error))
			errorstring = hs_login.error;
		else if(hs_login.text.StartsWith("Error"))
			errorstring = hs_login.text;
		else {
			userid = hs_login.text.Trim();
			loggedin = true;
			// The mode grid stays locked while logged in.
			GUISettingss.disabled = true;
			status = "";
			lastID = "0";
			errorstring = "";
		}
	}

	public virtual IEnumerator Logout () {
		WWW hs_out = new WWW(servername + "logout.php?name=" + userid);
		yield return hs_out;
		if(!string.IsNullOrEmpty(hs_out.error))
			print("Error: " + hs_out.error);
		loggedin = false;
		GUISettingss.disabled = false;
		friendslist = new string[0];
		statuslist = new string[0];
	}

	// The fields every request to the room carries.
	private WWWForm RoomForm () {
		WWWForm form = new WWWForm();
		form.AddField( "ajx_user", userid );
		form.AddField( "ajx_name", status + username);
		form.AddField( "ajx_last", lastID);
		form.AddField( "ajx_zone", 0 );
		form.AddField( "rnd", 36843314 );
		return form;
	}

	public virtual IEnumerator SendMsg (string msg) {
		WWWForm form = RoomForm();
		form.AddField( "ajx_line", msg );
		form.AddField( "ajx_lbiu", "000" );
		form.AddField( "ajx_lclr", 0 );
		WWW hs_send = new WWW(servername + "aroom.php", form);
		yield return hs_send;
		if(!string.IsNullOrEmpty(hs_send.error))
			print("Error: " + hs_send.error);
	}

	public virtual void Invite () {
		if(selectfriend >= friendslist.Length)
			return;
		invited = friendslist[selectfriend];
		msgstring = "Waiting for " + invited + "...";
		StartCoroutine(SendMsg(protocol + " Invitation from " + username + " to " + invited));
	}

	/// <summary>
	/// Starts the online game. n == 2 is the invited side, who plays black; the inviter plays white.
	/// </summary>
	public virtual void Gotoplay (int n) {
		if(n == 2) {
			GUISettingss.player1 = opponent;
			GUISettingss.player2 = username;
			GUISettingss.isMyTurn = false;
		}
		else {
			GUISettingss.player1 = username;
			GUISettingss.player2 = opponent;
			GUISettingss.isMyTurn = true;
		}
		GUISettingss.selectionMode = 2;
		GUISettingss.colorPlayer1 = "white";
		GUISettingss.colorPlayer2 = "black";
		// Player1 is always the inviter.
		gameID = GUISettingss.player1 + "-" + GUISettingss.player2;
		status = "playing ";
		GUISettingss.isLoadedMatch = false;
		GUISettingss.startNewGame = true;
		GUISettingss.playTimes = new float[2];
		GUISettingss.playList.Clear();
		GUISettingss.auxPlayList.Clear();
		GUISettingss.sanPlayList.Clear();
		GUISettingss.sanAuxPlayList.Clear();
		GUISettingss.printedList = "";
		GUISettingss.round = 1;
		GUISettingss.chessEngine.Restart();
		GUINavegation.gamestate = "RESTART";
		Application.LoadLevel("Game");
	}
}
