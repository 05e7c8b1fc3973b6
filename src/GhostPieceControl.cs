/*
 * Flies a ghost piece 1.5 units above the board from square strFrom to square strTo, found by name
 * under ChessBoard. Each frame it lerps from where it is with a factor that grows by 0.3 per
 * second (1 after about 3.3 s). It destroys itself within 0.6 units of the end.
 */
using UnityEngine;

[System.Serializable]
public class GhostPieceControl : MonoBehaviour {
	
	public string strFrom;
	public string strTo;
	private float movSpeed;
	private Transform myTransform;
	private Transform board;
	private Vector3 endPoint;
	private Vector3 myDir;
	
	private float startTime;
	
	public GhostPieceControl () {
		 movSpeed = 8;//manual control of the speed
	}
	
	public virtual void Start () {
		
		myTransform = transform;
		
		board = GameObject.Find("ChessBoard").transform;
		
		myTransform.position = board.Find(strFrom).position + new Vector3(0f, 1.5f, 0f);
		endPoint = board.Find(strTo).position + new Vector3(0f, 1.5f, 0f);
		
		myDir = (endPoint - myTransform.position).normalized;
		
		startTime = Time.time;
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
		//Enhancement on the movement of the Ghosted Piece	
		myTransform.position = Vector3.Lerp(myTransform.position, endPoint, (Time.time - startTime) * 0.3f);
		
		if((endPoint - myTransform.position).magnitude <= 0.6f)
		Destroy(gameObject);
		
	}
}
