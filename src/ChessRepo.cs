/*
 * Maps a style index to one of six piece sets or six matching ghost sets, all assigned in the
 * Inspector. Indices 0 to 4 pick sets 1 to 5, and every other value, whether negative or above 4,
 * falls to the sixth set, so no index is out of range here.
 */
using UnityEngine;

[System.Serializable]
public class ChessRepo : MonoBehaviour {

	public GameObject[] set1;	
	public GameObject[] set2;
	public GameObject[] set3;
	public GameObject[] set4;
	public GameObject[] set5;
	public GameObject[] set6;
	public GameObject[] ghostSet1;
	public GameObject[] ghostSet2;
	public GameObject[] ghostSet3;
	public GameObject[] ghostSet4;
	public GameObject[] ghostSet5;
	public GameObject[] ghostSet6;
	public AudioClip[] setAudioClipsGrab;
	public AudioClip[] setAudioClipsDrop;
	
	public virtual GameObject[] GetChessSet (int setIndex) {

		switch (setIndex) { 
						
			case 0:
				return set1;
				
			case 1:
				return set2;
			
			case 2:
				return set3;
				
			case 3:
				return set4;
				
			case 4:
				return set5;
				
			default:
				return set6;
				
			}
		
	}
	
	public virtual GameObject[] GetGhostSet (int setIndex) {		
		
		switch (setIndex) { 
		
			case 0:
				return ghostSet1;
			
			case 1:
				return ghostSet2;
			
			case 2:
				return ghostSet3;
				
			case 3:
				return ghostSet4;
				
			case 4:
				return ghostSet5;
				
			default:
				return ghostSet6;
				
			}
		

	}
}
