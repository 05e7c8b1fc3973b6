using UnityEngine;
using System;

[System.Serializable]
public class PieceControl : MonoBehaviour {

	private string pieceColor;
	private string pieceType;
	private string boardPos;
	private bool isTurn;
	private float constOffset;
	private float constLenght;
	
	private int destinationX;
	private int destinationZ;
	
	private float movSpeed;
	
	private float originalx;
	private float originaly;
	private float originalz;
	private Vector3 screenSpace;
	private Quaternion originalrotation;
    private Vector3 offset;
    private AudioClip select;
	private AudioClip match;

    private Transform myTransform;
	private GameObject board;
	private ChessManager boardManager;
	
	private float newz;
	
	private Vector3 curScreenSpace;
	private Vector3 curPosition;
    private string possibleDest;
	
	private SquareControl tmpComtrol;
	
	private String[] captureData;
		
	private bool moveMade;
	
	private bool imMoving;
	
	private bool imRook;
	
	private int movStage;
	
	private Vector3 myDir;
	
	private Vector3 myDest;
	
	private bool imPicked;
	
	private CameraControl camCon;
	
	private GameMonitor monitor;
	
	private float startTime;
	
	// How many of the engine's board moves this piece has followed.
	private int seen;
	
	private static readonly string[] pieceTypes = { "pawn", "rook", "knight", "bishop", "queen", "king" };
	
	public PieceControl () {
		
		constOffset = 5.6f;
		movSpeed = 8;
		isTurn = true;
		
	}
	
	public virtual void OnMouseDown () {
		
		// A piece can be picked only on the player's turn, with the engine idle and the piece
		// matching the side to move.
		if(GUISettingss.isMyTurn && GUISettingss.chessEngine.IsFinished && GUISettingss.chessEngine.GameTurn.Equals(pieceColor)) {
						
			
				screenSpace = Camera.main.WorldToScreenPoint(myTransform.position);
				originalrotation = myTransform.rotation;
				
				
				// Lifting by 2 units keeps the dragged piece above the others.
				myTransform.position = (new Vector3(myTransform.position.x, myTransform.position.y + 2.0f, myTransform.position.z));
				
				
				
				camCon.PlayGrab();
				
				
				// Depth is corrected by cot of the camera pitch; a pitch of 0 divides by zero.
				newz = screenSpace.z + (Input.mousePosition.y - screenSpace.y) * 0.03f * Mathf.Cos(Mathf.Deg2Rad * CameraControl.y) / Mathf.Sin(Mathf.Deg2Rad * CameraControl.y);
				offset = myTransform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, newz));
				
				imPicked = true;
				
