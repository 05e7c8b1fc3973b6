/*
 * Works like SquareControl and also lets the player move by clicking, with the chosen origin kept
 * in ChessManager.selectedSquare. A first click on a square the engine accepts selects it. A later
 * click on a valid destination plays the move and sends it online, and a click on another valid
 * square moves the selection there. Hovering lights valid destinations except on mobile, leaving a
 * square unlights it, and the origin stays lit.
 */
using UnityEngine;

[System.Serializable]
public class SquareControlClick : MonoBehaviour {

	public Texture2D neutralTexture;
	public Texture2D selectedTexture;
	public Texture2D checkTexture;
	
	private Transform myTransform;
	private Renderer myRenderer;
	private bool isSelected;
	private bool isCheck;
	private string myName;
	
	private ChessManager manager;
	
	// Use this for initialization
	public virtual void Start () {
		
		manager = (GameObject.Find("ChessBoard").GetComponent(typeof(ChessManager)) as ChessManager);
		
		myTransform = transform;
		myRenderer = GetComponent<Renderer>();
		
		myName = gameObject.name;
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
		if(isSelected || isCheck)
		myTransform.Rotate(Vector3.up * Time.deltaTime * 200);
		else
		myTransform.rotation = Quaternion.identity;
		
		if(!isCheck && GUISettingss.chessEngine.checkedSquare.Equals(myName))
		SetCheck(true);
		else
		if(isCheck && !GUISettingss.chessEngine.checkedSquare.Equals(myName))
		SetCheck(false);
		
		// Whoever clears selectedSquare, the square that is still lit turns its highlight off here
		// on the next frame.
		if(string.IsNullOrEmpty(manager.selectedSquare) && isSelected)
			SetSelected(false);
		
	}
	
	public virtual void OnMouseDown () {
		
		if(!GUISettingss.isMyTurn)
		return;
		
		if(!string.IsNullOrEmpty(manager.selectedSquare)) {
			
			// Destination is tested before IsSquareValid, so a square that passes both tests is
			// played to, not selected.
			if(GUISettingss.chessEngine.IsDestinationValid(manager.selectedSquare, myName)) {
				
				GUISettingss.chessEngine.PutMove(manager.selectedSquare, myName, null, false);
				PieceControl.SendOnline(manager, manager.selectedSquare, myName);
				
				// Clearing the origin lets each lit square drop its highlight in its next Update.
				manager.selectedSquare = null;
				
				if(GUISettingss.selectionMode == 2 && GUISettingss.isMyTurn)
				GUISettingss.isMyTurn = false;//PORQUE SOH NESE MODO
				
			} else if(GUISettingss.chessEngine.IsSquareValid(myName)) {
				//ISSO MANTEM INVALIDO PARA O MOVIMENTO DA PEÇA
				(myTransform.parent.Find(manager.selectedSquare).GetComponent(typeof(SquareControlClick)) as SquareControlClick).SetSelected(false);
				
				SetSelected(true);
				manager.selectedSquare = myName;
				
			}
			
		} else if(GUISettingss.chessEngine.IsSquareValid(myName)) {
			
			SetSelected(true);
			manager.selectedSquare = myName;
			
		}
		
	}
	
	
	public virtual void OnMouseOver () {
		
		if(!string.IsNullOrEmpty(manager.selectedSquare) && !manager.selectedSquare.Equals(myName) && !isSelected && 
		!PlayIntroSound.mobile && GUISettingss.chessEngine.IsDestinationValid(manager.selectedSquare, myName)) {
			
			SetSelected(true);
		
		}
		
	}
	
	public virtual void OnMouseExit () {
		
		if(!string.IsNullOrEmpty(manager.selectedSquare) && !manager.selectedSquare.Equals(myName) && isSelected) {
			
			SetSelected(false);
		
		}
		
	}
	
	
	public virtual void SetSelected (bool selected) {
		
		if(!isCheck && isSelected != selected) {
			isSelected = selected;
			
			myRenderer.material.mainTexture = (isSelected ? selectedTexture : neutralTexture);
		}
		
		
	}
	
	public virtual void SetCheck (bool check) {
		
		if(!isSelected && isCheck != check) {
			isCheck = check;
			
			myRenderer.material.mainTexture = (isCheck ? checkTexture : neutralTexture);
		}
		
	}
	
}
