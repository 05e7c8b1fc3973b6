/*
 * Drives ChessClassicEngine without any scene: each test builds a position, plays from-to moves
 * through PutMove, and checks board cells, the move log boardMoves, the SAN list, the turn string
 * and the state string. GUISettingss.sanPlayList is static and shared, so each test replaces it
 * with an empty array first, inside Setup or by hand, so that entries from an earlier test do not
 * shift its indexes. The last test runs the search and waits for it by polling.
 */
using System.Linq;
using System.Threading;
using Xunit;

public class EngineTests {

	/// <summary>
	/// Castling flags per side, in the order the asserts below bear out: king unmoved, queenside
	/// rook unmoved, kingside rook unmoved.
	/// </summary>
	const string NoCastle = "False,False,False", AllCastle = "True,True,True";
	static readonly string[] OperaSan = { "e4", "e5", "Nf3", "d6", "d4", "Bg4", "dxe5", "Bxf3", "Qxf3", "dxe5", "Bc4", "Nf6", "Qb3", "Qe7",
		"Nc3", "c6", "Bg5", "b5", "Nxb5", "cxb5", "Bxb5+", "Nbd7", "O-O-O", "Rd8", "Rxd7", "Rxd7", "Rd1", "Qe6", "Bxd7+", "Nxd7", "Qb8+", "Nxb8", "Rd8#" };
	/// <summary>
	/// The same game as OperaSan as from-to squares; Play drops the O-O-O suffix of the castling
	/// move because it reads only four characters.
	/// </summary>
	static readonly string[] Opera = ("e2e4 e7e5 g1f3 d7d6 d2d4 c8g4 d4e5 g4f3 d1f3 d6e5 f1c4 g8f6 f3b3 d8e7 b1c3 c7c6 c1g5 b7b5 c3b5 c6b5 "
		+ "c4b5 b8d7 e1c1O-O-O a8d8 d1d7 d8d7 h1d1 e7e6 b5d7 f6d7 b3b8 d7b8 d1d8").Split(' ');

	// An engine on a position given as a FEN piece placement.
	static ChessClassicEngine Setup (string fen, string turn, string wc = NoCastle, string bc = NoCastle, bool computer = false) {
		GUISettingss.sanPlayList = new UnityScript.Lang.Array();
		// A 10-by-12 board of 120 cells, all 99 at first. The eight ranks fill cells 21-28, 31-38
		// and so on down to 91-98. After each rank, i stands on a border cell (29, 39, ...), and
		// the '/' step of 2 skips that border cell and the next row's left border cell, so the
		// border cells stay 99.
		int[] b = Enumerable.Repeat(99, 120).ToArray();
		int i = 21;
		foreach (char c in fen) {
			if (c == '/') i += 2;
			else if (char.IsDigit(c)) for (int k = c - '0'; k > 0; k--) b[i++] = 0;
			else {
				// The gaps in the string put the queen at 8 and the king at 9, giving codes P 11,
				// N 21, B 31, R 41, Q 80, K 90; for example, 'r' gives -(4*10+1) = -41.
				int ty = " PNBR   QK".IndexOf(char.ToUpper(c));
				b[i++] = (char.IsLower(c) ? -1 : 1) * (ty * 10 + (ty < 8 ? 1 : 0));
			}
		}
		ChessClassicEngine e = new ChessClassicEngine();
		e.FillStateWithString(string.Join(",", b), wc, bc, "0", false, turn, computer);
		return e;
	}

	static void Play (ChessClassicEngine e, params string[] moves) {
		// The promotion piece is null and the remote flag false.
		foreach (string m in moves) e.PutMove(m.Substring(0, 2), m.Substring(2, 2), null, false);
	}

	[Fact]
	public void CastlingAllowedAndRefused () {
		// After white's O-O the log holds the king move and then the rook move, and the white
		// flags become False,True,False: the king and the kingside rook have moved.
		ChessClassicEngine e = Setup("r3k2r/8/8/8/8/8/8/R3K2R", "white", AllCastle, AllCastle);
		Assert.True(e.IsDestinationValid("e1", "c1"));
		Play(e, "e1g1");
		Assert.Equal(new[] { "e1-g1", "h1-f1" }, e.boardMoves);
		Assert.Equal("O-O", GUISettingss.sanPlayList[0]);
		Assert.Equal("O-O", e.gameMove[4]);
		Assert.Equal(2, e.GetPieceAt(5, 0));
		Assert.EndsWith("*False,True,False*True,True,True", e.GetStateAsString());
		Assert.True(e.IsDestinationValid("e8", "c8"));
		// through an attacked square, after a king move, out of check, after the rook moved
		Assert.False(Setup("r3k2r/8/8/8/8/8/5r2/R3K2R", "white", AllCastle).IsDestinationValid("e1", "g1"));
		Assert.False(Setup("r3k2r/8/8/8/8/8/8/R3K2R", "white", "False,True,True").IsDestinationValid("e1", "c1"));
		Assert.False(Setup("4k3/8/8/8/4r3/8/8/R3K2R", "white", AllCastle).IsDestinationValid("e1", "g1"));
		Assert.False(Setup("4k3/8/8/8/8/8/8/R3K2R", "white", "True,False,True").IsDestinationValid("e1", "c1"));
	}

