/*
 * Runs the intro scene. It plays the attached audio and restores saved settings and the saved game
 * from PlayerPrefs into static GUISettingss fields. It rebuilds the chess engine and move list,
 * then checks the stored email and key code through one of three server checks: subscription,
 * pay-per-play or per-game key. Start launches the InitializeGame coroutine, which sets allchecks
 * only after its last yield. Update waits for that flag, the audio ending and
 * LanguageManager.allDone before loading the next scene, or forces the load after a timeout. OnGUI
 * draws messageString, which the checks fill with localized text, and a download button when the
 * published major version differs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;

[System.Serializable]
public class PlayIntroSound : MonoBehaviour
{
	public GUIStyle CustomText;
	/// <summary>
	/// Drawn by OnGUI every frame; stays empty unless a license check assigns a localized message.
	/// </summary>
	string messageString=string.Empty;
	/// <summary>
	/// Raw server reply, reduced to its second '&gt;'-separated field, then compared with "Error",
	/// empty, "Unassigned" and this device's identifiers.
	/// </summary>
	string theresult;
	/// <summary>
	/// publishedversion and publmayorversion start as copies of gameversion and mayorversion and
	/// are replaced by downloaded text only when appStore is NoStore.
	/// </summary>
	public static string publishedversion;
	public static string mayorversion;
	public static string publmayorversion;
	public static string theemail=string.Empty;
	public static string thecode=string.Empty;
	public static string gameversion="5.1.0.0";
	public static string gameNameKEY="Chess";//Change every game
	public static string gameNameURL="Chess";//Change every game
	public static string gameNameZIP="Chess";//Change every game
	/// <summary>
	/// False from Start until InitializeGame reaches its end; Update will not leave the scene
	/// before then, except through the timeout.
	/// </summary>
	public static bool allchecks;
	public GUISkin skinrest;
	
	public AppStore appStore;
	public static bool mobile;
	
	/// <summary>
	/// Each asset is written as "&lt;name&gt;.pgn" into filesPath, but only when that folder is
	/// first created.
	/// </summary>
	public TextAsset[] players;
	public static string filesPath;

	public virtual void Awake()
	{
		// Relies on the numeric order of the AppStore members: values above NoStore and below 6
		// set GUIAbout.unibill.
		if (appStore > AppStore.NoStore && (int)appStore < 6)
			GUIAbout.unibill = true;
		else
			GUIAbout.unibill = false;
			
		GUIAbout.appStore = appStore;
	}

	public virtual void Start()
	{
		// On Android and iPhone the mobile flag is set and filesPath is chosen by the platform
		// checks below; every other platform uses a folder under the user profile. mobile is
		// static and is never set back to false here.
		if ( (Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer) )
		{ 
			mobile = true;
		}
		else
			filesPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Library/Application Support/quabeTix Games/Chess/Game States";	
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			filesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),"Documents") + "/ChessGames";				
		}		
		
		if (Application.platform == RuntimePlatform.Android)
		{
			filesPath = Application.persistentDataPath + "/ChessGames";							
		}				
		
		gameversion = "5.1.0.0";
		mayorversion = "12";		
		allchecks = false;
		// The coroutine runs synchronously up to its first yield, so all settings, the engine and
		// the play list are loaded before the folder check below.
		StartCoroutine(InitializeGame());
		
		// Existing folders are left untouched, so user games are never overwritten; deleting the
		// folder seeds it again from players.
		if (!Directory.Exists(filesPath))
		{		
			Directory.CreateDirectory(filesPath);
			
			foreach (TextAsset ua in players)
				File.WriteAllText(filesPath + "/" + ua.name + ".pgn", ua.text);
		}
	}
	
	//Starts game after few seconds
	public virtual IEnumerator InitializeGame()
	{
		// Update waits for this clip to finish before changing scene.
		if (!GetComponent<AudioSource>().isPlaying)
			GetComponent<AudioSource>().Play();
		
		publishedversion = gameversion;
		publmayorversion = mayorversion;
		GUIAbout.coincharged = false;
		theemail=string.Empty;
		thecode=string.Empty;		
		
		
		// The default string holds three '*'-separated parts that are split before
		// FillStateWithString; it must keep the same layout as the reset value used for mode 2.
		GUISettingss.chessBoardState = PlayerPrefs.GetString("BoardState", "99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,-41,-21,-31,-80,-90,-32,-22,-42,99,99,-11,-12,-13,-14,-15,-16,-17,-18,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,11,12,13,14,15,16,17,18,99,99,41,21,31,80,90,32,22,42,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99*True,True,True*True,True,True");
		GUISettingss.chessPlayList = PlayerPrefs.GetString("PlayList", string.Empty);
		GUISettingss.chessSANPlayList = PlayerPrefs.GetString("SANPlayList", string.Empty);
		GUISettingss.chessPlayerTimes = PlayerPrefs.GetString("PlayerTimes", "0-0");
		GUISettingss.chessPassant = PlayerPrefs.GetString("Passant", "0");
		GUISettingss.chessTurn = PlayerPrefs.GetString("Turn", "white");
		GUISettingss.chessAgainstComputer = PlayerPrefs.GetString("AgainstComputer", "True");
		GUISettingss.chessCheck = PlayerPrefs.GetString("Check", "False");
		GUISettingss.selectionMode = PlayerPrefs.GetInt("SelectionMode", 0);
		GUISettingss.selectionSet = PlayerPrefs.GetInt("SelectionSet", 2);
		GUISettingss.selectionBoard = PlayerPrefs.GetInt("SelectionBoard", 2);
		GUISettingss.selectionLevel = PlayerPrefs.GetInt("SelectionLevel", 0);
		GUISettingss.player1 = PlayerPrefs.GetString("Player1", "Player 1");
		GUISettingss.player2 = PlayerPrefs.GetString("Player2", "Computer");
		GUIQuabetix.username = PlayerPrefs.GetString("Username", string.Empty);
		GUIQuabetix.password = PlayerPrefs.GetString("Password", string.Empty);	
		
		// Drag-and-drop defaults to off on mobile and on elsewhere; a stored 1 means enabled.
		if (mobile)
			GUISettingss.useDragDrop = PlayerPrefs.GetInt("UseDragDrop", 0)==1;
		else
			GUISettingss.useDragDrop = PlayerPrefs.GetInt("UseDragDrop", 1)==1;

		GUISettingss.fasterRender = PlayerPrefs.GetInt("FasterRender", 0)==1;
		GUISettingss.volumeFX = PlayerPrefs.GetFloat("VolumeFX", 1.0f);
		GUISettingss.volumeBG = PlayerPrefs.GetFloat("VolumeBG", 0.5f);
		GUISettingss.colorSelection = PlayerPrefs.GetInt("PieceColor", 0);
		GUISettingss.round = PlayerPrefs.GetInt("Round", 0);
		
		// GetInt returns 0 when the key is missing, so the first launch stores 1 and each launch
		// adds one.
		Analytiks.runs = PlayerPrefs.GetInt("Runs");
		Analytiks.runs++;
		PlayerPrefs.SetInt("Runs", Analytiks.runs);
		Analytiks.totalsessions = PlayerPrefs.GetInt("TotalSessions");
		
		// The index starts at 0, or 5 for TresDm, and is then overridden by the last of the first
		// 12 langNames entries that equals the system language name. For example, a match at index
		// 3 gives 3 even on TresDm. A saved "Language" value overrides both.
		int defaultlang = 0;
		if (appStore==AppStore.TresDm)
			defaultlang = 5;//Default language is the 6th on langNames for 3DMarkets
		
		string systemlang = Application.systemLanguage.ToString();
		for (int i=0; i<12; i++)
			if (LanguageManager.langNames[i]==systemlang)
				defaultlang = i;
		
		GUISettingss.defaultLanguage = PlayerPrefs.GetInt("Language", defaultlang); 
		// LoadLanguage runs as its own coroutine; Update also waits for LanguageManager.allDone.
		StartCoroutine(LanguageManager.LoadLanguage(GUISettingss.defaultLanguage));
		
		string langvs = "Arabic,1\nChinese,1\nEnglish,1\nFrench,1\nGerman,1\nHindi,1\nItalian,1\nJapanese,1\nKorean,1\nPortuguese,1\nRussian,1\nSpanish,1";
		GUISettingss.langsVersions = PlayerPrefs.GetString("LangVersions", langvs); 
		// A stored list shorter than 50 characters is discarded in favour of the built-in list.
		if (GUISettingss.langsVersions.Length<50)
			GUISettingss.langsVersions = langvs;
		if (GUISettingss.langsVersions == null)
			GUISettingss.langsVersions = langvs;
	
		try
		{
			// ToSByte throws for text that is not an integer in -128..127, for example "200", and
			// the en passant value then falls back to "0".
			Convert.ToSByte(GUISettingss.chessPassant);
		}
		catch(Exception)
		{
			GUISettingss.chessPassant = "0";
		}
		
		//TwoDevices or PlayAcrrosNetwork
		if (GUISettingss.selectionMode == 2)
		{
			// A saved game from mode 2 is never resumed: the starting position and empty lists are
			// restored, and the mode drops to 0.
			GUISettingss.chessBoardState = "99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,-41,-21,-31,-80,-90,-32,-22,-42,99,99,-11,-12,-13,-14,-15,-16,-17,-18,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,11,12,13,14,15,16,17,18,99,99,41,21,31,80,90,32,22,42,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99*True,True,True*True,True,True";
			GUISettingss.chessPlayList = string.Empty;
			GUISettingss.chessSANPlayList = string.Empty;
			GUISettingss.chessPlayerTimes = "0-0";
			GUISettingss.chessPassant = "0";
			GUISettingss.chessTurn = "white";
			GUISettingss.chessAgainstComputer = "True";
			GUISettingss.chessCheck = "False";		
			GUISettingss.selectionMode = 0;
		}
		else if (GUISettingss.selectionMode == 0)
		{
			// Keeps "Computer" on the side opposite the chosen colour. With colorSelection 0,
			// player1 "Computer" and player2 "Player 1", the names swap so player1 becomes "Player
			// 1".
			if (GUISettingss.colorSelection == 0 && GUISettingss.player1 == "Computer")
			{
				GUISettingss.player1 = GUISettingss.player2;
				GUISettingss.player2 = "Computer";				
			}
			else if (GUISettingss.colorSelection == 1 && GUISettingss.player2 == "Computer")
			{
				GUISettingss.player2 = GUISettingss.player1;
				GUISettingss.player1 = "Computer";
			}
		}
		
		if (GUISettingss.selectionMode < 2)
		{
			// Modes 0 and 1 always give player1 white.
			GUISettingss.colorPlayer1 = "white";
			GUISettingss.colorPlayer2 = "black";
		}

		GUISettingss.chessEngine = new ChessClassicEngine();
		// The state string must contain at least two '*' separators, or boardaux[2] is out of
		// range.
		string[] boardaux = GUISettingss.chessBoardState.Split('*');			
		GUISettingss.chessEngine.FillStateWithString(boardaux[0], boardaux[1], boardaux[2], GUISettingss.chessPassant, GUISettingss.chessCheck.Equals("True"), GUISettingss.chessTurn, GUISettingss.chessAgainstComputer.Equals("True"));
		
		// Must run after chessEngine is created, because PopulatePlayList may call Restart on it.
		PopulatePlayList();
		
		theemail = PlayerPrefs.GetString("Email", string.Empty);
		thecode = PlayerPrefs.GetString("KeyCode", string.Empty);
		
		yield return new WaitForSeconds(1 * Time.timeScale);//Change or remove for Ethernet Connections	
		
		//IF EMAIL EXIST
		if (theemail.Length > 6)
		{
			string passwor = GUIAbout.generatePassword(theemail, "Subscription");				

			WWW www = null;
			string[] info = null;
			string linklogo = null;
			string lenddate = null;
			string thetype = null;
			string[] MacAddress;
			// On mobile the array holds one null entry, so Containss never matches an uppercased
			// reply and only deviceUniqueIdentifier can match.
			if (mobile)
				MacAddress = new string[1];
			else
				MacAddress = MacFinder.GetMacAddress();
			
			// Keys are tried in order: subscription, then pay-per-play, then the per-game key,
			// each by comparing generatePassword(email, label) with the stored code.
			if (passwor==thecode)
			{
				//GET SUBSCRIPTION STATUS
				WWWForm form = new WWWForm(); //here you create a new form connection
				form.AddField("id","null"); //Submiting data to check subscription
				form.AddField("Key", thecode); //Submiting data to check subscription			
			
				// Posts id and Key; the following yield suspends until the request completes or
				// fails.
				www = new WWW(GUIAbout.thesaddress, form);

				yield return www;
				if (!string.IsNullOrEmpty(www.error))//Check internet connection
					theresult = "Error";
				else
				{
					theresult = www.text; //this is the content of the web page you are loading (in it's raw format)			
					if (theresult != null && theresult != string.Empty)
					{					
						// The reply has "<br" removed and is split on '>'. For "a>DEV1>X>VALID",
						// theresult becomes "DEV1", linklogo "X" and lenddate "VALID".
						theresult = theresult.Replace("<br", string.Empty);
						info = theresult.Split('>');
						theresult = info[1];
						linklogo = info[2];
						lenddate = info[3];
					}
				}
				
				// A second request, after a two-second wait, is made only when theresult is still
				// null after the first.
				if (theresult == null)
				{
					www = new WWW(GUIAbout.thesaddress, form);
					yield return new WaitForSeconds(2 * Time.timeScale);
					yield return www;
					if (!string.IsNullOrEmpty(www.error))
						theresult = "Error";
					else
					{
						theresult = www.text;
						if (theresult != null && theresult != string.Empty)
						{					
							theresult = theresult.Replace("<br", string.Empty);
							info = theresult.Split('>');
							theresult = info[1];
							linklogo = info[2];
							lenddate = info[3];
						}
					}
				}				
				
				if (theresult == string.Empty)
					messageString = LanguageManager.GetText("IntroNotRegistered");
				
				if (theresult == "Error")
					messageString = LanguageManager.GetText("IntroValidate");
				
				//IF DEVICE IS REGISTERED AND NOT EXPIRED SET AS SUBSCRIBER
				if (Containss(MacAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
				{
					if (lenddate == "EXPIRED") 
					{
						messageString = LanguageManager.GetText("IntroExpired");					
					}
				}

				if (Containss(MacAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
				{
					if (lenddate == "VALID") 
					{
						// Only a matching device with "VALID" unlocks, and it stores the third
						// field as GUIAbout.expiration.
						GUIAbout.unlocked = true;
						GUIAbout.expiration = linklogo;
					}
				}
				
				// Any other non-empty reply apart from "Error" and "Unassigned" means the key
				// belongs to a different device.
				if ( (theresult != null) && (theresult != "Error") &&  (!Containss(MacAddress,theresult.ToUpper()))  &&  (theresult != SystemInfo.deviceUniqueIdentifier)  &&  (theresult != string.Empty)  &&  (theresult != "Unassigned"))
				{
					messageString = LanguageManager.GetText("IntroComputer");
				}
				
				Debug.Log("Subscription Unlocked: " + (GUIAbout.unlocked));
				
			}
			else
			{//IF PAY PER PLAY VALID
				// The coin count is cleared first, so every failed path leaves it at 0.
				GUIAbout.koins = 0;
				
				string passwrd = GUIAbout.generatePassword(theemail, "PayPerPlay");
				int koins = 0;
			
				if (passwrd == thecode)
				{
					WWWForm form = new WWWForm(); //here you create a new form connection
					form.AddField("id","null"); //Submiting data to check payperplay
					form.AddField("Key", thecode); //Submiting data to check payperplay
				
					www = new WWW(GUIAbout.thepaddress, form);
					
					yield return www;
					if (!string.IsNullOrEmpty(www.error))
						theresult = "Error";
					else
					{
						theresult = www.text; //this is the content of the web page you are loading (in it's raw format)			
						if (theresult != null && theresult != string.Empty)
						{
							theresult = theresult.Replace("<br", string.Empty);
							info = theresult.Split('>');
							theresult = info[1];
							// The third field is the coin count; int.Parse throws if it is not
							// numeric.
							koins = int.Parse(info[2]);
						}
					}
					
					if (theresult == null)
					{
						www = new WWW(GUIAbout.thepaddress, form);
						yield return new WaitForSeconds(2 * Time.timeScale);
						yield return www;
						if (!string.IsNullOrEmpty(www.error))
							theresult = "Error";
						else
						{
							theresult = www.text;
							if (theresult != null && theresult != string.Empty)
							{
								theresult = theresult.Replace("<br", string.Empty);
								info = theresult.Split('>');
								theresult = info[1];
								koins = int.Parse(info[2]);
							}
						}
					}	
					
					if (theresult == string.Empty)
						messageString = LanguageManager.GetText("IntroNotRegistered");
					
					if (theresult == "Error")
						messageString = LanguageManager.GetText("IntroCoinsValidate");

					if (Containss(MacAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier)
					{
						GUIAbout.koins = koins;
						
						// A matched device with fewer than one coin gets the finished message and
						// a count of 0.
						if (koins < 1)
						{
							messageString = LanguageManager.GetText("IntroCoinsFinished");
							GUIAbout.koins = 0;
						}
					}
						
					if ( (theresult != null) && (theresult != "Error") &&  (!Containss(MacAddress,theresult.ToUpper()))  &&  (theresult != SystemInfo.deviceUniqueIdentifier)  &&  (theresult != string.Empty)  &&  (theresult != "Unassigned"))
					{
						messageString = LanguageManager.GetText("IntroComputer");
					}	
					
					Debug.Log("Koins Unlocked: " + (GUIAbout.koins));
				
				}
				else
				{//IF MARKET VALID UNLOCK IT
				
					// Last attempt: the per-game key derived from gameNameKEY.
					passwrd = GUIAbout.generatePassword(theemail, gameNameKEY);
					
					if (passwrd != thecode) 
					{
						GUIAbout.unlocked = false;
						
						// Stores using unibill suppress the wrong-key message.
						if (!GUIAbout.unibill)
							messageString = LanguageManager.GetText("IntroEmailKeyCode");//if wrong show email or code incorrect
					}
					else
					{//YOUR APP STORE SUBSCRIPTION VALID
						// The dashboard player unlocks without contacting the server.
						if (Application.platform == RuntimePlatform.OSXDashboardPlayer)
						{
							GUIAbout.unlocked = true;
						}
						else
						{						
							WWWForm form = new WWWForm(); //here you create a new form connection
							form.AddField("id","null"); //Submiting data to check subscription
							form.AddField("Game", gameNameKEY); //Submiting data to check subscription
							form.AddField("Key", thecode); //Submiting data to check subscription			
							
							// This request also sends Game, and the reply is compared whole,
							// without '>' splitting.
							www = new WWW(GUIAbout.themaddress, form);		
							
							yield return www;
							if (!string.IsNullOrEmpty(www.error))
								theresult = "Error";
							else
								theresult = www.text; //this is the content of the web page you are loading (in it's raw format)			
							
							if (theresult == null)
							{
								www = new WWW(GUIAbout.themaddress, form);
								yield return new WaitForSeconds(2 * Time.timeScale);
								yield return www;
								if (!string.IsNullOrEmpty(www.error))
									theresult = "Error";
								else
									theresult = www.text;
							}
							
							//IF REGISTERED UNLOCKED
							if (theresult == string.Empty)
							{
								messageString = LanguageManager.GetText("IntroNotRegistered");							
								GUIAbout.unlocked = false;
							}
							
							// A network error unlocks, so an offline launch is not blocked; an
							// empty reply locks.
							if (theresult == "Error")//IF NO INTERNET CONNECTION DONT INTERRUPT
								GUIAbout.unlocked = true;							
							
							if (Containss(MacAddress,theresult.ToUpper()) || theresult == SystemInfo.deviceUniqueIdentifier){
								GUIAbout.unlocked = true;
							}
							
							// A reply naming another device locks the game even though the key
							// matched.
							if ( (theresult != null) && (theresult != "Error") &&  (!Containss(MacAddress,theresult.ToUpper()))  &&  (theresult != SystemInfo.deviceUniqueIdentifier)  &&  (theresult != string.Empty)  &&  (theresult != "Unassigned")){
								messageString = LanguageManager.GetText("IntroComputer");
								GUIAbout.unlocked = false;
							}
						}
					}
				}
			}
		}
		else
		{
			GUIAbout.unlocked = false;
		}
		
		if (appStore==AppStore.NoStore)
		{
			// Runs only for NoStore; on error the version copies made at the start remain, so no
			// download button appears.
			WWW wwwz = new WWW("http://www.quabetix.example/" + gameNameURL + "/downloads/version.txt");
			yield return wwwz;
			if (string.IsNullOrEmpty(wwwz.error))
				publishedversion = wwwz.text;		
			
			wwwz = new WWW("http://www.quabetix.example/" + gameNameURL + "/downloads/mayorversion.txt");
			yield return wwwz;
			if (string.IsNullOrEmpty(wwwz.error))		
				publmayorversion = wwwz.text;
		}
		
		allchecks = true;
	}	
	
	
	
	public virtual void OnGUI()
	{
		int WIDTH = Screen.width;
		int HEIGHT = Screen.height;
		
		if (Screen.width < GUISettingss.widthLimit)
		{
			// Below widthLimit the GUI is scaled by width/widthLimit and laid out in a virtual
			// space. For 640x480 with a limit of 1024, the scale is 0.625, WIDTH is 1024 and
			// HEIGHT is 768.
			Matrix4x4 GUITransform = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0,new Vector3(0,1,0)), new Vector3(1.0f * Screen.width/GUISettingss.widthLimit, 1.0f * Screen.width/GUISettingss.widthLimit, 1));
			GUI.matrix = GUITransform;		
			
			WIDTH = GUISettingss.widthLimit;
			HEIGHT = GUISettingss.widthLimit*Screen.height/Screen.width;
		}		
	
		GUI.skin = skinrest;
		// The skin is shared across scenes, so the alignment is reset to UpperLeft at the end of
		// OnGUI.
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect((WIDTH/2)-200,HEIGHT*0.1f,400,50), messageString);
		
		if (appStore==AppStore.NoStore && publmayorversion!=mayorversion)
		{
			if (GUI.Button(new Rect((WIDTH/2)-130,HEIGHT-80,260,60), LanguageManager.GetText("Download New Version")))
			{
				if (Application.platform == RuntimePlatform.OSXPlayer)
					Application.OpenURL("http://www.quabetix.example/" + gameNameURL + "/downloads/MacOSX/" + gameNameZIP + ".zip");
				if (Application.platform == RuntimePlatform.WindowsPlayer)
					Application.OpenURL("http://www.quabetix.example/" + gameNameURL + "/downloads/Windows/" + gameNameZIP + ".zip");
				// Linux opens the link through xdg-open rather than Application.OpenURL.
				if (Application.platform == RuntimePlatform.LinuxPlayer)
					Boo.Lang.Builtins.shell("xdg-open", "http://www.quabetix.example/" + gameNameURL + "/downloads/Linux/" + gameNameZIP + ".zip");
			}
		}
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
	}

	public virtual void Update()
	{
		// Normal exit: audio finished, checks done and language loaded; TresDm while locked goes
		// to About, every other case to Game.
		if (!GetComponent<AudioSource>().isPlaying && allchecks && LanguageManager.allDone)
		{		
			if (appStore==AppStore.TresDm && GUIAbout.unlocked == false)
				Application.LoadLevel("About");
			else
				Application.LoadLevel("Game");
		}
		
		// Timeout once Time.time exceeds 15 times timeScale. The unlock is recomputed from the
		// per-game key alone, without the server, before the same scene choice.
		if (Time.time > (15 * Time.timeScale))
		{
			GUIAbout.unlocked = false;								

			if (theemail.Length > 6)
			{		
				string passwo = GUIAbout.generatePassword(theemail, gameNameKEY);				
				
				if (passwo == thecode)
				{
					GUIAbout.unlocked = true;
				}					
			}
		
			if (appStore==AppStore.TresDm && GUIAbout.unlocked == false)
				Application.LoadLevel("About");
			else
				Application.LoadLevel("Game");
		}
	}	
	
	
	public virtual void PopulatePlayList()
	{
		// Rebuilds the move lists, player times and printed move text from the restored strings,
		// and clears everything if the moves contain '#' or '!'.
		GUISettingss.auxPlayList = new UnityScript.Lang.Array();
		GUISettingss.sanAuxPlayList = new UnityScript.Lang.Array();
		
		GUISettingss.playList = GUISettingss.chessPlayList.Split(new string[] { "," }, StringSplitOptions.None);// Player playlist
		GUISettingss.sanPlayList = GUISettingss.chessSANPlayList.Split(new string[] { "," }, StringSplitOptions.None);
		
		GUISettingss.playTimes = new float[2];
		
		// Splitting an empty string yields one empty element, so a first entry that is empty or
		// null is replaced by an empty array.
		if (GUISettingss.playList.length > 0)
			if (GUISettingss.playList[0] == null || GUISettingss.playList[0].Equals(string.Empty))
				GUISettingss.playList = new UnityScript.Lang.Array();
			
		if (GUISettingss.sanPlayList.length > 0)
			if (GUISettingss.sanPlayList[0] == null || GUISettingss.sanPlayList[0].Equals(string.Empty))
				GUISettingss.sanPlayList = new UnityScript.Lang.Array();
				
		string[] playerthetimes;
		try
		{
			// Times are stored as "a-b", for example "12.5-30" gives 12.5 and 30; any parse
			// failure zeroes both.
			playerthetimes = GUISettingss.chessPlayerTimes.Split(new string[] { "-" }, StringSplitOptions.None);
			GUISettingss.playTimes[0] = float.Parse(playerthetimes[0]);
			GUISettingss.playTimes[1] = float.Parse(playerthetimes[1]);
		}
		catch(Exception)
		{
			GUISettingss.playTimes[0] = 0;
			GUISettingss.playTimes[1] = 0;
		}
					
		GUISettingss.printedList = string.Empty;
		int v = 0;
		// Even indices start a numbered line and odd ones end it. ["e4","e5","Nf3"] gives "1. e4
		// e5\n2. Nf3".
		for (int i=0;i<GUISettingss.playList.length;i++)
			if (i%2 == 0)
				GUISettingss.printedList += (++v).ToString() + ". " + GUISettingss.playList[i];
			else
				GUISettingss.printedList += " " + GUISettingss.playList[i] + "\n";
				
		// A saved list containing '#' or '!' is discarded: the engine restarts and all lists and
		// times are cleared.
		if (GUISettingss.printedList.Contains("#") || GUISettingss.printedList.Contains("!"))
		{
			GUISettingss.chessEngine.Restart();
			GUISettingss.auxPlayList.Clear();
			GUISettingss.playList.Clear();
			GUISettingss.sanPlayList.Clear();
			GUISettingss.printedList = string.Empty;
			GUISettingss.playTimes[0] = 0;
			GUISettingss.playTimes[1] = 0;
		}
	}

	
	/// <summary>
	/// Returns true if any entry equals palabra using string equality; the whole array is always
	/// scanned, an empty array gives false and null entries never equal a non-null word.
	/// </summary>
	public virtual bool Containss(string[] arreglo, string palabra)
	{
		bool result = false;

		for (int i=0;i<arreglo.Length;i++)
			if (arreglo[i] == palabra)
				result = true;
				
		return result;
	}
	
}
