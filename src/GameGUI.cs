/*
 * Draws the in-game chess HUD with Unity's immediate-mode GUI: a name and clock label for each
 * player, a pawn-promotion dialog, a save dialog and a draggable moves-list window. Start caches
 * the board manager and monitor, picks a default save name and works out a virtual layout size.
 * Update highlights the side to move, keeps the moves list scrolled to its newest rows, and turns
 * keys and taps into flags. OnGUI reads those flags and the static GUISettingss fields each frame.
 * The isSaving flag is set by keys and taps, and cleared by the Cancel button or by SaveToFile.
 */
using UnityEngine;

[System.Serializable]
public class GameGUI : MonoBehaviour
{
	public GUIStyle playe1Style;
	public GUIStyle playe2Style;
	public GUISkin skinleft;
	public GUISkin skinright;
	public GUISkin skinAlone;
	public GUISkin skinRest;
	
	public GUISkin skinTop;
	public GUISkin skinMiddle;
	public GUISkin skinBottom;
	
	private bool isWindows=false;
	public bool allowText =false;
	private Rect saveWindowRect;
	private Rect PlayWindowRect;
	private ChessManager manager;
	/// <summary>
	/// Which side the labels currently highlight; Update flips it when the engine's turn text
	/// changes, so the colors are reassigned once per turn change.
	/// </summary>
	private bool isWhite=false;
	
	private int minutes;
	private int seconds;
	private  Vector2 scrollPos;
	/// <summary>
	/// Number of full move rows last laid out (plies halved, rounded up); Update redoes the scroll
	/// math only when this changes.
	/// </summary>
	private int counter=0;
	private bool listReady=false;
	private GameMonitor monitor;
	private PlayStorage storage;
	private string nameOfFile;
	private string nameOfGame;
	private int nameIndex=0;
	
	/// <summary>
	/// Height of the moves label and its scroll content: 124 for up to eight rows, plus 14 per
	/// extra row.
	/// </summary>
	private float labelLowerLimit;
	
	private int maxwidth;
	private int maxheight;
	
	
	// Use this for initialization
	public virtual void  Start ()
	{
		isWindows=((Application.platform == RuntimePlatform.WindowsPlayer)||(Application.platform == RuntimePlatform.WindowsEditor));
		
		manager=(ChessManager) GameObject.Find("ChessBoard").GetComponent(typeof(ChessManager));
		monitor=(GameMonitor) GameObject.Find("Monitor").GetComponent(typeof(GameMonitor));
		
		playe1Style.normal.textColor=Color.grey;
		playe2Style.normal.textColor=Color.grey;
		
		scrollPos=Vector2.zero;
		labelLowerLimit=124f;

		
		// Default save name. Mode 0 takes whichever player is not the computer (player2 when
		// player1 is the computer), mode 1 takes player1 and mode 2 the username; any other mode
		// leaves it null.
		if (GUISettingss.selectionMode==0){
			if (GUISettingss.player1!=LanguageManager.GetText("Computer"))
				nameOfFile=GUISettingss.player1;
			else 
				nameOfFile=GUISettingss.player2;
		} else if (GUISettingss.selectionMode==1){
			nameOfFile=GUISettingss.player1;
		} else if (GUISettingss.selectionMode==2){
			nameOfFile=GUIQuabetix.username;	
		}
		
	
		
		// Storing the opposite of the side to move makes the first Update apply the highlight:
		// with 3 plies black is to move, isWhite is true, and the "lack" test then colors player2.
		if (GUISettingss.sanPlayList!=null)
			isWhite=(GUISettingss.sanPlayList.length%2==0)?false:true;
		
		
		// The moves list opens by itself only for a loaded match in mode 1; other modes also clear
		// the loaded flag.
		if (GUISettingss.selectionMode==1)
			allowText=GUISettingss.isLoadedMatch;
		else {
			allowText=false;
			GUISettingss.isLoadedMatch=false;
		}
			
		maxwidth = Screen.width;
		maxheight = Screen.height;
		
		// On narrow or mobile screens the layout uses widthLimit as its width and keeps the aspect
		// ratio: a limit of 1000 on an 800x600 screen gives 1000x750.
		if (Screen.width<GUISettingss.widthLimit || PlayIntroSound.mobile) {
			maxwidth=GUISettingss.widthLimit;
			maxheight= GUISettingss.widthLimit*Screen.height/Screen.width;
		}
		// The moves window starts 20 units in from the right edge of the layout.
		PlayWindowRect=new Rect (maxwidth-240,20,220,280);
		saveWindowRect=new Rect(maxwidth*0.5f-150,maxheight*0.5f-65,300,130);
	}
	
