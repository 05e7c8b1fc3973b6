/*
 * Keeps the game record for the board scene: it times each side's turn, turns each finished engine
 * move into a history entry and a notation entry, rebuilds the printed move list, and handles
 * undo, redo and replay. Update watches the engine's gameMove and myGameMove arrays and starts
 * AddPlay for each finished move. AddPlay, UndoPlay and RedoPlay each lower canMoveHistory while
 * they change the shared GUISettingss stacks, then schedule ResumeComputer. playList and
 * sanPlayList hold the played line, and auxPlayList and sanAuxPlayList hold what Prev took back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameMonitor : MonoBehaviour {
	
	private string historicPlay;
	private string lastPlay;
	public bool canMoveHistory;
	
	private float whiteOffsetTime;
	private float blackOffsetTime;
	private bool isWhiteTurn;
	
	private string[] tempPlayArr;
	
	
	private int counter;
	private int i;
	
	private string strPlay;
	private string replayPlay;
	
	private ChessManager manager;
	private CameraControl camControl;
	
	private bool canCount;
	
	private int prevLength;
	
	private string sanMove;
	
	private int emergencyTimer;
	private int emergencyOffset;
	
	public GameMonitor () {
		canMoveHistory = true;
	}
	
	public virtual void Start () {
		
		canCount = true;
		strPlay = string.Empty;
		camControl = Camera.main.GetComponent(typeof(CameraControl)) as CameraControl;
		
		manager = (GameObject.Find("ChessBoard").GetComponent(typeof(ChessManager)) as ChessManager);
		
		GUISettingss.printedList = string.Empty;
		historicPlay = string.Empty;
		lastPlay = string.Empty;
		
		tempPlayArr = null;
		
		UpdatePrintedList();
		
		// isWhiteTurn records whose clock last started, and Start sets it opposite to the side to
		// move so that the first Update takes the switch branch and sets that side's offset.
		// Example: an even count (white to move) gives false, so the white branch runs its setup.
		if(GUISettingss.sanPlayList != null)
		isWhiteTurn = !(GUISettingss.sanPlayList.Count % 2 == 0);
		
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
		if(GUISettingss.gameReady) {
	
		
	// ---- TIMING
		
		if(GUISettingss.chessEngine.GameTurn.Contains("hite") && canCount) {
			
			// The offset lets the clock continue from its stored total: white at 30 s, turn back
			// at Time.time 100, gives whiteOffsetTime 70, so at 105 playTimes[0] reads 35. The
			// "hite" and "lack" checks match either capitalisation.
			if(!isWhiteTurn) {
				isWhiteTurn = true;
				whiteOffsetTime = Time.time - GUISettingss.playTimes[0];
				emergencyOffset = (int)Time.time;
			}
			
			GUISettingss.playTimes[0] = Time.time - whiteOffsetTime;
			
		} else
		
			if(GUISettingss.chessEngine.GameTurn.Contains("lack") && canCount) {
				
				if(isWhiteTurn) {
					isWhiteTurn = false;
					blackOffsetTime = Time.time - GUISettingss.playTimes[1];
					emergencyOffset = (int)Time.time;
				}
					
				GUISettingss.playTimes[1] = Time.time - blackOffsetTime;				
				
			}
		
		
		
		
		// Whole seconds since the clock last switched sides, advancing only while the engine
		// reports a computer turn.
		if(GUISettingss.chessEngine.GameTurn.Contains("computer"))
		emergencyTimer = (int)(Time.time - emergencyOffset);
		
		
		
		// Index 9 equal to "y" marks a finished move; clearing the source keeps the same move from
		// being recorded twice, and AddPlay takes its copy of tempPlayArr before it is cleared.
		if(tempPlayArr == null && GUISettingss.chessEngine.gameMove != null && GUISettingss.chessEngine.gameMove[9] == "y") {
			
			tempPlayArr = GUISettingss.chessEngine.gameMove;
			
			StartCoroutine(AddPlay());
			
			tempPlayArr = GUISettingss.chessEngine.gameMove = null;
			
		} else if(tempPlayArr == null && GUISettingss.chessEngine.myGameMove != null && GUISettingss.chessEngine.myGameMove[9] == "y") {
			
			tempPlayArr = GUISettingss.chessEngine.myGameMove;
			
			StartCoroutine(AddPlay());
			
			tempPlayArr = GUISettingss.chessEngine.myGameMove = null;
			
		}
		
		
		
		
		// Replay needs a move recorded since the last undo or redo, because both clear strPlay,
		// and it needs no replay piece still on the board.
		if(Input.GetKeyDown("r") && !strPlay.Equals(string.Empty) && GUISettingss.replayPiece == null && GUISettingss.replayCastlePiece == null) {
			
			manager.StartReplay(replayPlay);
			
		}
		
		
		// Integer division makes this fire at 660 s, not 600: 659 / 60 is 10 and 660 / 60 is 11.
		// The game is then reset (engine, all four stacks, clocks) and the Settings scene is
		// loaded.
		if(emergencyTimer / 60 > 10){
			
				GUISettingss.chessEngine.StopThread();
				
				GUISettingss.startNewGame = true;
				
				GUISettingss.chessEngine.Restart();
				
				GUISettingss.playList.Clear();
				GUISettingss.auxPlayList.Clear();
				GUISettingss.sanPlayList.Clear();
				GUISettingss.sanAuxPlayList.Clear();
				
				GUISettingss.playTimes = new float[2];
				
				GUISettingss.printedList = string.Empty;
				
				GUISettingss.round++;
				
				GUISettingss.isLoadedMatch = false;
				
				Application.LoadLevel("Settings");
			
			}
		
		
		}
		
	}
	
	/// <summary>
	/// Parts 0 and 1 form the source square and parts 2 and 3 the target, so e2 to e4 gives "e2e4".
	/// A suffix chosen by piece type follows. Parts 7 and 8, the piece and the colour, build
	/// replayPlay for StartReplay.
	/// </summary>
	public virtual IEnumerator AddPlay () {
		
		string[] arr = tempPlayArr;
		
		string strfrom = arr[0] + arr[1];
		string strto = arr[2] + arr[3];
		
		strPlay = strfrom + strto;
		
		canMoveHistory = false;
		
		// A new move starts a new line, so Next redoes only what Prev took back.
		GUISettingss.auxPlayList.Clear();
		GUISettingss.sanAuxPlayList.Clear();
		
		if(arr.Length > 7) {
			
			string strPiece = arr[7];
			string strColor = arr[8];
			
			replayPlay = strColor + "-" + strPiece.ToLower() + "-" + strfrom + "-" + strto;
			// Both castles take parts 4 and 5 as "O-O", so StartReplay finds the rook's squares as parts 6 and 7.
			if(arr[4] != string.Empty)
			replayPlay += "-O-O-" + (arr[4] == "O-O" ? "h" : "a") + arr[1] + "-" + (arr[4] == "O-O" ? "f" : "d") + arr[1];
			
			switch(strPiece) {
				
				case "King":
				
					yield return new WaitForSeconds(0.1f);
					strPlay += arr[4];
					break;
				
				case "Pawn":
				if(GUISettingss.chessEngine.ValidateEnPassant(strfrom, strPiece, strColor, strto)) {
						
					strPlay += string.Empty;
						
					} else {
						
						yield return new WaitForSeconds(0.1f);//WAIT PIECE MOVE, PIECE DESTROY, then ADD
						
						if(GUISettingss.chessEngine.GameTurn.Equals("White-Wins") || GUISettingss.chessEngine.GameTurn.Equals("Black-Wins"))
			
							strPlay += '#';
			
						else
		
							strPlay += arr[5] == GUISettingss.kPiece ? "=" + arr[6] : string.Empty;
						
					}
					
					break;
				
				default:
				
					yield return new WaitForSeconds(0.1f);
					strPlay += arr[5] == GUISettingss.kPiece ? "O-O" : arr[5] == GUISettingss.qPiece ? "O-O-O" : string.Empty;
					
					
					break;
			}
			
		}
		
		GUISettingss.playList.Push(strPlay);
		// The newest notation entry is replaced by itself with a mark: "#" for a mate entry, "!"
		// for an entry with a promotion "=", and "+" for one ending in check.
		sanMove = GUISettingss.sanPlayList[GUISettingss.sanPlayList.Count - 1] as string;
		
		if(strPlay[strPlay.Length - 1] == '#')
		sanMove = sanMove + "#";
		
			else if(strPlay.Contains("="))
			sanMove = sanMove + '!';
		
			else if(strPlay[strPlay.Length - 1] == '+')
			sanMove = sanMove + '+';
			
		
		GUISettingss.sanPlayList.Pop();
		GUISettingss.sanPlayList.Push(sanMove);
		
		UpdatePrintedList();
		
		canMoveHistory = true;
		
		prevLength = GUISettingss.playList.Count;
		
		StartCoroutine(ResumeComputer());
		
	}
	
	/// <summary>
	/// Moves the newest entry to the redo stacks and undoes it in the engine. An entry with "#" or
	/// "!" is pushed back and nothing changes. The engine gets the move with its check mark
	/// adjusted: a trailing "+" is stripped; otherwise "+" is added if the previous entry has one.
	/// The bool is true when the number of moves left is even.
	/// </summary>
	public virtual IEnumerator UndoPlay () {
		
		if(GUISettingss.playList.Count == 0 || !canMoveHistory) yield break;
			
		lastPlay = string.Empty;
		strPlay = string.Empty;
		
		if(GUISettingss.replayPiece)
		Destroy(GUISettingss.replayPiece);
		
		if(GUISettingss.replayCastlePiece)
		Destroy(GUISettingss.replayCastlePiece);
		
		canMoveHistory = false;
					
			historicPlay = GUISettingss.playList.Pop() as string;
			
			if(historicPlay.Contains("#") || historicPlay.Contains("!")) {
				
				GUISettingss.playList.Push(historicPlay);
				
				canMoveHistory = true;
				yield break;
				
			}
			
					GUISettingss.sanAuxPlayList.Push(GUISettingss.sanPlayList.Pop());
					
					GUISettingss.auxPlayList.Push(historicPlay);
					
					if(historicPlay.Contains("+"))//NO ENGINE VAI O REI FORA DO CHECKED SQUARE EH GERADO O CHECK, LOGO AQUI SEMPRE TIRAR
					GUISettingss.chessEngine.UndoHistoricMove(historicPlay.Substring(0, historicPlay.Length - 1), GUISettingss.playList.Count % 2 == 0);
					
						else
						if(GUISettingss.playList.Count > 0) {
						
					string prevMove = GUISettingss.playList[GUISettingss.playList.Count - 1] as string;
					
						GUISettingss.chessEngine.UndoHistoricMove(historicPlay + (prevMove.Contains("+") ? "+" : string.Empty), GUISettingss.playList.Count % 2 == 0);
						
						} else {
							
							GUISettingss.chessEngine.UndoHistoricMove(historicPlay, GUISettingss.playList.Count % 2 == 0);
							
						}
						
						
					UpdatePrintedList();
			
			yield return new WaitForSeconds(0.6f);
			
			prevLength = GUISettingss.playList.Count;
						
			StartCoroutine(ResumeComputer());
					
			canMoveHistory = true;
	}
	
	/// <summary>
	/// Moves the newest redo entry and its notation back onto the played stacks and replays it in
	/// the engine, passing the parity of the count after the push.
	/// </summary>
	public virtual IEnumerator RedoPlay () {
		
		if(GUISettingss.auxPlayList.Count == 0 || !canMoveHistory) yield break;
			
		lastPlay = string.Empty;
		strPlay = string.Empty;
		
		canMoveHistory = false;
			
			historicPlay = GUISettingss.auxPlayList.Pop() as string;
			
					GUISettingss.playList.Push(historicPlay);					
					
					GUISettingss.sanPlayList.Push(GUISettingss.sanAuxPlayList.Pop());
					
					GUISettingss.chessEngine.RedoHistoricMove(historicPlay, GUISettingss.playList.Count % 2 == 0);
					
				UpdatePrintedList();
				
			yield return new WaitForSeconds(0.6f);
			
			prevLength = GUISettingss.playList.Count;
				
			StartCoroutine(ResumeComputer());
				
			canMoveHistory = true;
	}
	
	/// <summary>
	/// The move is requested only if no history change is running and playList still has the length
	/// stored in prevLength, so any add, undo or redo during the 1.5 s replaces this request.
	/// </summary>
	public virtual IEnumerator ResumeComputer () {
		
		yield return new WaitForSeconds(1.5f);
		
		if(canMoveHistory == true && prevLength == GUISettingss.playList.Count && GUISettingss.chessEngine.GameTurn.Contains("computer"))
		GUISettingss.chessEngine.CalculateMyMove();
		
	}
	
	/// <summary>
	/// Even indices start a numbered line and odd indices close it. Example: "e4", "e5", "Nf3" give
	/// "1.  \te4 e5\n2.  \tNf3", and counter ends at 2.
	/// </summary>
	public virtual void UpdatePrintedList () {
		
		GUISettingss.printedList = string.Empty;
		
		counter = 0;
		for(i = 0; i < GUISettingss.sanPlayList.Count; i++) {
			
			if(i % 2 == 0)
			GUISettingss.printedList += (counter += 1).ToString() + ".  \t" + GUISettingss.sanPlayList[i];
			else
			GUISettingss.printedList += " " + GUISettingss.sanPlayList[i] + "\n";
			
		}
				
				TrialControl.movescounter = counter;
		
	
	}
	
}
