/*
 * Shows a rotating preview of the chosen piece set and its board, both placed at this object's
 * position. Start builds both, and Update rebuilds either one when GUISettingss.selectionSet or
 * selectionBoard differs from last frame's value. Each rebuild destroys the old instance first. A
 * ChessRepo is needed on the same GameObject.
 */
using UnityEngine;

[System.Serializable]
public class StyleChanger : MonoBehaviour {

	private Transform myTransform;
	private ChessRepo chessRepo;
	
	private GameObject[] mySet;
	private int prevstyle;
	private int prevBoardStyle;
	
	private GameObject board;
	private GameObject piece;
	
	// Use this for initialization
	public virtual void Start () {
		prevstyle = GUISettingss.selectionSet;
		
		chessRepo = GetComponent(typeof(ChessRepo)) as ChessRepo;
		
		myTransform = transform;
		
		ChangeStyle();
		ChangeBoardStyle();
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
		if(prevstyle != GUISettingss.selectionSet)
			ChangeStyle();
		
		if(prevBoardStyle != GUISettingss.selectionBoard)
			ChangeBoardStyle();
		
		piece.transform.Rotate(0, -Time.deltaTime * 80, 0);
		
		prevstyle = GUISettingss.selectionSet;
		prevBoardStyle = GUISettingss.selectionBoard;
	}
	
	public virtual void ChangeStyle () {
		
		if(piece)
		Destroy(piece);
			
			mySet = chessRepo.GetChessSet(GUISettingss.selectionSet);
		
			// Element 3 of the set is the preview piece, shown at five times scale. Its
			// PieceControl is removed so it follows no engine moves and takes no drags.
			piece = Instantiate(mySet[3], myTransform.position, Quaternion.identity);
			
			piece.transform.localScale = new Vector3(5, 5, 5);
			
				Destroy(piece.GetComponent("PieceControl"));
		
		
	}
	
	public virtual void ChangeBoardStyle () {
		
		if(board)
		Destroy(board);
			
			// The board prefab is element 0 of the set that selectionBoard picks.
			mySet = chessRepo.GetChessSet(GUISettingss.selectionBoard);
		
			board = Instantiate(mySet[0], myTransform.position, Quaternion.identity);
			
		
	}
	
}
