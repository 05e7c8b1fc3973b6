/*
 * Orbits the camera around a target transform. It is driven by touch drag and pinch, right-mouse
 * or space drag, the arrow keys, the A/Z keys and the scroll wheel. It also swings the camera's
 * yaw when other code sets the static isChangeTurn flag. Start loads the grab/drop clips from the
 * ChessRepo on the ChessBoard object and picks which side of the board to face. LateUpdate
 * accumulates yaw x, pitch y and distance, then rebuilds the transform only when one of them
 * changed since the previous frame. The Play methods share the object's single AudioSource.
 */
using UnityEngine;

[System.Serializable]
public class CameraControl : MonoBehaviour {
	
public Transform target;
public float distance;
public float constDegrees;
public float camSpeed;	
	
public AudioClip grab;
public AudioClip drop;
public AudioClip check;
public AudioClip checkmate;
	
/// <summary>
/// Pixel distance between the two touches in the previous pinch frame; zero means there is no
/// baseline yet.
/// </summary>
private float prevdistance;
[System.NonSerialized]
static public  float x;
[System.NonSerialized]
static public  float y;
[System.NonSerialized]
static public  bool  isChangeTurn = false;

 	
/// <summary>
/// Swing progress, grown by deltaTime*camSpeed per frame and reset once it reaches 90.
/// </summary>
private float deltaDegrees = 0.0f;	
/// <summary>
/// Direction of the next swing: true makes yaw decrease.
/// </summary>
private bool turnRight;

/// <summary>
/// Last frame's yaw, pitch and distance, compared in LateUpdate to skip rebuilding an unchanged
/// transform.
/// </summary>
private float prevx;
private float prevy;
private float prevd;
private  GameGUI gameGUI;

private Transform myTransform;

private ChessRepo repo;	
public virtual void  Start (){
	repo = (ChessRepo)GameObject.Find("ChessBoard").GetComponent(typeof(ChessRepo));
	grab = repo.setAudioClipsGrab[GUISettingss.selectionSet];
	drop = repo.setAudioClipsDrop[GUISettingss.selectionSet];
	
    myTransform = transform;
    gameGUI = (GameGUI)GameObject.Find("GameGUI").GetComponent(typeof(GameGUI));
	

    Vector3 angles = transform.eulerAngles;

    x =  angles.y;
    turnRight = true;
	
	// Faces the board from the opposite side (yaw plus 180) for these mode and turn combinations,
	// and reverses the direction of the first swing.
	if (
			(GUISettingss.selectionMode == 2 && GUISettingss.player2 == GUIQuabetix.username)
			||
			(GUISettingss.selectionMode == 0 && (GUISettingss.chessEngine.GameTurn.Equals("computerWhite") || GUISettingss.chessEngine.GameTurn.Equals("black")))
			||
			(GUISettingss.selectionMode == 1 && GUISettingss.chessEngine.GameTurn.Equals("black"))
			)
	{
		x += 180.0f;
		turnRight = false;
	}
    
    y = angles.x;
    // Any inspector distance is overridden; prevd matches it, so only yaw or pitch can trigger the
    // first rebuild.
    distance = 15;
    prevd = distance;
    isChangeTurn = false;
}

public virtual void  PlayGrab (){
	// Skips the clip if any sound is still playing, so grabs never cut each other off; the random
	// pitch varies each one.
	if(!GetComponent<AudioSource>().isPlaying){
		GetComponent<AudioSource>().clip = grab;
		GetComponent<AudioSource>().pitch = Random.Range(0.8f, 1.3f);
		GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
		GetComponent<AudioSource>().Play();
		}

}

public virtual void  PlayDrop (){
	if(!GetComponent<AudioSource>().isPlaying){
		GetComponent<AudioSource>().clip = drop;
		GetComponent<AudioSource>().pitch = Random.Range(0.3f, 0.6f);
		GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
		GetComponent<AudioSource>().Play();
	}
}


 /// <summary>
 /// Interrupts whatever is playing and leaves volume at its last set value.
 /// </summary>
 public virtual void  PlayCheck (){
	 	GetComponent<AudioSource>().clip = check;
		GetComponent<AudioSource>().pitch =1.0f;
		GetComponent<AudioSource>().Play();
	}

 public virtual void  PlayCheckMate (){
	 	GetComponent<AudioSource>().clip = checkmate;
		GetComponent<AudioSource>().pitch =1.0f;
		GetComponent<AudioSource>().Play();
	}

