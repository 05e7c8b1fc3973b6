/*
 * Highlights one board square by texture and spin: it turns while selected or in check and snaps
 * back to identity otherwise. Check follows the engine's checkedSquare matched against the
 * GameObject's name. SetSelected does nothing while the square is in check, and SetCheck does
 * nothing while it is selected, so a selected square shows check only after it is deselected, on
 * the next Update.
 */
using UnityEngine;

[System.Serializable]
public class SquareControl : MonoBehaviour {

	public Texture2D neutralTexture;
	public Texture2D selectedTexture;
	public Texture2D checkTexture;
	
	private Transform myTransform;
	private Renderer myRenderer;
	private bool isSelected;
	private bool isCheck;
	private string myName;
	
	
	// Use this for initialization
	public virtual void Start () {
		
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
