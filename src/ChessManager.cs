/*
 * Runs the 3D chess scene for one game. It builds an 8×8 grid of squares named "a1" to "h8" and
 * places piece models from the engine's layout. Each frame it watches the engine held in
 * GUISettingss: it spawns restored pieces, announces turns, and ends the game on a mate or a draw.
 * Piece and ghost models come from ChessRepo arrays indexed by colour and type, and each model is
 * placed by finding its square by name under this object. In online mode (selectionMode 2), Beacon
 * polls the chat-room server through Beam, which applies the opponent's moves and control
 * messages, while SendPlayMessage and SendMsg post this player's lines in the same text format.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ChessManager : MonoBehaviour
{
    /// <summary>
    /// Square prefab used when drag-and-drop is on; squareSel below is used when it is off.
    /// </summary>
    public GameObject square;

    public GameObject squareSel;

    /// <summary>
    /// Model of the pawn being promoted; PromotePawn and PromoteComputerPawn destroy it, so it must
    /// be set before either is called, along with promotedSq.
    /// </summary>
    public GameObject promotedPiece;

    public string promotedSq;

    /// <summary>
    /// While true, Update holds back onlineMessage so that PromotePawn can append the chosen piece
    /// before the move is sent.
    /// </summary>
    [NonSerialized]
    public static bool isPromotion;

    [NonSerialized]
    public static bool turnComplete;

    /// <summary>
    /// Pending move text for the opponent, in the form "from-to", optionally followed by "-piece"
    /// after a promotion; Beam splits it on '-' when it arrives.
    /// </summary>
    public string onlineMessage;

    public string selectedSquare;

    public string currentTurn;

    public bool myTurn;

    /// <summary>
    /// File letters indexed by board column, so column 4 with row 0 names square "e1".
    /// </summary>
    [NonSerialized]
    public static string[] lettersCood = new string[] { "a", "b", "c", "d", "e", "f", "g", "h" };

    private Transform myTransform;

    private ChessRepo chessRepo;

    /// <summary>
    /// Piece prefabs: white uses slots 0 to 5 and black uses 6 to 11, with pawn, rook, knight,
    /// bishop and queen at offsets 1 to 5; CreatePieceAt spawns nothing for id 0.
    /// </summary>
    private GameObject[] mySet;

    /// <summary>
    /// Ghost prefabs use a different layout: white 0 to 5 and black 6 to 11, with rook, knight,
    /// bishop, queen and king at offsets 1 to 5 and any other type at offset 0.
    /// </summary>
    private GameObject[] myGhostSet;

    private int iterI;

    private int iterJ;

    private GameObject objPiece;

    private string[] restoreData;

    private string[] restorePData;

    private int restoreIndex;

    private int restorePIndex;

    /// <summary>
    /// Counts consecutive polls in which the opponent is missing from the user list; it is reset
    /// when the opponent is seen again.
    /// </summary>
    private int disconncounter;

    private WWWForm form;

    private WWWForm form2;

    private string userslist;

    private string mssglist;

    private UnityScript.Lang.Array friendsHelper;

    private bool friendconnected;

    private int n;

    private string ttime;

    private string tsender;

    private string tmessage;

    private string[] words;

    private string[] tMoveMessage;

    private string[] replayData;

    private int ghostIndex;

    /// <summary>
    /// Last GameTurn that Update reacted to; a difference from the current value marks a new turn.
    /// </summary>
    private string prevTurn;

    public virtual void Awake()
    {
        chessRepo = (ChessRepo)GetComponent(typeof(ChessRepo));
        GUISettingss.gameReady = false;
        if (GUISettingss.chessEngine == null)
        {
            GUISettingss.chessEngine = new ChessClassicEngine();
        }
        // Search depth grows with the chosen level, so level 1 gives depth 3.
        GUISettingss.chessEngine.treeDepth = 2 + GUISettingss.selectionLevel;
        // Online games have no computer side and no fixed local colour, so the engine is reset to
        // a fresh game.
        if (GUISettingss.selectionMode == 2)
        {
            GUISettingss.chessEngine.isAgainstComputer = false;
            GUISettingss.chessEngine.myColor = string.Empty;
            GUISettingss.chessEngine.Restart();
        }
    }

    public virtual void Start()
    {
        myTransform = transform;
        turnComplete = true;
        isPromotion = false;
        onlineMessage = string.Empty;
        disconncounter = 0;
        mySet = chessRepo.GetChessSet(GUISettingss.selectionSet);
        myGhostSet = chessRepo.GetGhostSet(GUISettingss.selectionSet);
        GameObject[] set = chessRepo.GetChessSet(GUISettingss.selectionBoard);
        // Element 0 of the set chosen by selectionBoard is the board model; it is turned 180°
        // about the vertical axis.
        GameObject boardModel = (GameObject)Instantiate(set[0], Vector3.zero, Quaternion.identity);
        Quaternion rotation = boardModel.transform.rotation;
        Vector3 eulerAngles = rotation.eulerAngles;
        eulerAngles.y = 180f;
        rotation.eulerAngles = eulerAngles;
        boardModel.transform.rotation = rotation;
        GameObject newSquare = null;
        Vector3 squarePosition = Vector3.zero;
        iterI = 0;
        while (iterI < 8)
        {
            iterJ = 0;
            while (iterJ < 8)
            {
                // Squares are 1.4 apart and centred on the origin: column 0 sits at -4.9 and
                // column 7 at 4.9, and they are raised 0.03 above the board.
                squarePosition.x = -4.9f + 1.4f * iterJ;
                squarePosition.z = -4.9f + 1.4f * iterI;
                squarePosition.y = 0.03f;
                newSquare = (GameObject)Instantiate((!GUISettingss.useDragDrop) ? squareSel : square, squarePosition, Quaternion.identity);
                // Column gives the letter and row+1 gives the rank, so iterJ=4 and iterI=0 yield
                // "e1" at x=0.7, z=-4.9.
                newSquare.name = lettersCood[iterJ] + (iterI + 1);
                // Parenting is needed because every later placement finds a square with
                // myTransform.Find by this name.
                newSquare.transform.parent = transform;
                CreatePieceAt(newSquare.name, GUISettingss.chessEngine.GetPieceAt(iterJ, iterI));
                iterJ++;
            }
            iterI++;
        }
        GUISettingss.gameReady = true;
        // If the computer moves first, its search starts after a one-second delay.
        if (GUISettingss.chessEngine.isAgainstComputer && GUISettingss.chessEngine.GameTurn.Contains("computer"))
        {
            StartCoroutine(StartComputer());
        }
        if (GUISettingss.selectionMode == 2)
        {
            StartCoroutine(Beacon());
            GUINavegation.gameStarted = true;
        }
        else
        {
            GUISettingss.isMyTurn = true;
        }
        // Against the computer, a turn is announced only when it is not the computer's; the name
        // is player2 when myColor contains "hite", otherwise player1.
        if (GUISettingss.selectionMode == 0)
        {
            if (!GUISettingss.chessEngine.GameTurn.Contains("computer"))
            {
                StartCoroutine(SpeakString("your turn " + ((!GUISettingss.chessEngine.myColor.Contains("hite")) ? GUISettingss.player1 : GUISettingss.player2)));
            }
        }
        else if (GUISettingss.selectionMode == 1)
        {
            // In hot-seat play the name follows the side to move: player2 for "black", otherwise
            // player1.
            StartCoroutine(SpeakString("your turn " + ((!GUISettingss.chessEngine.GameTurn.Equals("black")) ? GUISettingss.player1 : GUISettingss.player2)));
        }
        else if (GUISettingss.selectionMode == 2 && GUISettingss.isMyTurn)
        {
            StartCoroutine(SpeakString("your turn " + GUIQuabetix.username));
        }
        // Seeded here so that the first Update does not count as a turn change.
        prevTurn = GUISettingss.chessEngine.GameTurn;
    }

    public virtual void Update()
    {
        if (!GUISettingss.chessEngine.restorePiece.Equals(string.Empty))
        {
            // The engine posts requests as "colour-type-square"; for example, "black-knight-c6"
            // gives 6+3=9 and spawns mySet[9] on c6. Any type not listed (for example "king") adds
            // nothing, so it gets slot 0 or 6.
            restoreData = GUISettingss.chessEngine.restorePiece.Split('-');
            restoreIndex = ((!restoreData[0].Equals("white")) ? 6 : 0);
            if (restoreData[1].Equals("pawn"))
            {
                restoreIndex++;
            }
            else if (restoreData[1].Equals("rook"))
            {
                restoreIndex += 2;
            }
            else if (restoreData[1].Equals("knight"))
            {
                restoreIndex += 3;
            }
            else if (restoreData[1].Equals("bishop"))
            {
                restoreIndex += 4;
            }
            else if (restoreData[1].Equals("queen"))
            {
                restoreIndex += 5;
            }
            objPiece = (GameObject)Instantiate(mySet[restoreIndex], myTransform.Find(restoreData[2]).position, Quaternion.identity);
            // Clearing the request makes each one spawn exactly one model.
            GUISettingss.chessEngine.restorePiece = string.Empty;
        }
        if (!GUISettingss.chessEngine.restorePawnPiece.Equals(string.Empty))
        {
            restorePData = GUISettingss.chessEngine.restorePawnPiece.Split('-');
            // The type field is ignored here: the pawn slot (1 white, 7 black) is always used.
            restorePIndex = ((!restorePData[0].Equals("white")) ? 7 : 1);
            objPiece = (GameObject)Instantiate(mySet[restorePIndex], myTransform.Find(restorePData[2]).position, Quaternion.identity);
            GUISettingss.chessEngine.restorePawnPiece = string.Empty;
        }
        // Sends a queued move on the next frame, unless a promotion is pending.
        if (GUISettingss.selectionMode == 2 && !onlineMessage.Equals(string.Empty) && !isPromotion)
        {
            SendPlayMessage(onlineMessage);
            onlineMessage = string.Empty;
        }
        currentTurn = GUISettingss.chessEngine.GameTurn;
        myTurn = GUISettingss.isMyTurn;
        // Runs once per change of GameTurn, and so also on mate or draw values.
        if (prevTurn != GUISettingss.chessEngine.GameTurn)
        {
            if (GUISettingss.selectionMode == 0)
            {
                if (!GUISettingss.chessEngine.GameTurn.Contains("computer"))
                {
                    StartCoroutine(SpeakString("your turn " + ((!GUISettingss.chessEngine.myColor.Contains("hite")) ? GUISettingss.player1 : GUISettingss.player2)));
                }
            }
            else if (GUISettingss.selectionMode == 1)
            {
                StartCoroutine(SpeakString("your turn " + ((!GUISettingss.chessEngine.GameTurn.Equals("black")) ? GUISettingss.player1 : GUISettingss.player2)));
                // Static flag for CameraControl, raised only in hot-seat play.
                CameraControl.isChangeTurn = true;
            }
            // A mate names the winning side's player and a draw ends the game in GUINavegation's
            // dialog; a check sounds.
            CameraControl cameraControl = (CameraControl)Camera.main.GetComponent(typeof(CameraControl));
            // "Wins" is tested before the colour checks so that a result naming a side is not
            // taken for a draw; the winner is player1 when the text contains "hite", otherwise
            // player2.
            if (GUISettingss.chessEngine.GameTurn.Contains("Wins"))
            {
                cameraControl.PlayCheckMate();
                GUINavegation.winner = GUISettingss.chessEngine.GameTurn.Contains("hite") ? GUISettingss.player1 : GUISettingss.player2;
                GUINavegation.finished = true;
            }
            else if (!GUISettingss.chessEngine.GameTurn.Contains("hite") && !GUISettingss.chessEngine.GameTurn.Contains("lack"))
            {
                GUINavegation.isStalemate = true;
                GUINavegation.finished = true;
            }
            else if (GUISettingss.chessEngine.InCheck)
            {
                cameraControl.PlayCheck();
            }
            prevTurn = GUISettingss.chessEngine.GameTurn;
        }
    }

    /// <summary>
    /// pieceId is used directly as an index into mySet; a value of 0 or less means the square is
    /// empty.
    /// </summary>
    public virtual void CreatePieceAt(string sq, int pieceId)
    {
        if (pieceId > 0)
        {
            objPiece = (GameObject)Instantiate(mySet[pieceId], myTransform.Find(sq).position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Replaces the promoted pawn for the local player. The model slot is chosen from the side
    /// whose turn GameTurn still shows: white rook, knight, bishop and queen use 2 to 5, and black
    /// uses 8 to 11. An unknown name spawns no model, but the engine call still runs.
    /// </summary>
    public virtual void PromotePawn(string newPiece)
    {
        isPromotion = false;
        UnityEngine.Object.Destroy(promotedPiece);
        if (newPiece.Equals("rook"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 8 : 2], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        else if (newPiece.Equals("knight"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 9 : 3], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        else if (newPiece.Equals("bishop"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 10 : 4], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        else if (newPiece.Equals("queen"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 11 : 5], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        // The engine receives "square-piece", for example "e8-queen".
        GUISettingss.chessEngine.PromotePlayerPawn(promotedSq + "-" + newPiece);
        promotedSq = string.Empty;
        // isPromotion was already cleared above, so in online mode any queued move is sent now
        // with the piece appended: "e7-e8" becomes "e7-e8-queen", and Beam reads it as
        // tMoveMessage[2].
        if (GUISettingss.selectionMode == 2 && !onlineMessage.Equals(string.Empty) && !isPromotion)
        {
            onlineMessage = onlineMessage + "-" + newPiece;
            SendPlayMessage(onlineMessage);
            onlineMessage = string.Empty;
        }
    }

    /// <summary>
    /// Promotes a pawn for the computer or the remote side and sends nothing to the server.
    /// </summary>
    public virtual void PromoteComputerPawn(string newPiece)
    {
        isPromotion = false;
        UnityEngine.Object.Destroy(promotedPiece);
        // Outside online mode the colour mapping is reversed from PromotePawn: a GameTurn without
        // "hite" picks white slots 2 to 5. Online it matches PromotePawn.
        if (GUISettingss.selectionMode != 2)
        {
            if (newPiece.Equals("rook"))
            {
                objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 2 : 8], myTransform.Find(promotedSq).position, Quaternion.identity);
            }
            else if (newPiece.Equals("knight"))
            {
                objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 3 : 9], myTransform.Find(promotedSq).position, Quaternion.identity);
            }
            else if (newPiece.Equals("bishop"))
            {
                objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 4 : 10], myTransform.Find(promotedSq).position, Quaternion.identity);
            }
            else if (newPiece.Equals("queen"))
            {
                objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 5 : 11], myTransform.Find(promotedSq).position, Quaternion.identity);
            }
        }
        else if (newPiece.Equals("rook"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 8 : 2], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        else if (newPiece.Equals("knight"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 9 : 3], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        else if (newPiece.Equals("bishop"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 10 : 4], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        else if (newPiece.Equals("queen"))
        {
            objPiece = (GameObject)Instantiate(mySet[(!GUISettingss.chessEngine.GameTurn.Contains("hite")) ? 11 : 5], myTransform.Find(promotedSq).position, Quaternion.identity);
        }
        GUISettingss.chessEngine.PromotePlayerPawn(promotedSq + "-" + newPiece);
        promotedSq = string.Empty;
    }

    /// <summary>
    /// Shows one move as ghost pieces from "colour-type-from-to". Any earlier ghosts are destroyed
    /// first, so input with fewer than four fields just clears the display.
    /// </summary>
    public virtual void StartReplay(string strPlay)
    {
        if (GUISettingss.replayPiece)
        {
            UnityEngine.Object.Destroy(GUISettingss.replayPiece);
        }
        if (GUISettingss.replayCastlePiece)
        {
            UnityEngine.Object.Destroy(GUISettingss.replayCastlePiece);
        }
        replayData = strPlay.Split('-');
        if (replayData.Length < 4)
        {
            return;
        }
        // For example, "black-queen-d8-h4" gives 6+4=10: a ghost starts on d8 with strTo "h4".
        ghostIndex = ((!replayData[0].Equals("white")) ? 6 : 0);
        if (replayData[1].Equals("rook"))
        {
            ghostIndex++;
        }
        else if (replayData[1].Equals("knight"))
        {
            ghostIndex += 2;
        }
        else if (replayData[1].Equals("bishop"))
        {
            ghostIndex += 3;
        }
        else if (replayData[1].Equals("queen"))
        {
            ghostIndex += 4;
        }
        else if (replayData[1].Equals("king"))
        {
            ghostIndex += 5;
            // A king entry with more than four fields also moves the rook from field 6 to field 7.
            // Subtracting 4 from the king slot reaches the rook slot, so 5 becomes 1 and 11
            // becomes 7. This path needs at least eight fields.
            if (replayData.Length > 4)
            {
                GUISettingss.replayCastlePiece = (GameObject)Instantiate(myGhostSet[ghostIndex - 4], myTransform.Find(replayData[6]).position, Quaternion.identity);
                ((GhostPieceControl)GUISettingss.replayCastlePiece.GetComponent(typeof(GhostPieceControl))).strFrom = replayData[6];
                ((GhostPieceControl)GUISettingss.replayCastlePiece.GetComponent(typeof(GhostPieceControl))).strTo = replayData[7];
            }
        }
        GUISettingss.replayPiece = (GameObject)Instantiate(myGhostSet[ghostIndex], myTransform.Find(replayData[2]).position, Quaternion.identity);
        ((GhostPieceControl)GUISettingss.replayPiece.GetComponent(typeof(GhostPieceControl))).strFrom = replayData[2];
        ((GhostPieceControl)GUISettingss.replayPiece.GetComponent(typeof(GhostPieceControl))).strTo = replayData[3];
    }

    /// <summary>
    /// The one-second delay lets the scene finish building before the engine searches.
    /// </summary>
    public virtual IEnumerator StartComputer()
    {
        yield return new WaitForSeconds(1f);
        GUISettingss.chessEngine.CalculateMyMove();
    }

    /// <summary>
    /// Acts only on macOS platforms and does nothing elsewhere.
    /// </summary>
    public virtual IEnumerator SpeakString(string s)
    {
        if (Application.platform == RuntimePlatform.OSXDashboardPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            // The volume is half of volumeFX, so 1.0 becomes "[[volm 0.5]]"; the two-second wait
            // follows the launch.
            System.Diagnostics.Process.Start("say [[volm " + (GUISettingss.volumeFX * 0.5f) + "]]" + s);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Builds the line "Game move from U to O move = X". Split on spaces, the move X is word 8,
    /// which is where Beam reads it, provided neither name contains a space.
    /// </summary>
    public virtual void SendPlayMessage(string playMessage)
    {
        if (GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin)
        {
            StartCoroutine(SendMsg("Game move from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent + " move = " + playMessage));
        }
    }

    /// <summary>
    /// Polls while logged in, 2 seconds after each Beam ends, so a slow reply is read before the
    /// next poll sends its lastID.
    /// </summary>
    public virtual IEnumerator Beacon()
    {
        while (GUIQuabetix.loggedin)
        {
            yield return StartCoroutine(Beam());
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One poll of the room. The request sends lastID, and the reply text has the form
    /// "lastID^messages^users". The reply updates lastID, checks that the opponent is online, and
    /// handles each message from the opponent.
    /// </summary>
    public virtual IEnumerator Beam()
    {
        form = new WWWForm();
        form.AddField("ajx_user", GUIQuabetix.userid);
        form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
        form.AddField("ajx_last", GUIQuabetix.lastID);
        form.AddField("ajx_zone", 0);
        form.AddField("rnd", 36843314);
        WWW hs_post = new WWW(GUIQuabetix.servername + "aroom.php", form);
        yield return hs_post;
        // A failed request shows the error, logs out without waiting for Logout to finish, and
        // asks the server to delete the game. It then falls back to selectionMode 0; Logout clears
        // loggedin, which also ends Beacon's loop.
        if (!string.IsNullOrEmpty(hs_post.error))
        {
            GUINavegation.chatLog = GUINavegation.chatLog + "\n" + "Game Room Error: " + hs_post.error;
            GUINavegation.showchat = true;
            yield return new WaitForSeconds(2f);
            GUIQuabetix.invited = string.Empty;
            GUIQuabetix.invitedby = string.Empty;
            StartCoroutine(Logout());
            GUINavegation.showchat = false;
            WWW hs_del = new WWW("http://www.chessroom.example/ChessRoom/deletegame.php?gameID=" + GUIQuabetix.gameID);
            yield return hs_del;
            GUISettingss.selectionMode = 0;
            yield break;
        }
        userslist = hs_post.text;
        // The next poll sends this value, so each reply returns only messages newer than the ones
        // already handled.
        GUIQuabetix.lastID = userslist.Substring(0, userslist.IndexOf("^"));
        userslist = userslist.Substring(userslist.IndexOf("^") + 1);
        mssglist = userslist.Substring(0, userslist.IndexOf("^")) + "|";
        // Adding a trailing '|' lets the last entry end like the others; an empty list becomes
        // "|", whose length of 1 skips the loop.
        userslist = userslist.Substring(userslist.IndexOf("^") + 1) + "|";
        friendsHelper = new UnityScript.Lang.Array();
        // Each user entry runs up to '|', and only the part before '*' is kept; for example,
        // "7#bob*x|" yields "7#bob".
        while (userslist.Length > 1)
        {
            // Entries whose name contains "quabetix", in any case, are skipped.
            if (userslist.Substring(0, userslist.IndexOf("*")).ToLower().IndexOf("quabetix") < 0)
            {
                friendsHelper.Push(userslist.Substring(0, userslist.IndexOf("*")));
            }
            userslist = userslist.Substring(userslist.IndexOf("|") + 1);
        }
        friendconnected = false;
        if (friendsHelper.length > 0)
        {
            string[] friendNames = new string[friendsHelper.length];
            string[] friendIds = new string[friendsHelper.length];
            n = 0;
            // Splits each kept entry at '#' into an id and a name, as in "7" and "bob"; only the
            // name is compared with the opponent.
            while (n < friendsHelper.length)
            {
                string entry = friendsHelper[n] as string;
                friendIds[n] = entry.Substring(0, entry.IndexOf("#"));
                friendNames[n] = entry.Substring(entry.IndexOf("#") + 1);
                if (GUIQuabetix.opponent == friendNames[n])
                {
                    friendconnected = true;
                }
                n++;
            }
        }
        if (!friendconnected)
        {
            disconncounter++;
            // Disconnects on the fourth miss in a row. Each poll is followed by at least two
            // seconds of waiting, so this takes at least about eight seconds.
            if (disconncounter > 3)
            {
                GUINavegation.chatLog = GUINavegation.chatLog + "\n" + GUIQuabetix.opponent + " is not online. Disconnecting...";
                GUINavegation.showchat = true;
                yield return new WaitForSeconds(2f);
                GUIQuabetix.invited = string.Empty;
                GUIQuabetix.invitedby = string.Empty;
                StartCoroutine(Logout());
                GUINavegation.showchat = false;
                WWW hs_del2 = new WWW("http://www.chessroom.example/ChessRoom/deletegame.php?gameID=" + GUIQuabetix.gameID);
                yield return hs_del2;
                yield return new WaitForSeconds(2f);
                GUISettingss.chessEngine.Restart();
                Application.LoadLevel("Settings");
            }
        }
        else
        {
            disconncounter = 0;
        }
        // Each message has the form "time*…#sender*text|". For "1200*5#bob*hi there|", ttime is
        // "1200", tsender is the text between '#' and the next '*' ("bob"), and tmessage is "hi
        // there".
        while (mssglist.Length > 1)
        {
            ttime = mssglist.Substring(0, mssglist.IndexOf("*"));
            mssglist = mssglist.Substring(mssglist.IndexOf("*") + 1);
            tsender = mssglist.Substring(mssglist.IndexOf("#") + 1, mssglist.IndexOf("*") - mssglist.IndexOf("#") - 1);
            mssglist = mssglist.Substring(mssglist.IndexOf("*") + 1);
            tmessage = mssglist.Substring(0, mssglist.IndexOf("|"));
            mssglist = mssglist.Substring(mssglist.IndexOf("|") + 1);
            words = tmessage.Split(' ');
            // Only lines sent by the opponent and addressed from them to this user are acted on.
            if (tsender == GUIQuabetix.opponent && tmessage.IndexOf("Game move from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1)
            {
                tMoveMessage = words[8].Split('-');
                // The third '-' field, when present, is the promotion piece added by PromotePawn;
                // otherwise null is passed.
                GUISettingss.chessEngine.PutMove(tMoveMessage[0], tMoveMessage[1], (tMoveMessage.Length <= 2) ? null : tMoveMessage[2], true);
                // Hands the turn back and announces it only once, even if several moves arrive in
                // one reply.
                if (!GUISettingss.isMyTurn)
                {
                    GUISettingss.isMyTurn = true;
                    StartCoroutine(SpeakString("your turn " + GUIQuabetix.username));
                }
            }
            if (tsender == GUIQuabetix.opponent && tmessage.IndexOf("Send Surrender message from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1)
            {
                // The opponent gave up, whoever's turn it is.
                GUINavegation.winner = GUIQuabetix.username;
                GUINavegation.finished = true;
            }
            // Same teardown as a lost opponent, except that no game-delete request is sent.
            if (tsender == GUIQuabetix.opponent && tmessage.IndexOf("Stop Game from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1)
            {
                GUINavegation.chatLog = GUINavegation.chatLog + "\nGame terminated by " + GUIQuabetix.opponent + "\nDisconnecting...";
                GUINavegation.showchat = true;
                yield return new WaitForSeconds(2f);
                GUIQuabetix.invited = string.Empty;
                GUIQuabetix.invitedby = string.Empty;
                StartCoroutine(Logout());
                GUINavegation.showchat = false;
                yield return new WaitForSeconds(2f);
                GUISettingss.chessEngine.Restart();
                Application.LoadLevel("Settings");
            }
            if (tsender == GUIQuabetix.opponent && tmessage.IndexOf("Send Message from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1)
            {
                // The opponent's name is padded or cut to exactly 8 characters, so "bob" becomes
                // "bob     ", and the text after the first ':' follows.
                GUINavegation.chatLog = GUINavegation.chatLog + "\n" + (GUIQuabetix.opponent + "        ").Substring(0, 8) + ": " + tmessage.Substring(tmessage.IndexOf(":") + 1);
                GUINavegation.showchat = true;
            }
        }
    }

    /// <summary>
    /// Posts one line to the room. The reply text is ignored, lastID is not updated, and only an
    /// error is shown.
    /// </summary>
    public virtual IEnumerator SendMsg(string msg)
    {
        form2 = new WWWForm();
        form2.AddField("ajx_user", GUIQuabetix.userid);
        form2.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
        form2.AddField("ajx_last", GUIQuabetix.lastID);
        form2.AddField("ajx_zone", 0);
        form2.AddField("rnd", 36843314);
        // The line rides in ajx_line; the other fields repeat what Beam sends.
        form2.AddField("ajx_line", msg);
        form2.AddField("ajx_lbiu", "000");
        form2.AddField("ajx_lclr", 0);
        WWW hs_send = new WWW(GUIQuabetix.servername + "aroom.php", form2);
        yield return hs_send;
        if (!string.IsNullOrEmpty(hs_send.error))
        {
            GUINavegation.chatLog = GUINavegation.chatLog + "\n" + "Message Error: " + hs_send.error;
            GUINavegation.showchat = true;
        }
    }

    /// <summary>
    /// Whether or not the request fails, the flags below are reset. Clearing loggedin stops Beacon
    /// and makes SendPlayMessage do nothing.
    /// </summary>
    public virtual IEnumerator Logout()
    {
        WWW hs_out = new WWW(GUIQuabetix.servername + "logout.php?name=" + GUIQuabetix.userid);
        yield return hs_out;
        if (!string.IsNullOrEmpty(hs_out.error))
        {
            print("Error: " + hs_out.error);
        }
        GUISettingss.disabled = false;
        GUIQuabetix.loggedin = false;
    }
}
