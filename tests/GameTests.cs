/*
 * Plays the program through Player's console commands: the Play helpers start it, send commands,
 * run frames or wait on a condition, and read back the pieces, the screen and the scene. StartWith
 * writes a position and the game settings into the preferences before starting, so a test can
 * begin mid-game. Tests check the engine's turn and SAN list, the piece on a square, and
 * Player.errors, which collects exceptions raised in the game's scripts and coroutines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing, as a player would: practice against the computer, a two-player match, and the board following the game.</summary>
public class GameTests
{
	/// <summary>A start with a position of our own: pieces as "Ke1" (white) or "ke8" (black).</summary>
	private static void StartWith(string turn, int mode, params string[] pieces)
	{
		// 99 outside rows 2 to 9 and in columns 0 and 9, and 0 elsewhere: the engine's 10-by-12
		// layout.
		int[] b = Enumerable.Range(0, 120).Select(i => i < 20 || i > 99 || i % 10 == 0 || i % 10 == 9 ? 99 : 0).ToArray();
		foreach (string p in pieces)
		{
			int file = p[1] - 'a', code = "PNBRQK".IndexOf(char.ToUpper(p[0]));
			// Rank 1 is on cells 91-98, and each higher rank is 10 lower. Ke1 goes on cell 91 + 4
			// = 95 with code 90, and a pawn's code is 11 plus its file, so Pa7 gives 11 on cell
			// 31.
			b[91 - 10 * (p[2] - '1') + file] = (char.IsUpper(p[0]) ? 1 : -1) * new[] { 11 + file, 21, 31, 41, 80, 90 }[code];
		}
		Play.NewHome();
		// All castling flags are false; the castling test sets them afterwards.
		PlayerPrefs.SetString("BoardState", string.Join(",", b) + "*False,False,False*False,False,False");
		PlayerPrefs.SetString("Turn", turn);
		PlayerPrefs.SetString("AgainstComputer", (mode == 0).ToString());
		PlayerPrefs.SetInt("SelectionMode", mode);
		PlayerPrefs.SetInt("UseDragDrop", 0);
		Play.Start();
		Play.Frames(3);
	}

	private static void Move(string from, string to)
	{
		// Two clicks, on the piece's square and then on the target square, followed by 20 frames
		// for the move to play out.
		Play.Do("mouse " + from);
		Play.Do("mouse " + to);
		Play.Frames(20);
	}

	[Fact]
	public void PracticeAgainstTheComputerByClickingSquares()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click Drag and Drop");
		Play.Do("click Light");
		Play.Do("click Beginner");
		Play.Do("click Game");
		Play.Frames(3);
		// The illegal pawn step is refused.
		Move("e2", "e5");
		Assert.Equal("WhitePawn", Play.On("e2"));
		Move("e2", "e4");
		Assert.Equal("WhitePawn", Play.On("e4"));
		Play.Until(() => GUISettingss.sanPlayList.Count == 2 && GUISettingss.chessEngine.GameTurn == "white", 10);
		Play.Frames(20);
		// After the computer's reply, exactly one black piece stands below rank 7.
		Assert.Single(Play.Pieces(), p => p.StartsWith("Black") && p[p.Length - 1] < '7');

		// With Dark the computer opens.
		Play.Do("click Settings");
		Play.Do("click Dark");
		Play.Do("click Game");
		Play.Until(() => GUISettingss.sanPlayList.Count == 1, 10);
		Assert.Equal(("Computer", "black"), (GUISettingss.player1, GUISettingss.chessEngine.GameTurn));
	}

	[Fact]
	public void ATwoPlayerMatchAlternatesTheSidesAndSwingsTheCamera()
	{
		Play.NewHome();
		PlayerPrefs.SetInt("UseDragDrop", 0);
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click New Match");
		Play.Do("click Game");
		Play.Frames(3);
		float z = Camera.main.transform.position.z;
		Move("e2", "e4");
		Assert.Equal("black", GUISettingss.chessEngine.GameTurn);
		Play.Frames(60);
		// The camera swings to the other side, so its z changes sign, to one decimal place.
		Assert.Equal(-z, Camera.main.transform.position.z, 1);
		Move("e7", "e5");
		Assert.Equal(("WhitePawn", "BlackPawn", "white"), (Play.On("e4"), Play.On("e5"), GUISettingss.chessEngine.GameTurn));
	}

	[Fact]
	public void TheRightMouseButtonOrbitsTheCameraAndTheWheelZooms()
	{
		Play.NewHome();
		Play.Start();
		Vector3 start = Camera.main.transform.position;
		// One frame holds the right button with Mouse X at 2; the next frame scrolls.
		Play.Do("key mouse 1+Mouse X=2");
		Assert.NotEqual(start.x, Camera.main.transform.position.x, 1);
		Play.Do("key Mouse ScrollWheel=1");
		Assert.True(Camera.main.transform.position.y < start.y - 1);
	}

	[Fact]
	public void TheGameInProgressComesBackAfterAQuit()
	{
		Play.NewHome();
		Play.Start();
		Play.Do("click New Game");
		Play.Do("drag e2 e4");
		Play.Until(() => GUISettingss.sanPlayList.Count == 2 && GUISettingss.chessEngine.IsFinished, 10);
		Play.Frames(30);
		string[] before = Play.Pieces();
		// After a quit and a fresh start, the saved game returns: the same pieces, two moves and
		// round 1.
		Play.Do("quit");
		Play.Start();
		Play.Frames(3);
		Assert.Equal(before.OrderBy(p => p), Play.Pieces().OrderBy(p => p));
		Assert.Equal(2, GUISettingss.playList.Count);
		Assert.Equal(1, GUISettingss.round);
	}

	[Fact]
	public void ADropOnAnIllegalSquarePutsThePieceBack()
	{
		Play.NewHome();
		Play.Start();
		// g1 to g3 is no knight move, so the knight goes back; f3 is accepted.
		Play.Do("drag g1 g3");
		Play.Frames(30);
		Assert.Equal(("WhiteKnight", null), (Play.On("g1"), Play.On("g3")));
		Play.Do("drag g1 f3");
		Play.Frames(30);
		Assert.Equal("WhiteKnight", Play.On("f3"));
	}

	[Fact]
	public void APersonsPromotionOpensTheDialogAndTheComputersReplacesItsPawn()
	{
		StartWith("white", 1, "Ke1", "ke8", "Pa7");
		Move("a7", "a8");
		Assert.Contains("Promote Pawn", Play.Look());
		Play.Do("click Knight");
		Play.Frames(3);
		Assert.Equal("WhiteKnight", Play.On("a8"));
		Assert.Equal("a8=N!", GUISettingss.sanPlayList[0]);

		// Against the computer, black's b2 pawn becomes a queen on b1 without the dialog.
		StartWith("white", 0, "Kh1", "kh8", "pb2");
		Move("h1", "g1");
		Play.Until(() => Play.On("b1") == "BlackQueen", 10);
	}

	[Fact]
	public void AMateNamesTheWinnerAndNoReturnsToSettings()
	{
		// After Ra8 the game ends; the mated king's square, the sound and the screen must show it.
		StartWith("white", 1, "Kg1", "Ra1", "kg8", "pf7", "pg7", "ph7");
		Move("a1", "a8");
		Play.Frames(10);
		Assert.Equal("White-Wins", GUISettingss.chessEngine.GameTurn);
		Assert.Equal("check", GameObject.Find("g8").GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal("checkmate", Camera.main.GetComponent<AudioSource>().clip.name);
		Assert.Contains(GUISettingss.player1 + " " + LanguageManager.GetText("IsTheWinner"), Play.Look());
		Play.Do("click No");
		Assert.Equal("Settings", Application.loadedLevelName);
	}

	[Fact]
	public void PrevAndNextStepThroughTheGameAndACaptureComesBack()
	{
		StartWith("white", 1, "Ke1", "ke8", "Pe4", "pd5");
		// Prev must bring the taken pawn back to d5, and Next must take it again.
		Move("e4", "d5");
		Assert.Equal(3, Play.Pieces().Length);
		Play.Do("key l");
		Play.Until(() => GUISettingss.chessEngine.IsFinished && ((GameMonitor)GameObject.Find("Monitor").GetComponent(typeof(GameMonitor))).canMoveHistory);
		Play.Do("click Prev");
		Play.Frames(30);
		Assert.Equal(("WhitePawn", "BlackPawn"), (Play.On("e4"), Play.On("d5")));
		Play.Do("click Next");
		Play.Frames(30);
		Assert.Equal(("WhitePawn", null), (Play.On("d5"), Play.On("e4")));
		Assert.Equal(3, Play.Pieces().Length);
	}

	[Fact]
	public void NextAfterANewMoveLeavesTheNewLineAsItIs()
	{
		StartWith("white", 1, "Ke1", "ke8", "Pd2", "Pe2");
		GameMonitor monitor = (GameMonitor)GameObject.Find("Monitor").GetComponent(typeof(GameMonitor));
		Move("e2", "e4");
		Play.Do("key l");
		Play.Until(() => monitor.canMoveHistory);
		Play.Do("click Prev");
		Play.Frames(30);
		// A new move after Prev replaces the undone one, so Next has nothing to replay.
		Move("d2", "d4");
		Play.Until(() => monitor.canMoveHistory);
		Play.Do("click Next");
		Play.Frames(30);
		Assert.Equal(new object[] { "d4" }, GUISettingss.sanPlayList.ToBuiltin(typeof(object)));
		Assert.Equal(("WhitePawn", "WhitePawn", null), (Play.On("d4"), Play.On("e2"), Play.On("e4")));
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void CastlingAndEnPassantAreShownAndReplayed()
	{
		StartWith("white", 1, "Ke1", "Rh1", "ke8", "ra8", "Pe5", "pd7");
		// White's kingside and black's queenside flags stay true, so both castlings tested here
		// are allowed.
		GUISettingss.chessEngine.FillStateWithString(GUISettingss.chessEngine.GetStateAsString().Split('*')[0], "True,False,True", "True,True,False", "0", false, "white", false);
		Move("e1", "g1");
		Assert.Equal(("WhiteKing", "WhiteRook"), (Play.On("g1"), Play.On("f1")));
		Play.Frames(10);
		Play.Do("key r");
		Assert.Contains("GhostWhiteKing(Clone)", Play.Look());
		Assert.Contains("GhostWhiteRook(Clone)", Play.Look());
		Move("d7", "d5");
		Move("e5", "d6");
		Assert.Equal(("WhitePawn", null), (Play.On("d6"), Play.On("d5")));
		Move("e8", "c8");
		Assert.Equal(("BlackKing", "BlackRook"), (Play.On("c8"), Play.On("d8")));
		Play.Frames(10);
		Play.Do("key r");
		Assert.Contains("GhostBlackKing(Clone)", Play.Look());
		Assert.Contains("GhostBlackRook(Clone)", Play.Look());
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void AComputerStalledForElevenMinutesRestartsTheGame()
	{
		Play.NewHome();
		Play.Start();
		GUISettingss.chessEngine.GameTurn = "computerBlack";
		// 650 one-second frames stay short of eleven minutes (660 s), so the game goes on; within
		// 20 more the game returns to Settings with white to move.
		for (int i = 0; i < 650 && Application.loadedLevelName == "Game"; i++) Player.Step(1);
		Assert.Equal("Game", Application.loadedLevelName);
		for (int i = 0; i < 20 && Application.loadedLevelName == "Game"; i++) Player.Step(1);
		Assert.Equal("Settings", Application.loadedLevelName);
		Assert.Equal("white", GUISettingss.chessEngine.GameTurn);
	}
}