    public virtual void LateUpdate() {
		
        if (Input.touchCount > 0) {
            if (Input.touchCount == 1) {
                // One finger ends a pinch, so the next one starts without a baseline.
                prevdistance = 0;
                if (Input.GetTouch(0).phase == TouchPhase.Moved) {			
                    Vector2 delta = Input.GetTouch(0).deltaPosition;
                    x += delta.x * 1.0F;
                    y -= delta.y * 1.0F;
                    // Touch drag clamps pitch to 45..90, while mouse and keys use 40..90.
                    y = ClampAngle(y, 45, 90);
                }
            }

            if (Input.touchCount == 2) {
                // Store both touches.
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved) {    
                    Vector2 touch1 = Input.GetTouch(0).position;
                    Vector2 touch2 = Input.GetTouch(1).position;
        
                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float touchDelta = (touch1 - touch2).magnitude;
                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff;
                    // The first pinch frame only records a baseline. Example: fingers moving from
                    // 300 to 350 px apart give a diff of 50, so distance drops by 1.0 and the
                    // camera zooms in.
                    if (prevdistance == 0) {
                        deltaMagnitudeDiff = 0;
                    } else {
                        deltaMagnitudeDiff = touchDelta - prevdistance;
                        distance -= deltaMagnitudeDiff * 0.02f;
                    }			
              	   prevdistance = touchDelta;
                }
            }
        } else {
            prevdistance = 0;
            // Mouse and keyboard are read only when no finger is touching.
            if ( Input.GetMouseButton(1) || Input.GetKey("space")) {
                
                    x += Input.GetAxis("Mouse X") * 4.0f;
                    y -= Input.GetAxis("Mouse Y") * 4.0f;
				    y = ClampAngle(y, 40, 90);
			}
			
			
			if(Input.GetKey("up")){
                y += constDegrees * Time.deltaTime*camSpeed;
                y = ClampAngle(y, 40, 90);
			}
			if(Input.GetKey("down")){
                y -= constDegrees * Time.deltaTime*camSpeed;
                y = ClampAngle(y, 40, 90);
			}
			// Left/right rotation is ignored while any Ctrl or Cmd key is held.
			if( !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl) && !Input.GetKey("left cmd") && !Input.GetKey("right cmd") && Input.GetKey("left") ){
                x += constDegrees * Time.deltaTime*camSpeed;
                y = ClampAngle(y, 40, 90);
			}
			if( !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl) && !Input.GetKey("left cmd") && !Input.GetKey("right cmd") && Input.GetKey("right")){
                x -= constDegrees * Time.deltaTime*camSpeed;      
                y = ClampAngle(y, 40, 90);				
			}
			
			// A/Z zoom is disabled while chat is shown or text entry is allowed.
			if(Input.GetKey("a") && !GUINavegation.showchat && !gameGUI.allowText){	
				distance += constDegrees * Time.deltaTime*camSpeed;
			}
			if(Input.GetKey("z")&& !GUINavegation.showchat && !gameGUI.allowText){
				distance -= constDegrees * Time.deltaTime*camSpeed;
			}
	
          // Scroll is scaled by the current distance, so zoom is proportional: at distance 10, an
          // axis value of 1 with deltaTime 0.02 subtracts 1.
          distance = distance + -(Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * 5) * Mathf.Abs(distance);
	
		}


        if (distance != prevd || x != prevx || y != prevy) { 
            // Distance is clamped to 7..22 here. The camera then sits that far behind the target
            // along its own forward axis, so it keeps looking at the target.
            if (distance > 22) distance = 22;
            if (distance < 7) distance = 7;  
            Quaternion rotation = Quaternion.Euler(y, x, 0);
            Vector3 position = rotation*new Vector3(0.0f, 0.0f, -distance) + target.position;
            transform.rotation = rotation;
            transform.position = position;            
        }

		
		// Stored after clamping, so a clamped distance compares equal on the next frame.
		prevx = x;
		prevy = y;
		prevd = distance;
		


        //////////// Rotate Camera when change turn

        if (isChangeTurn && deltaDegrees < 90.0f) {
            if (turnRight ) x -= constDegrees * Time.deltaTime * camSpeed;  
            else x += constDegrees * Time.deltaTime * camSpeed;  
            
            y = ClampAngle(y, 40, 90);
            deltaDegrees += (Time.deltaTime * camSpeed);
        }
        
        if (deltaDegrees >= 90.0f) {
            deltaDegrees = 0.0f;
            // Snaps yaw to exactly 180 or 0 to drop accumulated drift, and flips the direction so
            // the next swing turns back.
            x = turnRight? 180 : 0;
			isChangeTurn = false;
            turnRight = !turnRight;
            
        }
        //////////// End Rotate Camera when change turn
    }

    /// <summary>
    /// Wraps by at most one 360 step before clamping. For example, -370 becomes -10, which a min of
    /// 40 then clamps to 40.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max) {
        if (angle < -360) angle += 360;
        if (angle > 360) angle -= 360;
        return Mathf.Clamp(angle, min, max);
		
    }
	
}
