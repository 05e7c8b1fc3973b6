/*
 * Draws the top menu bar and the modal dialogs for a Unity chess game, and saves the match and
 * settings to PlayerPrefs. Almost all state lives in static fields here and on GUISettingss and
 * GUIQuabetix, so it survives scene loads and is shared with the board code. Start resets the
 * per-scene flags. Update handles flags raised elsewhere and the hardware keys. OnGUI picks the
 * online (selectionMode 2) or the local menu, then shows the surrender, win or draw dialog, which
 * restarts the engine, clears the move lists and reloads a scene. Network calls run as coroutines
 * that post to the chat server and only print errors.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class GUINavegation : MonoBehaviour {
	
	public GUIStyle MessageStyle;
	public GUIStyle NameStyle1;
	public GUIStyle NameStyle2;
	public GUIStyle TitleStyle;
	public GUIStyle ScoreGray;
	public GUIStyle ScoreWhite;
		
	/// <summary>
	/// These counters are static, so they keep their values when a scene is reloaded between
	/// rounds; only the win dialog changes rounds1, rounds2 and currentplayer.
	/// </summary>
	public static int		score1			   = 0;
	public static int		score2			   = 0;
	public static int		rounds1			   = 0;
	public static int		rounds2			   = 0;
	public static int		turns1			   = 0;
	public static int		turns2			   = 0;
	public static int		currentplayer	   = 1;
	public static int		tempscore		   = 0;
	
	/// <summary>
	/// Gates all four dialogs. Choosing No in the win or draw dialog clears it, so the dialog is
	/// not shown again while the Settings scene loads; Start sets it back to true.
	/// </summary>
	private bool			messagenabler	   = false;
	public static bool		finished		   = false;
	public static bool		isStalemate		   = false;
	public static bool		isSurrender		   = false;
	/// <summary>
	/// Kept as object and compared with object.Equals against player1 when a round is won, so it
	/// must hold the same player name string.
	/// </summary>
	public static object	winner			   = "";
	public static object	gamebutton		   = null;
	/// <summary>
	/// Holds "RESTART" or "CONTINUE". Leaving the Game scene from a menu button sets "CONTINUE", so
	/// that pressing Game again resumes the match unless the players or colours have changed.
	/// </summary>
	public static string	gamestate		   = "RESTART";
	public static bool		showchat		   = false;

	//chat attributes
	private Rect 			chatwindowRect;
	private string			myText 			   = "";
	public static string	chatLog 		   = "";
	private bool			isPlayerSurrender  = false;
	public static bool		gameStarted 	   = false;
	/// <summary>
	/// Its localized text is compared in the Game button handler to choose between a new round and
	/// a fresh or resumed match.
	/// </summary>
	private string			gamebuttontitle	   = "";
	
	public GUIStyle chatStyle;
	public GUISkin skinleft;
	public GUISkin skincenter;
	public GUISkin skinright;
	public GUISkin skinalone;
	public GUISkin skinrest;	
	
	/// <summary>
	/// Size of the virtual canvas the GUI is laid out on; it equals the screen size unless the GUI
	/// is scaled.
	/// </summary>
	private int maxwidth;
	private int maxheight;
	private bool isMobile = false;
	
	public static bool disconnect = false;
	
	/// <summary>
	/// Runs on each scene load. It clears the chat log and the dialog flags, so a reloaded scene
	/// never opens with a stale dialog.
	/// </summary>
	public virtual void Start () {
		chatLog = "";
		messagenabler = true;
		finished = false;
		isStalemate = false;
		isSurrender = false;
		isPlayerSurrender = false;
		winner = "";

		StartCoroutine(Analytiks.LogEvent("Load Scene"));
		// Session counters are bumped only when the Game scene loads, not for the menu scenes.
		if(Application.loadedLevelName == "Game") {
			Analytiks.session++;
			Analytiks.totalsessions++;
		}

		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			isMobile = true;

		maxwidth = Screen.width;
		maxheight = Screen.height;
		
		if(Screen.width < GUISettingss.widthLimit || isMobile) {
			maxwidth = GUISettingss.widthLimit;
			// Keeps the aspect ratio when the width is pinned to the limit. For example, if
			// widthLimit were 1000 on a 500x300 screen, maxheight = 1000*300/500 = 600 (integer
			// division).
			maxheight = GUISettingss.widthLimit * Screen.height / Screen.width;
		}
		// Centres a 200x300 chat window on the virtual canvas.
		chatwindowRect = new Rect(maxwidth/2-100, maxheight/2-150, 200, 300);
	}
	
	public virtual void Update () {

		// The flag is cleared before StopGame, so a disconnect raised elsewhere is handled exactly
		// once.
		if(disconnect) {
			disconnect = false;
			StopGame();
		}
				
		if(showchat) {
			if(Input.GetKeyDown("return") || Input.GetKeyDown("enter"))
				SendChatMsg();
		}
	
		// On Android, for one app store, Escape saves the state and then quits through
		// SavePrefs(true).
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) &&
		   GUIAbout.appStore == AppStore.Samsung) {
			StartCoroutine(Analytiks.LogEvent("Quit Game"));
			SavePrefs(true);
		}		
	}
	
	public virtual void OnGUI(){

		// When this app-store gate holds, the method returns before anything is drawn, so no menu
		// or dialog appears.
		if(GUIAbout.appStore == AppStore.QuariNix && !GUIAbout.unlocked && GUIAbout.koins < 1 && GUIAbout.expiration == "")
			return;

		maxwidth = Screen.width;
		maxheight = Screen.height;
		
		if(Screen.width < GUISettingss.widthLimit || isMobile) {
			// Scales the GUI uniformly by Screen.width/widthLimit, so a canvas widthLimit wide
			// fills the screen. The zero-angle rotation is the identity.
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3((float)Screen.width/(float)GUISettingss.widthLimit,(float)Screen.width/(float)GUISettingss.widthLimit,1));
			maxwidth = GUISettingss.widthLimit;
			maxheight = GUISettingss.widthLimit * Screen.height / Screen.width;
		}
		
		// Online bar: three 120-wide buttons at -180, -60 and +60 from the centre, together 360
		// wide and centred.
		if(GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin && gameStarted) {
			GUI.skin = skinleft;
			if(GUI.Button(new Rect(maxwidth/2-180, 0, 120, 60), LanguageManager.GetText("Chat"))) {
				showchat = !showchat;
			}
			GUI.skin = skincenter;
			if(GUI.Button (new Rect(maxwidth/2-60, 0, 120, 60), LanguageManager.GetText("Surrender"))) {
				// Only raises the flag; the confirmation dialog further down does the actual
				// surrender.
				isPlayerSurrender = true;
			}
			GUI.skin = skinright;
			if(GUI.Button (new Rect(maxwidth/2+60, 0, 120, 60), LanguageManager.GetText("Logout"))) {
				StopGame();
				Application.LoadLevel("Settings");
			}
		}

		else if(GUISettingss.selectionMode != 2) {
			//Opciones del juego
			if(Application.loadedLevelName == "Game") {
				gamebuttontitle = LanguageManager.GetText("New Game");
				// Greys out the menu until the current move is done and the engine is idle.
				// GUI.enabled is reset to true after the bar.
				GUI.enabled = ChessManager.turnComplete && GUISettingss.chessEngine.IsFinished;
			}
			else
				gamebuttontitle = LanguageManager.GetText("Game");
			
			GUI.skin = skinleft;
			if(GUI.Button (new Rect(maxwidth/2-240, 0, 120, 60), gamebuttontitle)) {
				// Outside the Game scene the button always acts. Inside it, the button acts only
				// when it is not the computer's turn and both the engine and the turn are
				// finished.
				if(Application.loadedLevelName != "Game" ||
				   (Application.loadedLevelName == "Game" && 
				 !GUISettingss.chessEngine.GameTurn.Contains("computer") && 
				 GUISettingss.chessEngine.IsFinished && ChessManager.turnComplete)) {
					GUISettingss.startNewGame = false;
					GUISettingss.gameReady = false;
					// In the Game scene the title is always "New Game", so this branch starts
					// another round of the same match and increments round.
					if(gamebuttontitle == LanguageManager.GetText("New Game")) {
						GUISettingss.startNewGame = true;
						GUISettingss.chessEngine.Restart();
						GUISettingss.playList.Clear();
						GUISettingss.auxPlayList.Clear();
						GUISettingss.sanPlayList.Clear();
						GUISettingss.sanAuxPlayList.Clear();
						GUISettingss.playTimes = new float[2];
						GUISettingss.printedList = "";
						GUISettingss.round ++;
						GUISettingss.isLoadedMatch = false;
						
					}
					else if(GUISettingss.oldPlayer1 != GUISettingss.player1 || 
					   GUISettingss.oldPlayer2 != GUISettingss.player2 ||
					   GUISettingss.oldColorPlayer1 != GUISettingss.colorPlayer1 ||
					   GUISettingss.oldColorPlayer2 != GUISettingss.colorPlayer2||
					   gamestate == "RESTART"){
						GUISettingss.isLoadedMatch = false;
						GUISettingss.startNewGame = true;
						GUISettingss.chessEngine.myColor = "";
						GUISettingss.chessEngine.isAgainstComputer = false;
						GUISettingss.chessEngine.Restart();
						// Mode 1 is two local players with white moving first. In mode 0,
						// colorSelection 0 gives the human white and the computer black; any other
						// value puts the computer on white and lets it move first.
						if(GUISettingss.selectionMode == 1) {
							GUISettingss.chessEngine.GameTurn = "white";
							GUISettingss.colorPlayer1 = "white";
							GUISettingss.colorPlayer2 = "black";
						}
						else if (GUISettingss.selectionMode == 0) {
							GUISettingss.chessEngine.isAgainstComputer = true;
							if(GUISettingss.colorSelection == 0 ) {
								GUISettingss.chessEngine.myColor = "computerBlack";
								GUISettingss.chessEngine.GameTurn = "white";
								GUISettingss.colorPlayer1 = "white";
								GUISettingss.colorPlayer2 = "black";
								GUISettingss.player2 = LanguageManager.GetText("Computer");
							}
							else {
								GUISettingss.chessEngine.GameTurn = "computerWhite";
								GUISettingss.chessEngine.myColor = "computerWhite";
								GUISettingss.colorPlayer1 = "black";
								GUISettingss.colorPlayer2 = "white";
								GUISettingss.player1 = LanguageManager.GetText("Computer");
							}
						}
						
						// The lists may be null here, so they are created before being cleared.
						if(GUISettingss.playList == null)
							GUISettingss.playList = new UnityScript.Lang.Array();
						if(GUISettingss.auxPlayList == null)
							GUISettingss.auxPlayList = new UnityScript.Lang.Array();
						if(GUISettingss.sanPlayList == null)
							GUISettingss.sanPlayList = new UnityScript.Lang.Array();
						if(GUISettingss.sanAuxPlayList == null)
							GUISettingss.sanAuxPlayList = new UnityScript.Lang.Array();
						
						GUISettingss.playList.Clear();
						GUISettingss.auxPlayList.Clear();
						GUISettingss.sanPlayList.Clear();
						GUISettingss.sanAuxPlayList.Clear();
						
						GUISettingss.playTimes = new float[2];
						GUISettingss.printedList = "";
						GUISettingss.round = 1;
					}
					
					// Settings are saved only when coming from a menu scene; false means the
					// application does not quit.
					if(Application.loadedLevelName != "Game")
						SavePrefs(false);
					Application.LoadLevel("Game");
				}
			}
			GUI.skin = skincenter;
			if(GUI.Button (new Rect(maxwidth/2-120, 0, 120, 60), LanguageManager.GetText("Settings"))) {
				// Snapshots players and colours so the Game button can later tell whether they
				// changed.
				SetOldValues();
				if(Application.loadedLevelName != "Game")
					Application.LoadLevel("Settings");
				else {
					if(!GUISettingss.chessEngine.GameTurn.Contains("computer") && 
					   ChessManager.turnComplete &&
						GUISettingss.chessEngine.IsFinished) {
						GUISettingss.isLoadedMatch = false;
						Application.LoadLevel("Settings");
						// Application.LoadLevel returns before the new scene runs, so this
						// assignment still takes effect.
						gamestate = "CONTINUE";
					}
				}
			}
			if(GUI.Button (new Rect(maxwidth/2, 0, 120, 60), LanguageManager.GetText("Instructions"))) {
				SetOldValues();
				if(Application.loadedLevelName != "Game")
					Application.LoadLevel("Instructions");
				else {
					if(!GUISettingss.chessEngine.GameTurn.Contains("computer") && 
					   ChessManager.turnComplete &&
						GUISettingss.chessEngine.IsFinished) {
						GUISettingss.isLoadedMatch = false;
						Application.LoadLevel("Instructions");
						gamestate = "CONTINUE";
					}
				}
			}
			GUI.skin = skinright;
			if(GUI.Button (new Rect(maxwidth/2+120, 0, 120, 60), LanguageManager.GetText("About"))) {
				SetOldValues();
				if(Application.loadedLevelName != "Game")
					Application.LoadLevel("About");
				else {
					if(!GUISettingss.chessEngine.GameTurn.Contains("computer") && 
					   ChessManager.turnComplete &&
						GUISettingss.chessEngine.IsFinished) {
						GUISettingss.isLoadedMatch = false;
						Application.LoadLevel("About");
						gamestate = "CONTINUE";
					}
				}
			}
			
			// A one-item SelectionGrid is drawn over the current scene's button to show it as
			// selected; its return value is ignored.
			GUI.skin = skincenter;
			if(Application.loadedLevelName == "Settings")
				GUI.SelectionGrid(new Rect(maxwidth/2-120, 0, 120, 60), 0, new string[]{LanguageManager.GetText("Settings")}, 1);
			if(Application.loadedLevelName == "Instructions")
				GUI.SelectionGrid(new Rect(maxwidth/2, 0, 120, 60), 0, new string[]{LanguageManager.GetText("Instructions")}, 1);
			GUI.skin = skinright;
			if(Application.loadedLevelName == "About")
				GUI.SelectionGrid(new Rect(maxwidth/2+120, 0, 120, 60), 0, new string[]{LanguageManager.GetText("About")}, 1);
		}
		GUI.enabled = true;
		
		if(showchat && GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin) {
			// A null skin falls back to the default skin for the chat window.
			GUI.skin = null;
			chatwindowRect = GUI.Window(0, chatwindowRect, ChatWindow, LanguageManager.GetText("Chat"));
		}
		
		// Confirms the local player's surrender. Yes ends the game with the opponent as winner and
		// tells the opponent.
		if(isPlayerSurrender && messagenabler) {
			GUI.skin = skinrest;
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Label(new Rect(maxwidth/2 - 200, maxheight/2 - 100, 400, 200), LanguageManager.GetText("MatchQuit"), MessageStyle);
			if(GUI.Button (new Rect(maxwidth/2 -100, maxheight/2 +20, 80, 60), LanguageManager.GetText("No"))) {
				isPlayerSurrender = false;
			}
			if(GUI.Button (new Rect(maxwidth/2 +20, maxheight/2 +20, 80, 60), LanguageManager.GetText("Yes"))) {
				finished = true;
				isPlayerSurrender = false;
				winner = GUIQuabetix.opponent;
				StartCoroutine(SendMsg("Send Surrender message from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent));
			}
		}
		
		// Shown when isSurrender is raised elsewhere. Yes clears the flag and play continues; No
		// ends the game and sends the surrender message.
		if(isSurrender && messagenabler) {
			GUI.skin = skinrest;
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Label(new Rect(maxwidth/2 - 200, maxheight/2 - 100, 400, 200), winner + " " + LanguageManager.GetText("PotentialWinner") + LanguageManager.GetText("WantToContinue"), MessageStyle);
			if(GUI.Button (new Rect(maxwidth/2 -100, maxheight/2 +20, 80, 60), LanguageManager.GetText("Yes"))) {
				isSurrender = false;
			}
			if(GUI.Button (new Rect(maxwidth/2 +20, maxheight/2 +20, 80, 60), LanguageManager.GetText("No"))) {
				finished = true;
				isSurrender = false;
				StartCoroutine(SendMsg("Send Surrender message from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent));
			}
		}
		
		// Yes starts the next round: it credits the winner's rounds counter and gives
		// currentplayer to the loser. Online, the two sides swap, so a user who was player1
		// becomes player2 and waits for the opponent's move.
		if(finished && !isStalemate && messagenabler) {
			GUI.skin = skinrest;
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Label(new Rect(maxwidth/2 - 200, maxheight/2 - 100, 400, 200), winner + " " + LanguageManager.GetText("IsTheWinner") + LanguageManager.GetText("WantToContinue"), MessageStyle);
			if(GUI.Button (new Rect(maxwidth/2 -100, maxheight/2 +20, 80, 60), LanguageManager.GetText("Yes"))) {
				finished = false;
				if(object.Equals(winner, GUISettingss.player1)) {
					rounds1++;
					currentplayer = 2;
				}
				else {
					rounds2++;
					currentplayer = 1;
				}
				// The following if/else is the only statement under this if, so the swap happens
				// only in mode 2.
				if(GUISettingss.selectionMode == 2)
				if(GUISettingss.player1 == GUIQuabetix.username) {
					GUISettingss.player2 = GUIQuabetix.username;
					GUISettingss.player1 = GUIQuabetix.opponent;
					GUISettingss.isMyTurn = false;
				}
				else {
					GUISettingss.player1 = GUIQuabetix.username;
					GUISettingss.player2 = GUIQuabetix.opponent;
					GUISettingss.isMyTurn = true;
				}
					
				GUISettingss.startNewGame = true;
				gamestate = "RESTART";
				GUISettingss.chessEngine.Restart();
				GUISettingss.playTimes = new float[2];
				
				GUISettingss.auxPlayList.Clear();
				GUISettingss.playList.Clear();
				GUISettingss.sanPlayList.Clear();
				GUISettingss.sanAuxPlayList.Clear();
				
				GUISettingss.round ++;
				
				// Reloading the current scene runs Start again, which resets the dialog flags.
				Application.LoadLevel(Application.loadedLevelName);
			}
			// No keeps finished set but hides the dialogs, logs out when online, resets round to 1
			// and returns to Settings.
			if(GUI.Button (new Rect(maxwidth/2 +20, maxheight/2 +20, 80, 60), LanguageManager.GetText("No"))) {
				finished = true;
				messagenabler = false;
				if(GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin)
					StopGame();
				
				GUISettingss.chessEngine.Restart();
				GUISettingss.playTimes = new float[2];
				
				GUISettingss.auxPlayList.Clear();
				GUISettingss.playList.Clear();
				GUISettingss.sanPlayList.Clear();
				GUISettingss.sanAuxPlayList.Clear();
				GUISettingss.round = 1;
				Application.LoadLevel("Settings");
			}
		}
		// Same flow as the win dialog, except that no rounds counter changes and isStalemate is
		// cleared.
		if(finished && isStalemate && messagenabler) {
			GUI.skin = skinrest;
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Box(new Rect(maxwidth/2-300, maxheight/2-150, 600, 300), "");
			GUI.Label(new Rect(maxwidth/2 - 200, maxheight/2 - 100, 400, 200), LanguageManager.GetText("DrawFinish") + LanguageManager.GetText("WantToContinue"), MessageStyle);
			if(GUI.Button (new Rect(maxwidth/2 -100, maxheight/2 +20, 80, 60), LanguageManager.GetText("Yes"))) {
				finished = false;
				isStalemate = false;
				
				if(GUISettingss.selectionMode == 2)
				if(GUISettingss.player1 == GUIQuabetix.username) {
					GUISettingss.player2 = GUIQuabetix.username;
					GUISettingss.player1 = GUIQuabetix.opponent;
					GUISettingss.isMyTurn = false;
				}
				else {
					GUISettingss.player1 = GUIQuabetix.username;
					GUISettingss.player2 = GUIQuabetix.opponent;
					GUISettingss.isMyTurn = true;
				}
					
				GUISettingss.startNewGame = true;
				gamestate = "RESTART";
				GUISettingss.chessEngine.Restart();
				GUISettingss.playTimes = new float[2];
				
				GUISettingss.auxPlayList.Clear();
				GUISettingss.playList.Clear();
				GUISettingss.sanPlayList.Clear();
				GUISettingss.sanAuxPlayList.Clear();
				
				GUISettingss.round ++;
				
				Application.LoadLevel(Application.loadedLevelName);
			}
			if(GUI.Button (new Rect(maxwidth/2 +20, maxheight/2 +20, 80, 60), LanguageManager.GetText("No"))) {
				finished = true;
				isStalemate = false;
				messagenabler = false;
				
				if(GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin)
					StopGame();
				
				GUISettingss.chessEngine.Restart();
				GUISettingss.playTimes = new float[2];
				
				GUISettingss.auxPlayList.Clear();
				GUISettingss.playList.Clear();
				GUISettingss.sanPlayList.Clear();
				GUISettingss.sanAuxPlayList.Clear();
				GUISettingss.round = 1;
				Application.LoadLevel("Settings");
			}
		}
	}
	
	/// <summary>
	/// Draws the chat window: a small close button, the log, an input field and Send. Send is
	/// evaluated before the empty-text test, so the button is always drawn.
	/// </summary>
	public virtual void ChatWindow (int windowID) {
		if(GUI.Button (new Rect(5, 5, 10, 10), "")) {
			showchat = false;
		}
		GUI.Label(new Rect(5, 20, chatwindowRect.width - 10, chatwindowRect.height - 90), chatLog, chatStyle);
		GUI.skin = skinalone;
		myText =  GUI.TextField (new Rect(5, chatwindowRect.height - 65, chatwindowRect.width - 90, 60), myText);
		if (GUI.Button (new Rect (chatwindowRect.width - 85, chatwindowRect.height - 65, 80, 60), LanguageManager.GetText("Send")) && myText != "") {
			SendChatMsg();
		}
		GUI.skin = null;
		// Makes the whole window draggable.
		GUI.DragWindow();
		// On mouse release the window is recentred if its centre has left an area half a window
		// beyond each screen edge. With a 200-wide window and maxwidth 800 the centre must stay
		// within -100..900, so x=850 (centre 950) snaps back to x=300.
		if(Input.GetMouseButtonUp(0)) {
			if (!new Rect(0 - chatwindowRect.width * 0.5f, 0 - chatwindowRect.height * 0.5f, maxwidth + chatwindowRect.width, maxheight + chatwindowRect.height).Contains (new Vector2(chatwindowRect.x + chatwindowRect.width * 0.5f, chatwindowRect.y + chatwindowRect.height * 0.5f)))
				chatwindowRect = new Rect(maxwidth * 0.5f - 100, maxheight * 0.5f - 150, 200, 300);
		}
	}

	/// <summary>
	/// Posts the message, then appends it locally with the username padded or cut to 8 characters
	/// ("ana" becomes "ana     ", "alexandrina" becomes "alexandr"), and clears the input.
	/// </summary>
	public virtual void SendChatMsg() {
		StartCoroutine(SendMsg("Send Message from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent + " :" + myText));
		chatLog += "\n" + (GUIQuabetix.username + "        ").Substring(0, 8) + ": " + myText;
		myText = "";
	}
	
	/// <summary>
	/// Posts one line to the chat server's aroom.php with the user's id, status-prefixed name and
	/// last id. A failure is only printed and is not retried.
	/// </summary>
	public virtual IEnumerator SendMsg(string msg) {
		WWWForm form = new WWWForm();
		form.AddField( "ajx_user", GUIQuabetix.userid );
		form.AddField( "ajx_name", GUIQuabetix.status + GUIQuabetix.username);
		form.AddField( "ajx_last", GUIQuabetix.lastID);
		form.AddField( "ajx_zone", 0 );
		form.AddField( "rnd", 36843314 );
		form.AddField( "ajx_line", msg );
		form.AddField( "ajx_lbiu", "000" );
		form.AddField( "ajx_lclr", 0 );
		WWW hs_send = new WWW(GUIQuabetix.servername + "aroom.php", form);		
		yield return hs_send;
		if(!string.IsNullOrEmpty(hs_send.error))
			print("Error: " + hs_send.error);
	}

	/// <summary>
	/// Tells the opponent, clears the invitations and starts logout. selectionMode drops to 0 at
	/// once, so the next OnGUI shows the local menu before logout completes.
	/// </summary>
	public virtual void StopGame() {
		StartCoroutine(SendMsg("Stop Game from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent));
		GUIQuabetix.invited = "";
		GUIQuabetix.invitedby = "";
		StartCoroutine(Logout());
		showchat = false;
		GUISettingss.selectionMode = 0;
	}

	/// <summary>
	/// Whether or not the request fails, the user ends up logged out and GUISettingss.disabled is
	/// cleared once it returns.
	/// </summary>
	public virtual IEnumerator Logout() {
		WWW hs_out = new WWW(GUIQuabetix.servername + "logout.php?name="+GUIQuabetix.userid);
		yield return hs_out;
		if(!string.IsNullOrEmpty(hs_out.error))
			print("Error: " + hs_out.error);
		GUISettingss.disabled = false;
		GUIQuabetix.loggedin = false;
	}

	public virtual void SetOldValues() {
		GUISettingss.oldPlayer1 = GUISettingss.player1;
		GUISettingss.oldPlayer2 = GUISettingss.player2;
		GUISettingss.tempPlayer = GUISettingss.player1;
		GUISettingss.prevLevel = GUISettingss.selectionLevel;
		GUISettingss.oldColorPlayer1 = GUISettingss.colorPlayer1;
		GUISettingss.oldColorPlayer2 = GUISettingss.colorPlayer2;
	}

	// The application is already quitting, so the save does not quit again.
	public virtual void OnApplicationQuit() {
		StartCoroutine(Analytiks.LogEvent("Quit Game"));
		SavePrefs(false);
	}

	/// <summary>
	/// First serializes the engine and lists into GUISettingss string fields, then writes
	/// everything to PlayerPrefs. Save runs before Quit so the values are on disk when the
	/// application exits.
	/// </summary>
	public virtual void SavePrefs(bool quitting) {
		GUISettingss.chessBoardState = GUISettingss.chessEngine.GetStateAsString();
		GUISettingss.chessPlayList = GetPlaylistAsString();
		GUISettingss.chessSANPlayList = GetSanPlaylistAsString();
		
		// Stored as "first-second"; for example 12.5 and 30 become "12.5-30".
		GUISettingss.chessPlayerTimes = GUISettingss.playTimes[0].ToString() + "-" + GUISettingss.playTimes[1].ToString();
		GUISettingss.chessPassant = GUISettingss.chessEngine.passantSquare.ToString();
		GUISettingss.chessTurn = GUISettingss.chessEngine.GameTurn;
		GUISettingss.chessAgainstComputer = GUISettingss.chessEngine.isAgainstComputer.ToString();
		GUISettingss.chessCheck = GUISettingss.chessEngine.InCheck.ToString();
		
		
		
		PlayerPrefs.SetString("BoardState", GUISettingss.chessBoardState);
		PlayerPrefs.SetString("PlayList", GUISettingss.chessPlayList);
		PlayerPrefs.SetString("SANPlayList", GUISettingss.chessSANPlayList);
		PlayerPrefs.SetString("PlayerTimes", GUISettingss.chessPlayerTimes);
		PlayerPrefs.SetString("Passant", GUISettingss.chessPassant);
		PlayerPrefs.SetString("Turn", GUISettingss.chessTurn);
		PlayerPrefs.SetString("AgainstComputer", GUISettingss.chessAgainstComputer);
		PlayerPrefs.SetString("Check", GUISettingss.chessCheck);
		PlayerPrefs.SetInt("SelectionMode", GUISettingss.selectionMode);
		PlayerPrefs.SetInt("SelectionSet", GUISettingss.selectionSet);
		PlayerPrefs.SetInt("SelectionBoard", GUISettingss.selectionBoard);
		PlayerPrefs.SetInt("SelectionLevel", GUISettingss.selectionLevel);
		PlayerPrefs.SetString("Player1", GUISettingss.player1);
		PlayerPrefs.SetString("Player2", GUISettingss.player2);
		PlayerPrefs.SetString("Username", GUIQuabetix.username);
		// The password typed in Settings is not written to disk.
		PlayerPrefs.SetFloat("VolumeFX", GUISettingss.volumeFX);
		PlayerPrefs.SetFloat("VolumeBG", GUISettingss.volumeBG);
		// PlayerPrefs has no bool type, so flags are stored as 1 or 0.
		PlayerPrefs.SetInt("FasterRender", GUISettingss.fasterRender? 1 : 0);
		PlayerPrefs.SetInt("UseDragDrop", GUISettingss.useDragDrop? 1 : 0);
		PlayerPrefs.SetInt("Round", GUISettingss.round);
		PlayerPrefs.SetInt("PieceColor", GUISettingss.colorSelection);
		PlayerPrefs.SetInt("Language", GUISettingss.defaultLanguage);
		PlayerPrefs.Save();
		if(quitting)
			Application.Quit();
	}

	/// <summary>
	/// Joins the moves with commas and no trailing comma, for example two moves "e2e4" and "e7e5"
	/// become "e2e4,e7e5". An empty list gives an empty string.
	/// </summary>
	public virtual string GetPlaylistAsString() {
		string list = "";
		for(int i = 0; i < GUISettingss.playList.length; i++) {
			list += GUISettingss.playList[i];
			if(i != GUISettingss.playList.length - 1)
				list += ",";
		}
		return list;
	}

	/// <summary>
	/// Same join as GetPlaylistAsString, applied to the SAN move list.
	/// </summary>
	public virtual string GetSanPlaylistAsString() {
		string list = "";
		for(int i = 0; i < GUISettingss.sanPlayList.length; i++) {
			list += GUISettingss.sanPlayList[i];
			if(i != GUISettingss.sanPlayList.length - 1)
				list += ",";
			}
		return list;
	}
}