	[Fact]
	public void EnPassant () {
		// Black's double step beside the white e5 pawn sets passantSquare. The capture e5d6 then
		// logs the removal from d5 as "d5-", and undo brings that pawn back.
		ChessClassicEngine e = Setup("4k3/3p4/8/4P3/8/8/8/4K3", "black");
		Play(e, "d7d5");
		Assert.Equal(44, e.passantSquare);
		Play(e, "e5d6");
		Assert.True(e.ValidateEnPassant("e5", "Pawn", "white", "d6"));
		Assert.Equal(new[] { "d7-d5", "d5-", "e5-d6" }, e.boardMoves);
		Assert.Equal(0, e.GetPieceAt(3, 4));
		Assert.Equal("exd6", GUISettingss.sanPlayList[1]);
		e.UndoHistoricMove("e5d6", true);
		Assert.Equal("black-pawn-d5", e.restorePawnPiece);
		Assert.Equal(7, e.GetPieceAt(3, 4));
	}

	[Fact]
	public void PromotionWaitsForThePiece () {
		ChessClassicEngine e = Setup("3k4/P7/8/8/8/8/8/4K3", "white");
		// With no piece given, the promotion stops half done: the pawn is logged on a8, but the
		// turn, gameMove and SAN wait for PromotePlayerPawn, and a second call adds no SAN.
		Play(e, "a7a8");
		Assert.Equal(new[] { "a7-a8" }, e.boardMoves);
		Assert.Equal("white", e.GameTurn);
		Assert.Null(e.gameMove);
		Assert.Equal(0, GUISettingss.sanPlayList.Count);
		Assert.False(e.IsSquareValid("e1"));
		e.PromotePlayerPawn("a8-queen");
		Assert.Equal(5, e.GetPieceAt(0, 7));
		Assert.Equal("a8=Q+", GUISettingss.sanPlayList[0]);
		Assert.Equal(new[] { "K", "Q", "Pawn", "white", "y" }, e.gameMove.Skip(5));
		Assert.Equal("black", e.GameTurn);
		Assert.Equal("d8", e.checkedSquare);
		e.PromotePlayerPawn("a8-queen");
		Assert.Equal(1, GUISettingss.sanPlayList.Count);
		e.UndoHistoricMove("a7a8=Q", true);
		Assert.Equal("white-pawn-a7", e.restorePawnPiece);
		Assert.Equal("a8-", e.boardMoves.Last());

		e = Setup("4k3/8/8/8/8/8/p7/4K3", "black");
		// A remote move names its piece at once; it is kept in remotePromotion until
		// PromotePlayerPawn clears it and passes the turn.
		e.PutMove("a2", "a1", "knight", true);
		Assert.Equal("knight", e.remotePromotion);
		Assert.Equal("black", e.GameTurn);
		e.PromotePlayerPawn("a1-knight");
		Assert.Null(e.remotePromotion);
		Assert.Equal(9, e.GetPieceAt(0, 0));
		Assert.Equal("a1=N", GUISettingss.sanPlayList[0]);
		Assert.Equal("white", e.GameTurn);

		e = Setup("4k3/P7/8/8/8/8/8/4K3", "white");
		Assert.Equal(new[] { "a7a8=Q" }, e.UpdateBoardFromMoves(new[] { "a8Q+" }));
	}

	[Theory]
	[InlineData("6k1/5ppp/8/8/8/8/8/R5K1", "white", "a1a8", "White-Wins", "Ra8#")]
	[InlineData("7k/5K1p/6P1/8/8/8/8/8", "white", "g6g7", "White-Wins", "g7")]
	[InlineData("7k/8/8/6Q1/8/8/8/6K1", "white", "g5g6", "Draw", "Qg6")]
	public void GameEnds (string fen, string turn, string move, string result, string san) {
		// The cases are a back-rank rook mate, a pawn step that ends the game for white, and a
		// queen move that stalemates black.
		ChessClassicEngine e = Setup(fen, turn);
		Play(e, move);
		Assert.Equal(result, e.GameTurn);
		Assert.Equal(san, GUISettingss.sanPlayList[0]);
	}

	[Fact]
	public void FiftyMovesDraw () {
		ChessClassicEngine e = Setup("4k3/8/8/8/8/8/8/4K1N1", "white");
		// 25 rounds of four half-moves, with no capture or pawn move, bring IdleMoveCounter to
		// 100, which is a draw.
		for (int i = 0; i < 25; i++) {
			Assert.Equal("white", e.GameTurn);
			Play(e, "g1f3", "e8d8", "f3g1", "d8e8");
		}
		Assert.Equal(100, e.IdleMoveCounter);
		Assert.Equal("Draw", e.GameTurn);
	}

	[Fact]
	public void SanOfTheOperaGame () {
		ChessClassicEngine e = Setup("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR", "white", AllCastle, AllCastle);
		Play(e, Opera);
		Assert.Equal(OperaSan, (string[])GUISettingss.sanPlayList.ToBuiltin(typeof(string)));
		Assert.Equal("White-Wins", e.GameTurn);
		Assert.Equal("e8", e.checkedSquare);
	}

