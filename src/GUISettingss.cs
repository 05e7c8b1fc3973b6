/*
 * Draws the settings screen with Unity's immediate-mode GUI and keeps, in static fields, the
 * game-wide settings and match state that other scripts read and write. OnGUI scales the layout
 * when the screen is narrow or mobile. It then draws the set and board buttons, a play-mode column
 * (practice, match, online), toggles, volume sliders, a panel for the chosen mode and a row of
 * language flags. When a match is being loaded, LoadFileList lists the files, a click calls
 * GetGameList for that file's games, and a further click calls ReadFromFile, which restarts the
 * engine, replays the stored moves and opens the Game scene. A language change starts
 * LanguageManager.LoadLanguage and then DelayedPlayer, which swaps default player names for the
 * new language's text.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GUISettingss : MonoBehaviour {
	
	// Static Variables
	[System.NonSerialized]
	public static bool startNewGame = true;
	
	/// <summary>
	/// Music volume; its slider in OnGUI runs from 0 to 2, twice the range of volumeFX.
	/// </summary>
	[System.NonSerialized]
	public static float volumeBG = 1f;
	/// <summary>
	/// Sound-effect volume, set by a slider from 0 to 1.
	/// </summary>
	[System.NonSerialized]
	public static float volumeFX = 1f;
	/// <summary>
	/// In practice mode this is rebuilt from tempPlayer or the "Computer" text on every GUI event,
	/// and ReadFromFile overwrites it with the name stored with a loaded game.
	/// </summary>
	[System.NonSerialized]
	public static string player1 = "Player 1";
	[System.NonSerialized]
	public static string oldPlayer1 = "Player 1";
	[System.NonSerialized]
	public static string player2 = "Player 2";
	[System.NonSerialized]
	public static string oldPlayer2 = "Player 2";
	/// <summary>
	/// The one name typed in practice mode; OnGUI copies it into player1 or player2 depending on
	/// colorSelection.
	/// </summary>
	[System.NonSerialized]
	public static string tempPlayer = string.Empty;
	
	/// <summary>
	/// OnGUI sets this pair to "white" and "black" whenever the mode is practice or match; in
	/// online mode it is left as other code set it.
	/// </summary>
	[System.NonSerialized]
	public static string colorPlayer1 = string.Empty;
	[System.NonSerialized]
	public static string oldColorPlayer1 = string.Empty;
	[System.NonSerialized]
	public static string colorPlayer2 = string.Empty;
	[System.NonSerialized]
	public static string oldColorPlayer2 = string.Empty;
	
	[System.NonSerialized]
	public static int myturn = 1;
	[System.NonSerialized]
	public static bool isMyTurn = true;
	
	/// <summary>
	/// Layout width in GUI units; narrower screens are drawn at this width and scaled down to fit.
	/// </summary>
	[System.NonSerialized]
	public static int widthLimit = 1280;
	
	/// <summary>
	/// ReadFromFile uses this without a null check, so it has to be assigned before a stored game
	/// is picked.
	/// </summary>
	[System.NonSerialized]
	public static ChessClassicEngine chessEngine;
	
	[System.NonSerialized]
	public static bool useDragDrop;
	
	/// <summary>
	/// If true, the game knows that a game is loaded from a match, not a simple game.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is loaded match; otherwise, <c>false</c>.
	/// </value>
	[System.NonSerialized]
	public static bool isLoadedMatch;
	
	/// <summary>
	/// This array holds all the plays made by the players, instances of Chess!Set.
	/// </summary>
	/// <value>
	/// Instances of Chess!Set class.
	/// </value>
	[System.NonSerialized]
	public static UnityScript.Lang.Array playList;
	/// <summary>
	/// ReadFromFile clears this and sanAuxPlayList on both paths, so both must already exist when a
	/// game is loaded.
	/// </summary>
	[System.NonSerialized]
	public static UnityScript.Lang.Array auxPlayList;
		
	/// <summary>
	/// This array holds all the plays made by the players, but shown in Standard Algebraic Notation (SAN).
	/// </summary>
	/// <value>
	/// Strings representing the moves in SAN.
	/// </value>
	[System.NonSerialized]
	public static UnityScript.Lang.Array sanPlayList;
	[System.NonSerialized]
	public static UnityScript.Lang.Array sanAuxPlayList;
	
	/// <summary>
	/// This string has all the plays in PGN.
	/// </summary>
	/// <value>
	/// String with the game in PGN.
	/// </value>
	[System.NonSerialized]
	public static string printedList;
	
	/// <summary>
	/// This array holds the play time of each player.
	/// </summary>
	/// <value>
	/// The play times.
	/// </value>
	[System.NonSerialized]
	public static float[] playTimes;
	
	/// <summary>
	/// If true, the game is ready to show the GUI.
	/// </summary>
	/// <value>
	/// <c>true</c> if the game is ready; otherwise, <c>false</c>.
	/// </value>
	[System.NonSerialized]
	public static bool gameReady;
	
	[System.NonSerialized]
	public static GameObject replayPiece;
	[System.NonSerialized]
	public static GameObject replayCastlePiece;
	
	/// <summary>
	/// Taken from the loaded storage on success and reset to 1 when loading fails.
	/// </summary>
	[System.NonSerialized]
	public static int round;
	
	/// <summary>
	/// In match mode this chooses between name entry (false) and the saved-game browser (true); the
	/// two match buttons set it and ReadFromFile clears it.
	/// </summary>
	[System.NonSerialized]
	public static bool isLoading;
	[System.NonSerialized]
	public static bool isSaving;
	
	/// <summary>
	/// Bound to the "Faster Render" toggle in OnGUI.
	/// </summary>
	[System.NonSerialized]
	public static bool fasterRender;
	
	// The markers the engine puts in a move's field 5: kPiece for a promotion (GameMonitor also reads them as castling marks).
	[System.NonSerialized]
	public static string kPiece = "K";
	[System.NonSerialized]
	public static string qPiece = "Q";
	
	/// <summary>
	/// skintop, skinmiddle and skinbottom style the first, inner and last cells of each stacked
	/// selection column, so separate grids read as one list.
	/// </summary>
	public GUISkin skintop;
	public GUISkin skinmiddle;
	public GUISkin skinbottom;
	public GUISkin skinrest;
	public GUISkin skinleft;
	public GUISkin skincenter;
	public GUISkin skinright;
	public GUISkin skingui;
	/// <summary>
	/// Used for the scroll area of the game list once it holds more than 100 games.
	/// </summary>
	public GUISkin skinrestFixed;
	/// <summary>
	/// Drawn as an empty label or box behind the lists to give them a backdrop.
	/// </summary>
	public GUISkin skinImage;
	public GUISkin skinOnlineList;
	/// <summary>
	/// Skin for the text-less buttons placed over the match cells and the friend list, and for the
	/// friend status column.
	/// </summary>
	public GUISkin skinOnlineStatus;
	
	// Local variables
	private int loadStage;
	/// <summary>
	/// Created on first use by GetGameList or ReadFromFile and kept for later calls.
	/// </summary>
	private PlayStorage storage;
	/// <summary>
	/// File chosen at load stage 0; passed to LoadGameList and then to LoadGameState.
	/// </summary>
	private string nameOfFile;
	private string nameOfGame;
	/// <summary>
	/// Zero-based position of the chosen game in gameList, passed with its name to LoadGameState.
	/// </summary>
	private int nameIndex;
	
	/// <summary>
	/// Null until the file list is first drawn; LoadFileList swaps a null result for an empty array
	/// so the drawing loop can always run.
	/// </summary>
	private string[] fileList;
	private string[] gameList;
	private int bNum;
	
	private Vector2 gameScrollPos;
	private Vector2 fileScrollPos;
	/// <summary>
	/// Scroll content heights at 40 units per row; 12 files give 480 for the file list.
	/// </summary>
	private float labelLowerLimit;
	private float labelLowerLimit2;
	
	/// <summary>
	/// 0 puts the typed name on player1 and the computer on player2; 1 swaps them.
	/// </summary>
	[System.NonSerialized]
	public static int colorSelection;
	/// <summary>
	/// Difficulty from 0 to 3, built from three stacked grids of one, two and one cells.
	/// </summary>
	[System.NonSerialized]
	public static int selectionLevel;
	/// <summary>
	/// 0 practice, 1 match, 2 online; read by Start and set by the mode column in OnGUI.
	/// </summary>
	[System.NonSerialized]
	public static int selectionMode;
	[System.NonSerialized]
	public static int selectionSet;
	[System.NonSerialized]
	public static int selectionBoard;
	public int prevGame;
	/// <summary>
	/// Copy of selectionMode taken before the mode column is drawn, so the mode panels can tell
	/// that the mode changed on this event.
	/// </summary>
	public int prevMode;
	[System.NonSerialized]
	public static int prevLevel;
	/// <summary>
	/// Greys out the mode column and the login controls while true.
	/// </summary>
	[System.NonSerialized]
	public static bool disabled;
	[System.NonSerialized]
	public static bool startLoadedGame;
	
	[System.NonSerialized]
	public static bool onlinemode;
	[System.NonSerialized]
	public static bool netbook;
	[System.NonSerialized]
	public static bool lite;
	
	[System.NonSerialized]
	public static bool chessLoadedGame;
	[System.NonSerialized]
	public static string chessBoardState;
	[System.NonSerialized]
	public static string chessPlayList;
	[System.NonSerialized]
	public static string chessSANPlayList;
	[System.NonSerialized]
	public static string chessPlayerTimes;
	[System.NonSerialized]
	public static string chessTurn;
	[System.NonSerialized]
	public static string chessAgainstComputer;
	[System.NonSerialized]
	public static string chessCheck;
	[System.NonSerialized]
	public static string chessPassant;
	
	
	
	/// <summary>
	/// Time of the last click on the friend list, used to detect a double click within 0.4 seconds.
	/// </summary>
	private float lastClick;
	/// <summary>
	/// -1 none, 0 New Match, 1 Load Match; it only picks which match cell is highlighted and is
	/// reset to -1 in practice and online modes.
	/// </summary>
	private int matchmode = -1;
	
	/// <summary>
	/// Shown as a 400 by 400 preview at the left of the screen.
	/// </summary>
	public RenderTexture rendTexture;
	
	[System.NonSerialized]
	public static int defaultLanguage;
	
	// The languages version list
	[System.NonSerialized]
	public static string langsVersions;
	
	
	/// <summary>
	/// One skin per flag; OnGUI reads indexes 0 to 11, so the array needs at least 12 entries.
	/// </summary>
	public GUISkin[] skinFlags;
	
	private int prevLang;
	
	/// <summary>
	/// Size of the GUI area in layout units; equals the screen size unless OnGUI scales the GUI.
	/// </summary>
	private int maxwidth;
	private int maxheight;
	
	[System.NonSerialized]
	public static bool isTabLoading;
	
	private bool isMobile;
	
	/// <summary>
	/// Vertical offset added to the position of most controls.
	/// </summary>
	private int offY = 40;
	
	public void Start()
	{
		gameScrollPos = Vector2.zero;
		fileScrollPos = Vector2.zero;
		loadStage = 0;
		GUINavegation.gameStarted = false;
		isLoadedMatch = false;
		matchmode = -1;
		
		// Returning to this screen in match mode highlights New Match.
		if (selectionMode == 1) matchmode = 0;
		
		
		// Check ifplatform is mobile
		if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.Android))
		{
			// On mobile, OnGUI always uses the scaled layout, whatever the screen width.
			isMobile = true;	
		}
		
		// Assign the current lenguage to prevLang
		prevLang = defaultLanguage;
	}
	
	/// <summary>
	/// Unity calls this once per GUI event, several times a frame, so each assignment from a
	/// control takes effect on the event that carries the click.
	/// </summary>
	public void OnGUI()
	{
		maxwidth = Screen.width;
		maxheight = Screen.height;
		if ( Screen.width < widthLimit || isMobile)
		{
			// Scales every control by Screen.width / widthLimit and lays out in 1280-wide units; a
			// 960 by 540 screen gives a scale of 0.75, maxwidth 1280 and maxheight 1280*540/960 =
			// 720.
			GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.AngleAxis( 0f, new Vector3(0,1f,0) ), new Vector3(Screen.width*1f/widthLimit, Screen.width*1f/widthLimit, 1.0f));
			maxwidth = widthLimit;
			maxheight = widthLimit * Screen.height / Screen.width;
		}
		
		// Leaving online mode while still logged in starts a logout.
		if (selectionMode != 2 && GUIQuabetix.loggedin) StartCoroutine (((GUIQuabetix)GetComponent(typeof(GUIQuabetix))).Logout ());
		
		GUI.skin = skinrest;
		
		GUI.DrawTexture(new Rect((maxwidth*.5f)-640, (maxheight*.5f)-220+offY, 400, 400),rendTexture,ScaleMode.StretchToFill,false,0); 
		if (GUI.Button(new Rect((maxwidth*.5f)-565, (maxheight*.5f)-160+offY, 120, 60),LanguageManager.GetText("Gameset")))
		{
			// Both buttons cycle their value through 0 to 5, so a press at 5 wraps to 0.
			selectionSet++;
			if (selectionSet > 5) selectionSet = 0;
		}
		if (GUI.Button(new Rect((maxwidth*.5f)-435, (maxheight*.5f)-160+offY, 120, 60),LanguageManager.GetText("Board")))
		{
			selectionBoard++;
			if (selectionBoard > 5) selectionBoard = 0;
		}
		
		prevMode = selectionMode;
		
		if (disabled) GUI.enabled = false;
		
		GUI.skin = skinrest;
		GUI.Label(new Rect((maxwidth*.5f)+140, (maxheight*.5f)-200+offY, 160, 40), LanguageManager.GetText("SettingsPlayMode"));
		
		//0 Local Practice Game
		GUI.skin = skintop;
		// Clicking this single cell returns 0; otherwise the current value comes back unchanged,
		// even when it lies outside the grid.
		selectionMode = GUI.SelectionGrid (new Rect ((maxwidth*.5f)+140, (maxheight*.5f)-160+offY, 160, 60), selectionMode, new string[] {LanguageManager.GetText("SettingsPractice")}, 1);
	
		GUI.skin = skinOnlineStatus;
		// Two text-less buttons sit over the two match cells; each switches to match mode, one for
		// a new match and one for loading, which also returns the browser to the file list.
		if (GUI.Button (new Rect ((maxwidth*.5f)+140, (maxheight*.5f)-100+offY, 160, 60), ""))
		{
			selectionMode = 1;
			isLoading = false;
			matchmode = 0;
		}
		if (GUI.Button (new Rect ((maxwidth*.5f)+140, (maxheight*.5f)-40+offY, 160, 60), ""))
		{
			selectionMode = 1;
			loadStage = 0;
			isLoading = true;
			matchmode = 1;
		}
		GUI.skin = skinmiddle;
		// The highlight follows matchmode, which the buttons above set for the cell that was
		// clicked.
		matchmode = GUI.SelectionGrid(new Rect((maxwidth*.5f)+140, (maxheight*.5f)-100+offY, 160, 120), matchmode, new string[] {
					LanguageManager.GetText("New Match"), 
					LanguageManager.GetText("Load Match")
					}, 1);
		
		GUI.skin = skinbottom;
		// Offsetting the value lets separate grids act as one list: with selectionMode 0 the grid
		// gets -2, returns -2 and 2 + (-2) keeps 0; a click returns 0 and gives 2.
		selectionMode = 2 + GUI.SelectionGrid (new Rect ((maxwidth*.5f)+140, (maxheight*.5f)+20+offY, 160, 60), selectionMode-2, new string[] {LanguageManager.GetText("SettingsOnline")}, 1);
		
		if (disabled) GUI.enabled = true;
		GUI.skin = skinrest;
		
		fasterRender = GUI.Toggle(new Rect((maxwidth*.5f)+380, (maxheight*.5f)-200+offY, 400, 60), fasterRender, LanguageManager.GetText("Faster Render"));
		useDragDrop = GUI.Toggle(new Rect((maxwidth*.5f)+380, (maxheight*.5f)-120+offY, 400, 60), useDragDrop, LanguageManager.GetText("Drag and Drop"));
		
		GUI.Label (new Rect ((maxwidth*.5f)+380, (maxheight*.5f)-40+offY, 200, 40), LanguageManager.GetText("Sounds Volume"));
		volumeFX = GUI.HorizontalSlider (new Rect ((maxwidth*.5f)+380, (maxheight*.5f)+0+offY, 180, 40), volumeFX, 0.0f, 1.0f);
		GUI.Label (new Rect ((maxwidth*.5f)+380, (maxheight*.5f)+40+offY, 200, 40), LanguageManager.GetText("Music Volume"));
		volumeBG = GUI.HorizontalSlider (new Rect ((maxwidth*.5f)+380, (maxheight*.5f)+80+offY, 180, 40), volumeBG, 0.0f, 2.0f);
		
		
		
		// Practice and match games always give player1 white and player2 black.
		if (selectionMode < 2)
		{
			colorPlayer1 = "white";
			colorPlayer2 = "black";
		}
		
		GUI.skin = skinrest;
		if (selectionMode == 0)
		{
			matchmode = -1;
						
			// Switching into practice mode sets the navigation state to "RESTART".
			if (selectionMode != prevMode) GUINavegation.gamestate = "RESTART";
			
			// A name left as "Computer" or empty is replaced by the default player name, so the
			// field never starts out as the computer's name.
			if (tempPlayer == LanguageManager.GetText("Computer") || tempPlayer == string.Empty) tempPlayer = 	LanguageManager.GetText("Player 1");
			GUI.Label (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-200+offY, 200, 40), LanguageManager.GetText("SettingsPlayers"));
			tempPlayer = GUI.TextField (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-160+offY, 120, 60), tempPlayer);
			
			GUI.Label (new Rect ((maxwidth*.5f)-230, (maxheight*.5f)-83+offY, 200, 40), LanguageManager.GetText("Computer"));
			GUI.skin = skintop;
			colorSelection = GUI.SelectionGrid (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-40+offY, 120, 60), colorSelection, new string[] {LanguageManager.GetText("Light")}, 1);
			GUI.skin = skinbottom;
			// Same offset pattern as the mode column: value 0 passes -1 and stays 0, a click on
			// Dark gives 1.
			colorSelection = 1+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)+20+offY, 120, 60), colorSelection-1, new string[] {LanguageManager.GetText("Dark")}, 1);
			
			GUI.Label (new Rect ((maxwidth*.5f)-110, (maxheight*.5f)-200+offY, 200, 40), LanguageManager.GetText("Game Difficulty"));
			GUI.skin = skintop;
			selectionLevel = GUI.SelectionGrid (new Rect ((maxwidth*.5f)-110, (maxheight*.5f)-160+offY, 160, 60), selectionLevel, new string[] {LanguageManager.GetText("Beginner")}, 1);
			GUI.skin = skinmiddle;
			selectionLevel = 1+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-110, (maxheight*.5f)-100+offY, 160, 120), selectionLevel-1, new string[] {LanguageManager.GetText("Intermediate"), LanguageManager.GetText("Advanced")}, 1);
			GUI.skin = skinbottom;
			selectionLevel = 3+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-110, (maxheight*.5f)+20+offY, 160, 60), selectionLevel-3, new string[] {LanguageManager.GetText("Expert")}, 1);
			
			GUI.skin = skinrest;
			// With colorSelection 0 and "Ann" typed, player1 is "Ann" and player2 is the computer;
			// with 1 they swap.
			if (colorSelection == 0) { player2 = LanguageManager.GetText("Computer"); player1 = tempPlayer; }
			else { player2 = tempPlayer; player1 = LanguageManager.GetText("Computer"); }
			
			
			
			
		}
		// The else below belongs to the inner if, so the load browser is shown only in match mode
		// with isLoading true.
		if (selectionMode == 1)
		if (!isLoading)
		{
			if (selectionMode != prevMode) GUINavegation.gamestate = "RESTART";
			
			GUI.Label (new Rect ((maxwidth*.5f)-200, (maxheight*.5f)-200+offY, 200, 40), LanguageManager.GetText("SettingsPlayers"));
			// Resets names left as "Computer", empty, or (for player2) the literal "Player 1" to
			// the default names before the fields are drawn.
			if (player1 == LanguageManager.GetText("Computer") || player1 == string.Empty) player1 = LanguageManager.GetText("Player 1");
			if (player2 == LanguageManager.GetText("Computer") || player2 == "Player 1" || player2 == string.Empty) player2 = LanguageManager.GetText("Player 2");
			player1 = GUI.TextField (new Rect ((maxwidth*.5f)-200, (maxheight*.5f)-160+offY, 200, 60), player1);
			player2 = GUI.TextField (new Rect ((maxwidth*.5f)-200, (maxheight*.5f)-80+offY, 200, 60), player2);
			
		}
		else
		{
			// Stage 0 lists files and stage 1 lists the games inside nameOfFile.
			if (loadStage == 0)
			{
				GUI.skin = skinrest;
				GUI.Label (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-200+offY, 160, 40), LanguageManager.GetText("Famous Players"));
				
				// The file list is read once and kept for later frames.
				if (fileList == null) LoadFileList();
				
				GUI.skin = skinImage;
				GUI.Label (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-160+offY, 300, 270), "");
				GUI.skin = skinrest;
				fileScrollPos = GUI.BeginScrollView (new Rect((maxwidth*.5f)-250, (maxheight*.5f)-140+offY, 280, 230), fileScrollPos, new Rect (0,0, 250, labelLowerLimit));
				GUI.skin = skinOnlineList;
				// Each file is a 40-unit-high button, so the third file sits at y 80 inside the
				// scroll view.
				for (bNum = 0; bNum < fileList.Length; bNum++)
				if (GUI.Button (new Rect (20, 40*bNum, 240, 40), fileList[bNum]))
				{
					nameOfFile = fileList[bNum];
					// The stage moves to 1 before GetGameList runs, because GetGameList sets it
					// back to 0 if the file cannot be read.
					loadStage = 1;
					GetGameList();
				}
				GUI.EndScrollView ();
			}
			else
			{
				GUI.skin = skinrest;
				GUI.Label (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-200+offY, 160, 40), nameOfFile);
				
				GUI.skin = skinImage;
				GUI.Label (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-160+offY, 300, 270), "");
				
				
				if (gameList.Length > 100) GUI.skin = skinrestFixed;
				else GUI.skin = skinrest;
				gameScrollPos = GUI.BeginScrollView (new Rect((maxwidth*.5f)-250, (maxheight*.5f)-140+offY, 280, 230), gameScrollPos, new Rect (0,0, 250, labelLowerLimit2));
				GUI.skin = skinOnlineList;
				// Labels count from 1 while nameIndex counts from 0, so the button shown as "1 -
				// ..." passes index 0.
				for (bNum = 0; bNum < gameList.Length; bNum++)
				if (GUI.Button (new Rect (20, 40*bNum, 240, 40), (bNum+1) + " - " + gameList[bNum]))
				{
					nameOfGame = gameList[bNum];
					nameIndex = bNum;
					ReadFromFile ();
				}
				GUI.EndScrollView ();
			}
		}	
		if (selectionMode == 2)
		{
			matchmode = -1;
			
			GUI.skin = skinrest;
			// The alignment is changed on the shared skin for the error label and restored at
			// once, so later labels stay left-aligned.
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			GUI.Label(new Rect((maxwidth*.5f)-400, (maxheight*.5f)+240+offY, 800, 200),GUIQuabetix.errorstring);
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			
			if (!GUIQuabetix.loggedin)
			{
				if (disabled) GUI.enabled = false;
				GUI.Label (new Rect ((maxwidth*.5f)-200, (maxheight*.5f)-200+offY, 200, 40), LanguageManager.GetText("SettingsUsernamePassword"));
				// The name and password fields stay disabled unless GUIAbout.unlocked is true.
				if (!GUIAbout.unlocked) GUI.enabled = false;
				GUIQuabetix.username = GUI.TextField(new Rect((maxwidth*.5f)-200, (maxheight*.5f)-160+offY, 200, 60),GUIQuabetix.username);
				GUIQuabetix.password = GUI.PasswordField(new Rect((maxwidth*.5f)-200, (maxheight*.5f)-80+offY, 200, 60),GUIQuabetix.password,'*');
				if (!GUIAbout.unlocked) GUI.enabled = true;
				
				if (disabled) GUI.enabled = false;
				// Until GUIQuabetix.allTests is true the button runs TestAndLogin; after that it
				// runs Login.
				if (!GUIQuabetix.allTests)
				{
					if (GUI.Button(new Rect((maxwidth*.5f)-200, (maxheight*.5f)+0+offY, 200, 60),LanguageManager.GetText("SettingsCheckLogin"))) StartCoroutine(GUIQuabetix.instance.TestAndLogin());
				}
				else
				{
					if (GUI.Button(new Rect((maxwidth*.5f)-200, (maxheight*.5f)+0+offY, 200, 60),LanguageManager.GetText("SettingsLogin"))) StartCoroutine(GUIQuabetix.instance.Login());
				}
				if (disabled) GUI.enabled = true;
				
				// The register button is drawn only when GUIAbout.unlocked is true.
				if (GUIAbout.unlocked)
				if (GUI.Button(new Rect((maxwidth*.5f)-200, (maxheight*.5f)+80+offY, 200, 60),LanguageManager.GetText("SettingsRegister"))) Application.OpenURL("http://www.chessvendor.example/Forums/Register.html");
			}
			else
			{
				// With no invitation sent or received, the friend list is shown; otherwise the
				// invitation panel takes its place.
				if (GUIQuabetix.invitedby == string.Empty && GUIQuabetix.invited == string.Empty)
				{
					GUI.Label (new Rect ((maxwidth*.5f)-250, (maxheight*.5f)-200+offY, 200, 40), LanguageManager.GetText("SettingsOnlinePlayers"));
					GUI.skin = skinImage;
					GUI.Label (new Rect((maxwidth*.5f)-250, (maxheight*.5f)-160+offY, 300, 230), "");
					GUI.skin = skinrest;
					// Content height is 40 units per friend, matching the rows of the friend grid.
					GUIQuabetix.scrollViewVector = GUI.BeginScrollView (new Rect((maxwidth*.5f)-240, (maxheight*.5f)-142+offY, 271, 194), GUIQuabetix.scrollViewVector, new Rect (0,0, 255, (GUIQuabetix.friendslist.Length*40)));
					GUI.skin = skinOnlineStatus;
					// A text-less button lies over the row that was selected before this event; a
					// second click on it within 0.4 seconds of lastClick sends the invitation.
					if (GUI.Button (new Rect (10, GUIQuabetix.selectfriend*40, 240, 40), ""))
					{
						if ((Time.time-lastClick) < 0.4f) GUIQuabetix.instance.Invite ();
						lastClick = Time.time;
					}
					GUI.skin = skinOnlineList;
					GUIQuabetix.selectfriend = GUI.SelectionGrid(new Rect(0, 0, 255, (GUIQuabetix.friendslist.Length*40)), GUIQuabetix.selectfriend,GUIQuabetix.friendslist,1);
					GUI.skin = skinOnlineStatus;
					// Drawn with -1 so no status cell is highlighted; the result is discarded, so
					// this column is display only.
					GUI.SelectionGrid(new Rect(155, 0, 100, (GUIQuabetix.friendslist.Length*40)), -1, GUIQuabetix.statuslist,1);
					// A click that selects a new row stamps lastClick, so a quick second click on
					// that row reaches the button above and counts as a double click.
					if (GUIQuabetix.selectfriend != GUIQuabetix.prevSelectfriend) lastClick = Time.time;
					GUIQuabetix.prevSelectfriend = GUIQuabetix.selectfriend;
					GUI.EndScrollView ();
					
					GUI.skin = skinrest;
					if (GUI.Button(new Rect((maxwidth*.5f)-250, (maxheight*.5f)+100+offY, 145, 60),LanguageManager.GetText("SettingsInvite"))) GUIQuabetix.instance.Invite();
					if (GUI.Button(new Rect((maxwidth*.5f)-95, (maxheight*.5f)+100+offY, 145, 60),LanguageManager.GetText("SettingsLogout"))) StartCoroutine(GUIQuabetix.instance.Logout());
				}
				else
				{
					// Shows GUIQuabetix.msgstring, with buttons that depend on which side of the
					// invitation this player is on.
					GUI.skin = skinImage;
					GUI.Box (new Rect((maxwidth*.5f)-250, (maxheight*.5f)-160+offY, 300, 240),"");
					GUI.skin = skinrest;					
					GUI.Label(new Rect((maxwidth*.5f)-220, (maxheight*.5f)-140+offY, 240, 200), GUIQuabetix.msgstring);

					// An empty invited with a set invitedby means an invitation was received, so
					// Yes and No are offered; otherwise this player sent one and can cancel it.
					if (GUIQuabetix.invited == string.Empty)
					{
						if (GUI.Button(new Rect((maxwidth*.5f)-200, (maxheight*.5f)+0+offY, 95, 60),"Yes"))
						{
							// Accepting sends a message, takes the inviter as opponent and records
							// this user in invited before Gotoplay(2) is called.
							StartCoroutine (GUIQuabetix.instance.SendMsg (GUIQuabetix.protocol+" Invitation accepted from "+GUIQuabetix.username+" to "+GUIQuabetix.invitedby));
							GUIQuabetix.opponent = GUIQuabetix.invitedby;
							GUIQuabetix.msgstring = "Connecting. Please wait...";
							GUIQuabetix.invited = GUIQuabetix.username;
							
							GUIQuabetix.instance.Gotoplay (2);
						}
						
						// Declining sends a message and clears invitedby and msgstring, which
						// returns the panel to the friend list.
						if (GUI.Button(new Rect((maxwidth*.5f)-95, (maxheight*.5f)+0+offY, 95, 60),"No"))
						{
							StartCoroutine (GUIQuabetix.instance.SendMsg (GUIQuabetix.protocol+" Invitation denied from "+GUIQuabetix.username+" to "+GUIQuabetix.invitedby));
							GUIQuabetix.msgstring = string.Empty;
							GUIQuabetix.invitedby = string.Empty;
						}	
					}
					else
					if (GUI.Button(new Rect((maxwidth*.5f)-160, (maxheight*.5f)+0+offY, 120, 60),"Cancel"))
					{
						// Cancelling sends a message and clears invited, invitedby and msgstring,
						// which also returns the panel to the friend list.
						StartCoroutine (GUIQuabetix.instance.SendMsg (GUIQuabetix.protocol+" Invitation cancelled from "+GUIQuabetix.username+" to "+GUIQuabetix.invited));
						GUIQuabetix.msgstring = string.Empty;
						GUIQuabetix.invited = string.Empty;
						GUIQuabetix.invitedby = string.Empty;
					}
				}
			}
		}	
		
		
		
		// The download button is drawn only when the two version values differ, GUIAbout.unibill
		// is false and PlayIntroSound.mobile is false.
		if (PlayIntroSound.publmayorversion != PlayIntroSound.mayorversion && !GUIAbout.unibill)
			if (!PlayIntroSound.mobile)
			if (GUI.Button (new Rect ((maxwidth*.5f)-120, maxheight-140, 240, 60), LanguageManager.GetText("Download New Version")))
		{
			// Each desktop platform opens its own download; on Linux the link is passed to
			// xdg-open through a shell call.
			if (Application.platform == RuntimePlatform.OSXPlayer) Application.OpenURL ("http://www.chessvendor.example/Chess/downloads/MacOSX/Chess.zip");
			if (Application.platform == RuntimePlatform.WindowsPlayer) Application.OpenURL ("http://www.chessvendor.example/Chess/downloads/Windows/Chess.zip");
			if (Application.platform == RuntimePlatform.LinuxPlayer) Boo.Lang.Builtins.shell("xdg-open", "http://www.chessvendor.example/Chess/downloads/Linux/Chess.zip");
		}
		
		GUI.skin = skinFlags[0];
		// Twelve one-cell grids with offsets 0 to 11 form the flag row, in the same offset pattern
		// as the mode column; a click on flag 4 returns 0 and sets defaultLanguage to 4.
		defaultLanguage = GUI.SelectionGrid (new Rect ((maxwidth*.5f)-360, maxheight-60, 60, 60), defaultLanguage, new string[] {""}, 1);
		
		GUI.skin = skinFlags[1];
		defaultLanguage = 1+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-300, maxheight-60, 60, 60), defaultLanguage-1, new string[] {""}, 1);
		
		GUI.skin = skinFlags[2];
		defaultLanguage = 2+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-240, maxheight-60, 60, 60), defaultLanguage-2, new string[] {""}, 1);
		
		GUI.skin = skinFlags[3];
		defaultLanguage = 3+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-180, maxheight-60, 60, 60), defaultLanguage-3, new string[] {""}, 1);
		
		GUI.skin = skinFlags[4];
		defaultLanguage = 4+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-120, maxheight-60, 60, 60), defaultLanguage-4, new string[] {""}, 1);
		
		GUI.skin = skinFlags[5];
		defaultLanguage = 5+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-60, maxheight-60, 60, 60), defaultLanguage-5, new string[] {""}, 1);
		
		GUI.skin = skinFlags[6];
		defaultLanguage = 6+GUI.SelectionGrid (new Rect ((maxwidth*.5f)-0, maxheight-60, 60, 60), defaultLanguage-6, new string[] {""}, 1);
		
		GUI.skin = skinFlags[7];
		defaultLanguage = 7+GUI.SelectionGrid (new Rect ((maxwidth*.5f)+60, maxheight-60, 60, 60), defaultLanguage-7, new string[] {""}, 1);
		
		GUI.skin = skinFlags[8];
		defaultLanguage = 8+GUI.SelectionGrid (new Rect ((maxwidth*.5f)+120, maxheight-60, 60, 60), defaultLanguage-8, new string[] {""}, 1);
		
		GUI.skin = skinFlags[9];
		defaultLanguage = 9+GUI.SelectionGrid (new Rect ((maxwidth*.5f)+180, maxheight-60, 60, 60), defaultLanguage-9, new string[] {""}, 1);
		
		GUI.skin = skinFlags[10];
		defaultLanguage = 10+GUI.SelectionGrid (new Rect ((maxwidth*.5f)+240, maxheight-60, 60, 60), defaultLanguage-10, new string[] {""}, 1);
		
		GUI.skin = skinFlags[11];
		defaultLanguage = 11+GUI.SelectionGrid (new Rect ((maxwidth*.5f)+300, maxheight-60, 60, 60), defaultLanguage-11, new string[] {""}, 1);
		
		// Load new language file if language selected changed
		if (defaultLanguage != prevLang)
		{
			// DelayedPlayer starts together with the language load so the player names can be
			// rewritten once the new texts are in.
			StartCoroutine(LanguageManager.LoadLanguage(defaultLanguage));
			StartCoroutine(DelayedPlayer());
		}
		
		
		
		
		// Stored after the check so that the load starts only once per change.
		prevLang = defaultLanguage;
		
	}
	
	/// <summary>
	/// Reads the list of game files through the static PlayStorage.GetGameList and sizes the file
	/// scroll area at 40 units per file.
	/// </summary>
	public void LoadFileList()
	{
		fileList = PlayStorage.GetGameList();
		if (fileList == null)
		fileList = new string[0];
		labelLowerLimit = fileList.Length*40;
	}
	
	/// <summary>
	/// Loads the game names of nameOfFile and sizes the game scroll area at 40 units per game.
	/// </summary>
	public void GetGameList()
	{
		try
		{
			if (storage == null) storage = new PlayStorage();
			gameList = storage.LoadGameList(nameOfFile);
			labelLowerLimit2 = gameList.Length*40;
		}
		catch (System.Exception ex)
		{
			// A file that cannot be read leaves the file list shown.
			loadStage = 0;
		}
	}
	
	/// <summary>
	/// Loads the chosen game into the shared static state and opens the Game scene; if any step
	/// throws, the engine and all play lists are reset to an empty game and the scene is not
	/// changed.
	/// </summary>
	public void ReadFromFile()
	{
		try
		{
			if (storage == null) storage = new PlayStorage();
			// The stored data must be read before the fields below copy round, names and moves
			// from storage.
			storage.LoadGameState(nameOfFile, nameOfGame, nameIndex);
			round = storage.round;
			chessEngine.isAgainstComputer = false;
			chessEngine.myColor = string.Empty;
			// White is player1, as the game was saved.
			player1 = storage.player1;
			player2 = storage.player2;
			// The engine is restarted before the moves are replayed, so UpdateBoardFromMoves
			// starts from a fresh board.
			chessEngine.Restart();
			auxPlayList.Clear();
			sanAuxPlayList.Clear();
			sanPlayList = new UnityScript.Lang.Array(storage.playlist);
			playList = new UnityScript.Lang.Array(chessEngine.UpdateBoardFromMoves(storage.playlist));
			// The side to move follows from the number of moves: 5 stored moves give "black", 6
			// give "white".
			chessEngine.GameTurn = sanPlayList.length % 2 != 0 ? "black" : "white";
			// Loaded games start with both play clocks at zero.
			playTimes = new float[2];
			isLoadedMatch = true;
			Application.LoadLevel("Game");
		}
		catch (System.Exception ex)
		{
			// The failure path still restarts the engine and empties every play list, so no part
			// of the failed game remains.
			chessEngine.isAgainstComputer = false;
			chessEngine.myColor = string.Empty;
			chessEngine.Restart();
			playTimes = new float[2];
			auxPlayList.Clear();
			playList.Clear();
			sanPlayList.Clear();
			sanAuxPlayList.Clear();
			round = 1;
		}
		// This runs after both success and failure, so isLoading is cleared even if the file
		// could not be read.
		isLoading = false;
	}
	
	/// <summary>
	/// Rewrites player names left at a default value into the default name of the newly chosen
	/// language.
	/// </summary>
	public IEnumerator DelayedPlayer()
	{
		// Waits two frames before reading LanguageManager.GetText, giving the LoadLanguage
		// coroutine started just before it those frames to run.
		yield return null;
		yield return null;
		// Line breaks are removed from every name before the names are compared.
		player1 = player1.Replace("\n", string.Empty);
		player1 = player1.Replace("\r", string.Empty);
		
		player2 = player2.Replace("\n", string.Empty);
		player2 = player2.Replace("\r", string.Empty);
		
		tempPlayer = tempPlayer.Replace("\n", string.Empty);
		tempPlayer = tempPlayer.Replace("\r", string.Empty);
		
		// A name equal to any entry of this fixed list of default names is replaced by the current
		// language's default; a name the user typed is left as it is.
		if (tempPlayer == "Player 1" || tempPlayer == "플레이어 1" || tempPlayer == "िखलाड़ी 1" || tempPlayer == "١ ﺐﻋﻼﻟا" || tempPlayer == "Jugador 1" || tempPlayer == "Spieler 1" || tempPlayer == "Joueur 1" || tempPlayer == "Giocatore 1" || tempPlayer == "Jogador 1" || tempPlayer == "玩家 1" || tempPlayer == "プレイヤ 1" || tempPlayer == "Игрок 1")
			tempPlayer = LanguageManager.GetText("Player 1");
		if (player1 == "Player 1" || player1 == "플레이어 1" || player1 == "िखलाड़ी 1" || player1 == "١ ﺐﻋﻼﻟا" || player1 == "Jugador 1" || player1 == "Spieler 1" || player1 == "Joueur 1" || player1 == "Giocatore 1" || player1 == "Jogador 1" || player1 == "玩家 1" || player1 == "プレイヤ 1" || player1 == "Игрок 1")
			player1 = LanguageManager.GetText("Player 1");
		if (player2 == "Player 2" || player2 == "플레이어 2" || player2 == "िखलाड़ी 2" || player2 == "٢ ﺐﻋﻼﻟا" || player2 == "Jugador 2" || player2 == "Spieler 2" || player2 == "Joueur 2" || player2 == "Giocatore 2" || player2 == "Jogador 2" || player2 == "玩家 2" || player2 == "プレイヤ 2" || player2 == "Игрок 2")
			player2 = LanguageManager.GetText("Player 2");
	}
}
