using System;
using UnityEngine;

[System.Serializable]
public class GUIInstructions : MonoBehaviour
{
	private Vector2 scrollViewVector;
	
	public GUIStyle CustomTextBox;

	private string instructions;
	private string translation;
	
	public GUISkin skinrest;
	
	private int textheight;
	public GUIInstructions()
	{
	    scrollViewVector = Vector2.zero;
	}
	
	public virtual void Start()
	{
		// The thirteen localized paragraphs are joined with blank lines once here, so OnGUI draws
		// this same cached string every frame.
		translation = LanguageManager.GetText("Instructions1")+ "\n\n"+LanguageManager.GetText("Instructions2")+ "\n\n"+LanguageManager.GetText("Instructions3")+ "\n\n"+LanguageManager.GetText("Instructions4")+ "\n\n"+LanguageManager.GetText("Instructions5")+ "\n\n"+LanguageManager.GetText("Instructions6")+ "\n\n"+LanguageManager.GetText("Instructions7")+ "\n\n"+LanguageManager.GetText("Instructions8")+ "\n\n"+LanguageManager.GetText("Instructions9")+ "\n\n"+LanguageManager.GetText("Instructions10")+ "\n\n"+LanguageManager.GetText("Instructions11")+ "\n\n"+LanguageManager.GetText("Instructions12")+ "\n\n"+LanguageManager.GetText("Instructions13");	
		// The height is measured at width 950, the same width as the label and the scroll content,
		// so the content rect ends where the text ends.
		textheight = (int)CustomTextBox.CalcHeight(new GUIContent(translation),950);
	}
		float maxheight;
		float maxwidth;
	private float textscroll;
	
	public virtual void Update()
	{
		
		
			if(PlayIntroSound.mobile)
			{
				foreach(Touch touch in Input.touches)
				{
		            if (touch.phase == TouchPhase.Moved)
		            {
					
						// A finger moving up gives a positive delta.y, which raises the offset and
						// reveals lower text.
						textscroll += touch.deltaPosition.y;
					
					// The offset is kept within 0 to textheight less the view's 440.
					if(textscroll > textheight - 440)
					{
						// If the text is shorter than 440, this bound goes negative and the check
						// below then pins the offset to 0.
						textscroll = textheight - 440;	
					}
					if(textscroll < 0)
					{
						textscroll = 0;	
					}
		            }
				}
				// On mobile this replaces the scroll position every frame, so the offset always
				// follows the touch total.
				scrollViewVector.y = textscroll;
			}
			
			
		
	
	}

	private bool mobile;	
	
	    public virtual void OnGUI () {
	    	
	    	maxwidth = Screen.width;
			maxheight = Screen.height;
			
			if(Screen.width < GUISettingss.widthLimit || PlayIntroSound.mobile)
			{
				// The GUI is scaled uniformly by Screen.width/widthLimit; a width of 960 against the
				// limit of 1280 gives 0.75.
				GUI.matrix = Matrix4x4.TRS(Vector3.zero , Quaternion.AngleAxis(0,new Vector3(0,1,0)) , new Vector3(1f*Screen.width/GUISettingss.widthLimit,1f*Screen.width/GUISettingss.widthLimit,1f));
				maxwidth = GUISettingss.widthLimit;
				// The virtual height keeps the screen's aspect ratio; with a limit of 1280, a
				// 960x540 screen gives 720.
				maxheight = GUISettingss.widthLimit*Screen.height/Screen.width;
			}
			
	    	
	    	
	   		instructions =  translation;



			GUI.skin = skinrest;
			
		// The 1000 by 440 view is centred in the virtual screen.
		scrollViewVector = GUI.BeginScrollView (new Rect (maxwidth/2-500,  maxheight/2-220, 1000, 440), scrollViewVector, new Rect (0, 0, 950, textheight));
		
		// Language index 10 gets right alignment; the shared style is set again on every call
		// before the label is drawn.
		if(GUISettingss.defaultLanguage == 10)
		{
			CustomTextBox.alignment = TextAnchor.UpperRight;	
		}else
		{
			CustomTextBox.alignment = TextAnchor.UpperLeft;	
		}
		
        GUI.Label (new Rect(0,0,950,textheight),instructions,CustomTextBox);
		
        GUI.EndScrollView ();
	   		 
	  	 
	 }
	 
}