	// Update is called once per frame
		

	
	public virtual void Update ()
	{
		
		if (!isWhite){
			// Matching "hite" and "lack" as substrings accepts the turn text whether or not it is
			// capitalized.
			if (GUISettingss.chessEngine.GameTurn.Contains("hite")){
				
				playe1Style.normal.textColor=Color.white;
				
				playe2Style.normal.textColor=Color.grey;
				isWhite=!isWhite;
			}
		} else {
			if (GUISettingss.chessEngine.GameTurn.Contains("lack")){
				
				playe2Style.normal.textColor=Color.white;
				
				playe1Style.normal.textColor=Color.grey;
				
				isWhite=!isWhite;
			}
		}
		
		// Example: 17 plies give ceil(8.5)=9 rows, so the view scrolls down 14 and the label grows
		// to 138, keeping the newest row in view.
		if ((GUISettingss.playList.length > 0)&&(counter!=Mathf.CeilToInt(GUISettingss.playList.length*0.5f))){
				
				counter=Mathf.CeilToInt(GUISettingss.playList.length*0.5f);
				if (counter>8){
					
					scrollPos.y=(counter-8)*14;
					labelLowerLimit=124+(counter-8)*14;
				} else {
					scrollPos.y=0;
					labelLowerLimit=124;
				}
		}
		
		// The L key toggles the list only while chat is closed, so typing in chat does not toggle
		// it.
		if (!GUINavegation.showchat)
			if (Input.GetKeyDown("l")) allowText=!allowText;
		
		//mobile controls
		if (Input.touchCount==1){
			if (Input.GetTouch(0).tapCount==2){
				if (Input.GetTouch(0).phase==TouchPhase.Ended){
					allowText=!allowText;	
				}
			}
		}
		
		// A double tap by the second of two fingers opens the save dialog.
		if (Input.touchCount==2){
			if (Input.GetTouch(1).tapCount==2){
				if (Input.GetTouch(1).phase==TouchPhase.Ended){
					GUISettingss.isSaving=true;	
				}
			}
		}
		
		
		if ((Input.GetKey(KeyCode.LeftControl)||Input.GetKey(KeyCode.RightControl)||Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand))){
			if (Input.GetKey("s"))
			{
				GUISettingss.isSaving=true;
			}
		}
	
	}
	
	public virtual void DisplayPlays(int windowID) {
		
		
		// Assigning the result back keeps any scrolling the user does by dragging, until Update
		// resets it on the next new row.
		scrollPos=GUI.BeginScrollView(new Rect(20,30,180,170),scrollPos,new Rect(0,0,160,labelLowerLimit));
		GUI.Label(new Rect(0,0,160,labelLowerLimit),GUISettingss.printedList);
		GUI.EndScrollView();
		
		
		
		// History stepping is blocked while a move is in progress or the engine is searching, in
		// selection mode 2, after the game ends, or while the monitor forbids it.
		GUI.enabled=(ChessManager.turnComplete && GUISettingss.selectionMode!=2 && !GUINavegation.finished && GUISettingss.chessEngine.IsFinished && monitor.canMoveHistory);
		GUI.skin = skinleft;
		if (GUI.Button(new Rect(10,210,100,60),"Prev")){
			// Undo and redo run as coroutines started on this component, so they can span several
			// frames.
			StartCoroutine(monitor.UndoPlay());
		}
		
		GUI.skin = skinright;
		if (GUI.Button(new Rect(110,210,100,60),"Next")){
			StartCoroutine(monitor.RedoPlay());
		}
		
		// Restoring enabled and skin keeps the close button below active and unstyled.
		GUI.enabled=true;
		GUI.skin = null;
		
		if (GUI.Button(new Rect(5,5,10,10),"")){
			allowText=false;
		}
		
		// Called last, so the buttons take their clicks first and the rest of the window serves as
		// a drag handle.
		GUI.DragWindow();
    }
	
	
	public virtual string FormatTime(float timer) {
        // The cast truncates fractions: 125.7 gives 2 and 5, shown as "02:05"; this also
        // overwrites the minutes and seconds fields.
        minutes = (int) timer / 60;
        seconds = (int) timer % 60;
        return string.Format ("{0:00}:{1:00}", minutes, seconds);
    }
	
	
	public virtual void OnGUI ()
	{
		maxwidth = Screen.width;
		maxheight = Screen.height;
		if (Screen.width<GUISettingss.widthLimit || PlayIntroSound.mobile) {
			
			// Both axes scale by Screen.width/widthLimit, so the layout scales evenly and fills
			// the screen width.
			GUI.matrix=Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0f, new Vector3(0,1,0)),new Vector3(1f*Screen.width/GUISettingss.widthLimit,1f*Screen.width/GUISettingss.widthLimit,1));
			maxwidth=GUISettingss.widthLimit;
			maxheight= GUISettingss.widthLimit*Screen.height/Screen.width;
		}
		//Timer labels
		GUI.Label(new Rect(10,maxheight-45,250,40),GUISettingss.player1+"\n"+FormatTime(GUISettingss.playTimes[0]),playe1Style);
		GUI.Label(new Rect(maxwidth-260,maxheight-45,250,40),GUISettingss.player2+"\n"+FormatTime(GUISettingss.playTimes[1]),playe2Style);
		
		
		GUI.skin=skinRest;
		
		// The choices are redrawn every frame while a promotion is pending; PromotePawn gets the
		// lowercase piece name.
		if (ChessManager.isPromotion){
			//Mask
		
				GUI.Box(new Rect(maxwidth/2-100,maxheight/2-180,200,360),"");
				GUI.Box(new Rect(maxwidth/2-100,maxheight/2-180,200,360),"");	
				GUI.Label(new Rect(maxwidth*0.5f-55,maxheight*0.5f-170,120,40),"Promote Pawn");
				if (GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f-120,120,60),"Queen"))
					manager.PromotePawn("queen");
				if (GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f-50,120,60),"Knight"))
					manager.PromotePawn("knight");
				if (GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f+20,120,60),"Rook"))
					manager.PromotePawn("rook");
				if (GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f+90,120,60),"Bishop"))
					manager.PromotePawn("bishop");
			
		}
		

		if (GUISettingss.isSaving){
					GUI.Box(new Rect(maxwidth/2-200,maxheight/2-120,400,240),"");
					GUI.Box(new Rect(maxwidth/2-200,maxheight/2-120,400,240),"");
					GUI.Label(new Rect(maxwidth*0.5f-50,maxheight*0.5f-90,120,40),"Save Game");
					// The text field edits nameOfFile in place, starting from the default picked
					// in Start.
					nameOfFile=GUI.TextField(new Rect(maxwidth*0.5f-130,maxheight*0.5f-60,260,60),nameOfFile);
					
					if (GUI.Button(new Rect(maxwidth*0.5f-130,maxheight*0.5f+20,120,60),"Cancel"))
						GUISettingss.isSaving=false;
					if (GUI.Button(new Rect(maxwidth*0.5f+10,maxheight*0.5f+20,120,60),"Save"))
						SaveToFile();
		}
		

		
		GUI.skin=null;
		if (allowText) PlayWindowRect = GUI.Window(1,PlayWindowRect,DisplayPlays,"Moves List");
	}
	
	public virtual void SaveToFile ()
	{
		// The move number passed is plies/2+1, so 5 plies give move 3; the side-to-move flag is
		// true when the turn text contains "hite".
		storage=new PlayStorage(GUISettingss.chessEngine.GetStateAsString(),GUISettingss.sanPlayList.ToBuiltin(typeof(string))as string[],
			                            GUISettingss.chessEngine.isAgainstComputer,GUISettingss.chessEngine.myColor,GUISettingss.chessEngine.GameTurn.Contains("hite"),
				                            GUISettingss.chessEngine.passantSquare,GUISettingss.chessEngine.IdleMoveCounter,GUISettingss.playList.length/2+1);
				storage.player1=GUISettingss.player1;
				storage.player2=GUISettingss.player2;
				storage.round=GUISettingss.round;
				storage.SaveGameState(nameOfFile);
				// Clearing the flag hides the dialog from the next OnGUI pass.
				GUISettingss.isSaving=false;
	}
}