	[Fact]
	public void UpdateBoardFromMovesPlaysTheOperaGame () {
		GUISettingss.sanPlayList = new UnityScript.Lang.Array();
		ChessClassicEngine e = new ChessClassicEngine();
		Assert.Equal(Opera, e.UpdateBoardFromMoves(OperaSan));
		Assert.Equal(0, GUISettingss.sanPlayList.Count);
		Assert.Equal(2, e.GetPieceAt(3, 7));
		Assert.Equal(9, e.GetPieceAt(1, 7));
		Assert.Equal(0, e.GetPieceAt(4, 0));
	}

	[Fact]
	public void UndoRedoCaptureAndCastling () {
		GUISettingss.sanPlayList = new UnityScript.Lang.Array();
		ChessClassicEngine e = new ChessClassicEngine();
		Play(e, "e2e4", "d7d5", "e4d5");
		e.UndoHistoricMove("e4d5", true);
		Assert.Equal("black-pawn-d5", e.restorePiece);
		Assert.Equal("d5-e4", e.boardMoves.Last());
		Assert.Equal(1, e.GetPieceAt(4, 3));
		Assert.Equal("white", e.GameTurn);
		e.RedoHistoricMove("e4d5", false);
		Assert.Equal(new[] { "d5-", "e4-d5" }, e.boardMoves.Skip(5));
		Assert.Equal("black", e.GameTurn);

		// with no history (a restored game) the moves are replayed from sanPlayList
		ChessClassicEngine r = new ChessClassicEngine();
		// Only the board part is copied, so r has no move history and replays sanPlayList.
		r.FillStateWithString(e.GetStateAsString().Split('*')[0], AllCastle, AllCastle, "0", false, "black", false);
		GUISettingss.sanPlayList = new UnityScript.Lang.Array("e4", "d5");
		r.UndoHistoricMove("e4d5", true);
		Assert.Equal("black-pawn-d5", r.restorePiece);

		e = Setup("4k3/8/8/8/8/8/8/R3K2R", "white", AllCastle);
		Play(e, "e1g1");
		// The O-O suffix makes the undo put the rook back from f1 to h1 too, and the right to
		// castle returns.
		e.UndoHistoricMove("e1g1O-O", true);
		Assert.Equal(new[] { "g1-e1", "f1-h1" }, e.boardMoves.Skip(2));
		Assert.Equal(2, e.GetPieceAt(7, 0));
		Assert.True(e.IsDestinationValid("e1", "g1"));
		e.RedoHistoricMove("e1g1O-O", false);
		Assert.Equal(2, e.GetPieceAt(5, 0));
	}

	[Fact]
	public void StateStringRoundTrip () {
		GUISettingss.sanPlayList = new UnityScript.Lang.Array();
		ChessClassicEngine e = new ChessClassicEngine();
		// A fresh engine holds the start position; unlike Setup, pawns run from 11 to 18 and
		// paired pieces differ (41 and 42).
		Assert.Equal("99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,-41,-21,-31,-80,-90,-32,-22,-42,99,99,-11,-12,-13,-14,-15,-16,-17,-18,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,0,0,0,0,0,0,0,0,99,99,11,12,13,14,15,16,17,18,99,99,41,21,31,80,90,32,22,42,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99*True,True,True*True,True,True", e.GetStateAsString());
		Play(e, "e2e4", "e7e5", "e1e2", "d7d5");
		string[] s = e.GetStateAsString().Split('*');
		Assert.Equal("False,True,True", s[1]);
		ChessClassicEngine r = new ChessClassicEngine();
		// Rebuilding from every part of e's state must give the same state string.
		r.FillStateWithString(s[0], s[1], s[2], e.passantSquare.ToString(), e.InCheck, e.GameTurn, false);
		Assert.Equal(e.GetStateAsString(), r.GetStateAsString());
		Assert.True(r.IsDestinationValid("e4", "d5"));
		Assert.False(r.IsDestinationValid("e2", "g1"));
	}

	[Theory]
	[InlineData("6k1/5ppp/8/8/8/8/8/R5K1", 1, "computerWhite", "Ra8#", "White-Wins")]
	[InlineData("4k3/8/8/3r4/8/8/8/3RK3", 1, "computerWhite", "Rxd5", "black")]
	public void SearchMatesOrTakes (string fen, int color, string turn, string san, string result) {
		GUISettingss.colorSelection = color;
		ChessClassicEngine e = Setup(fen, turn, computer: true);
		GUISettingss.colorSelection = 0;
		e.treeDepth = 3;
		// The test polls IsFinished every 5 ms, then expects the mate or the free rook capture in
		// SAN.
		e.CalculateMyMove();
		while (!e.IsFinished) Thread.Sleep(5);
		Assert.Equal(san, GUISettingss.sanPlayList[0]);
		Assert.Equal(result, e.GameTurn);
		Assert.Equal("y", e.myGameMove[9]);
	}
}