				ChessManager.turnComplete = false;

			}

	}
	
	/// <summary>
	/// Finds the board, camera and its square, and takes its colour and type from the engine's piece there.
	/// </summary>
	public virtual void Start () {
		
		myTransform = transform;
		board = GameObject.Find("ChessBoard");
		boardManager = board.GetComponent(typeof(ChessManager)) as ChessManager;
		camCon = Camera.main.GetComponent(typeof(CameraControl)) as CameraControl;
		
		// One square is 1.4 units, so this turns board coordinates into files and ranks 1 to 8.
		constLenght = 1 / 1.4f;
		boardPos = ConvertToBoardBlock(ConvertCoordinates(myTransform.position.x, constOffset), ConvertCoordinates(myTransform.position.z, constOffset));
		
		int pieceId = GUISettingss.chessEngine.GetPieceAt(boardPos[0] - 'a', boardPos[1] - '1');
		pieceColor = pieceId > 6 ? "black" : "white";
		pieceType = pieceTypes[(pieceId - 1) % 6];
		
		lock(GUISettingss.chessEngine.boardMoves)
			seen = GUISettingss.chessEngine.boardMoves.Count;
		
	}
	
	/// <summary>
	/// Follows every move the engine makes, whoever made it: the piece travels to its new square, or
	/// disappears when captured.
	/// </summary>
	public virtual void Update () {
		
		System.Collections.Generic.List<string> moves = GUISettingss.chessEngine.boardMoves;
		lock(moves) {
			
			if(seen > moves.Count)
			seen = moves.Count;
			
			while(seen < moves.Count) {
				
				String[] move = moves[seen++].Split('-');
				if(move[0] != boardPos)
				continue;
				
				if(move[1] == string.Empty) {
					Destroy(gameObject);
					return;
				}
				
				boardPos = move[1];
				imMoving = true;
				
				if(pieceType == "pawn" && (boardPos[1] == '1' || boardPos[1] == '8')) {
					Promote();
					return;
				}
				
			}
		}
		
		if(!imMoving || imPicked)
		return;
		
		myDest = board.transform.Find(boardPos).position;
		myTransform.position = Vector3.Lerp(myTransform.position, myDest, Time.deltaTime * movSpeed);
		
		if((myDest - myTransform.position).magnitude < 0.05f) {
			
			myTransform.position = myDest;
			imMoving = false;
			
		}
		
	}
	
	/// <summary>
	/// A pawn on the last rank: a person's promotion opens GameGUI's dialog; the online opponent's, or
	/// the computer's (already made in the engine), replaces the pawn at once.
	/// </summary>
	public virtual void Promote () {
		
		int pieceId = GUISettingss.chessEngine.GetPieceAt(boardPos[0] - 'a', boardPos[1] - '1');
		
		boardManager.promotedPiece = gameObject;
		boardManager.promotedSq = boardPos;
		
		if(GUISettingss.chessEngine.remotePromotion != null)
			boardManager.PromoteComputerPawn(GUISettingss.chessEngine.remotePromotion);
		else if(GUISettingss.chessEngine.IsPromoting)
			ChessManager.isPromotion = true;
		else
			boardManager.PromoteComputerPawn(pieceTypes[(pieceId - 1) % 6]);
		
	}
	
	/// <summary>
	/// The drop: on a valid square the move is played, otherwise the piece goes back to its square.
	/// </summary>
	public virtual void OnMouseUp () {
		
		if(!imPicked)
		return;
		
		imPicked = false;
		
		if(tmpComtrol != null) {
			
			tmpComtrol.SetSelected(false);
			tmpComtrol = null;
			
			if(GUISettingss.chessEngine.IsPlayValid(pieceType + "-" + pieceColor + "-" + boardPos + "-" + possibleDest)) {
				
				GUISettingss.chessEngine.PutMove(boardPos, possibleDest, null, false);
				SendOnline(boardManager, boardPos, possibleDest);
				
				if(GUISettingss.selectionMode == 2 && GUISettingss.isMyTurn)
				GUISettingss.isMyTurn = false;
				
			}
		}
		
		// Update sends it to the new square once it reads the move, else back to its own.
		imMoving = true;
		
		camCon.PlayDrop();
		
		ChessManager.turnComplete = true;
		
	}
	
	/// <summary>
	/// A person's move in online play goes to the opponent; a pawn waiting on the last rank for its
	/// promotion holds it until the dialog adds the piece (ChessManager.PromotePawn).
	/// </summary>
	public static void SendOnline (ChessManager manager, string from, string to) {
		
		if(GUISettingss.selectionMode != 2)
		return;
		
		ChessManager.isPromotion = GUISettingss.chessEngine.IsPromoting;
		manager.onlineMessage = from + "-" + to;
		
	}
	
	public virtual void OnMouseDrag () {
		
	if(GUISettingss.chessEngine.IsFinished && imPicked) {
			
			newz = screenSpace.z + (Input.mousePosition.y - screenSpace.y) * 0.03f * Mathf.Cos(Mathf.Deg2Rad * CameraControl.y) / Mathf.Sin(Mathf.Deg2Rad * CameraControl.y);
			curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, newz);
			curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;
			
			myTransform.position = new Vector3(curPosition.x, myTransform.position.y, myTransform.position.z);
			myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, curPosition.z);
			
			if(tmpComtrol != null)
            tmpComtrol.SetSelected(false);
			
			// Squares are looked up only while the piece is within constOffset of the board centre
			// on both axes; outside, no square is held.
			if(!(Mathf.Abs(myTransform.position.x) > constOffset) && !(Mathf.Abs(myTransform.position.z) > constOffset)) {
			
			possibleDest = ConvertToBoardBlock(ConvertCoordinates(myTransform.position.x, constOffset), ConvertCoordinates(myTransform.position.z, constOffset));
			
			tmpComtrol = board.transform.Find(possibleDest).GetComponent(typeof(SquareControl)) as SquareControl;
			
			
			if(GUISettingss.chessEngine.IsPlayValid(pieceType + "-" + pieceColor + "-" + boardPos + "-" + possibleDest))
			tmpComtrol.SetSelected(true);

		} else {
			
			tmpComtrol = null;
			
		}
			
		}
		
	}
	
	
	
	
	
	
	
	public virtual int ConvertCoordinates (float oldCoord, float conversion) {
		
		// Shifts the coordinate into 0 to 2*constOffset and scales by constLenght, set in Start.
		return Mathf.CeilToInt((oldCoord + conversion) * constLenght);
		
	}
	
	public virtual String ConvertToBoardBlock (int xCoord, int zCoord) {
		
		// xCoord must be 1 or more; 0 indexes lettersCood at -1 and throws.
		return ChessManager.lettersCood[xCoord - 1] + zCoord.ToString();
		
	}
	
	
	
	
	
}
