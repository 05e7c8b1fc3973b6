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
				myTransform.position = (new Vector3((float)myTransform.position.x, (float)myTransform.position.y + 2.0f, (float)myTransform.position.z));
				
				
				
				camCon.PlayGrab();
				
				
				// Depth is corrected by cot of the camera pitch, with 0.017453292 the
				// degrees-to-radians factor; a pitch of 0 divides by zero.
				newz = screenSpace.z + (Input.mousePosition.y - screenSpace.y) * 0.03f * Mathf.Cos(0.017453292f * CameraControl.y) / Mathf.Sin(0.017453292f * CameraControl.y);
				offset = myTransform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, newz));
				
				imPicked = true;
				
				ChessManager.turnComplete = false;

			}

	}
	
	public virtual void OnMouseDrag () {
		
	if(GUISettingss.chessEngine.IsFinished && imPicked) {
			
			newz = screenSpace.z + (Input.mousePosition.y - screenSpace.y) * 0.03f * Mathf.Cos(0.017453292f * CameraControl.y) / Mathf.Sin(0.017453292f * CameraControl.y);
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
		
		// Shifts the coordinate into 0 to 2*constOffset and scales by constLenght; constLenght is
		// never set here, so it stays 0 unless assigned elsewhere.
		return Mathf.CeilToInt((oldCoord + conversion) * constLenght);
		
	}
	
	public virtual String ConvertToBoardBlock (int xCoord, int zCoord) {
		
		// xCoord must be 1 or more; 0 indexes lettersCood at -1 and throws.
		return ChessManager.lettersCood[xCoord - 1] + zCoord.ToString();
		
	}
	
	
	
	
	
}
