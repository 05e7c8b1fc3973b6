using UnityEngine;

[System.Serializable]
public class FasterRender : MonoBehaviour {
	
	public Light theLight;
	public GameObject refProbe;
	// Use this for initialization
	public virtual void Start () {
		
		if(GUISettingss.fasterRender) refProbe.SetActive(false); 
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
	// Outside the Settings scene the probe is only ever switched off in Start, never turned back
	// on.
	if(Application.loadedLevelName == "Settings") {
		if(GUISettingss.fasterRender) refProbe.SetActive(false);
	else
		refProbe.SetActive(true); 
		}
		
	}
}
