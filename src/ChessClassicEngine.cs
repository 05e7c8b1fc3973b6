/*
 * Plays chess by the standard rules for the game's board view and runs the computer opponent. The
 * view calls in with square names like "e4" to check a person's move, commit it or hold a
 * promotion until its piece is chosen, start a background search for the computer, and undo or
 * redo moves. A committed move pushes the old array, tagged with its move, onto history, adds SAN
 * to GUISettingss.sanPlayList, fills gameMove or myGameMove, and journals the squares the view
 * must change. GameTurn is the string the rest of the game reads, and SideSlot is set from it
 * before a person's or the computer's move is looked up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

/// <summary>
/// The rules and the computer player. The position is a 10x12 mailbox (index = 91 - 10*rank + file, 99 off the
/// board, white positive, type = |code|/10) followed by a few state slots; every move makes a new array, so the
/// history is the list of earlier arrays and the search works on its own copies.
/// </summary>
public class ChessClassicEngine {

	/// <summary>
	/// Holds "white" or "black" on a person's turn, myColor on the computer's, and "White-Wins",
	/// "Black-Wins" or "Draw" at the end; SideToMove reads only the last letters, so
	/// "computerWhite" counts as white and the results count as nobody.
	/// </summary>
	public string GameTurn = "white";
	/// <summary>
	/// "computerWhite" or "computerBlack" names the computer's side; it is empty in a game between
	/// two people.
	/// </summary>
	public string myColor = "";
	public bool isAgainstComputer;
	/// <summary>
	/// The deepest full-width iteration in plies; quiescence adds up to six capture plies below it.
	/// </summary>
	public int treeDepth = 2;
	/// <summary>
	/// False while a search thread runs; that thread sets it back, which is why it is volatile.
	/// </summary>
	public volatile bool IsFinished = true;
	public bool InCheck;
	public string checkedSquare = "";
	/// <summary>
	/// Mailbox index of the en passant target, 0 when there is none.
	/// </summary>
	public sbyte passantSquare;
	/// <summary>
	/// Half-moves since the last pawn move or capture; at 100 Finish calls the game a draw.
	/// </summary>
	public int IdleMoveCounter;
	public string[] gameMove, myGameMove;
	/// <summary>
	/// Strings of the form colour-piece-square, such as "black-knight-f6", that UndoHistoricMove
	/// leaves for the view to put back.
	/// </summary>
	public string restorePiece = "", restorePawnPiece = "";
	// The view's journal of board changes: "d5-" removes the piece on d5, "e4-d5" moves one.
	public readonly List<string> boardMoves = new List<string>();
	// The piece word of an opponent's promotion waiting for PromotePlayerPawn.
	public string remotePromotion;

	// State slots after the 120 squares: en passant square, castling bits (1 white king, 2 a1 rook, 4 h1 rook,
	// 8/16/32 the same for black), side to move, idle half-moves, the kings' squares, and (in history) the move made.
	const int EnPassantSlot = 120, CastlingSlot = 121, SideSlot = 122, IdleSlot = 123, WhiteKingSlot = 124, BlackKingSlot = 125, MoveSlot = 126, PositionSize = 127;
	/// <summary>
	/// A mated side scores ply minus Mate; Infinity lies above every score, so the hinted move
	/// always sorts first.
	/// </summary>
	const int Mate = 100000, Infinity = 1000000;
	/// <summary>
	/// Indexed by piece type: 2 N, 3 B, 4 R, 8 Q, 9 K; pawns and unused types are blanks.
	/// </summary>
	const string PieceLetters = "  NBR   QK";
	static readonly string[] PieceNames = { "", "pawn", "knight", "bishop", "rook", "", "", "", "queen", "king" };
	/// <summary>
	/// The king is worth 0 because both kings stay on the board.
	/// </summary>
	static readonly int[] PieceValues = { 0, 100, 320, 330, 500, 0, 0, 0, 900, 0 };
	/// <summary>
	/// Maps a type to the view's index: pawn 1, rook 2, knight 3, bishop 4, queen 5, king 6. For
	/// example, a black knight code of -22 has type 2 and gives 3 + 6 = 9.
	/// </summary>
	static readonly int[] SetIndex = { 0, 1, 3, 4, 2, 0, 0, 0, 5, 6 };
	/// <summary>
	/// Codes for files a to h: the tens digit is the type and the units digit tells same-type
	/// pieces apart.
	/// </summary>
	static readonly int[] BackRankPieces = { 41, 21, 31, 80, 90, 32, 22, 42 };
	/// <summary>
	/// A file step is ±1 and a rank step is ±10; Attacked also uses the king offsets as its sliding
	/// directions.
	/// </summary>
	static readonly int[] KnightOffsets = { -21, -19, -12, -8, 8, 12, 19, 21 }, KingOffsets = { -11, -10, -9, -1, 1, 9, 10, 11 };
	static readonly int[] BishopOffsets = { -11, -9, 9, 11 }, RookOffsets = { -10, -1, 1, 10 }, PromotionTypes = { 8, 4, 3, 2 };

	/// <summary>
	/// Moves replace this array with a new one; only SideSlot and MoveSlot are written in place.
	/// </summary>
	int[] position;
	/// <summary>
	/// Each entry is the position before a move, with that move in its MoveSlot.
	/// </summary>
	readonly List<int[]> history = new List<int[]>();
	/// <summary>
	/// The from | to &lt;&lt; 7 key of a promotion still waiting for its piece, or 0; a real move
	/// can't be 0 because from is at least 21.
	/// </summary>
	int pendingPromotion;

	// Search state, used by the search thread only.
	readonly int[][] searchBoards = NewBuffers(PositionSize), moveLists = NewBuffers(256), moveScores = NewBuffers(256);
	/// <summary>
	/// The last quiet move at each ply that caused a beta cutoff.
	/// </summary>
	readonly int[] killerMoves = new int[64];
	Stopwatch stopwatch;
	/// <summary>
	/// When timeLimited is false (depth 1), only a stop ends the iteration, so a move is normally
	/// found.
	/// </summary>
	bool abort, timeLimited;
	int nodes, rootBestMove;
	/// <summary>
	/// StopThread sets this from another thread.
	/// </summary>
	volatile bool stop;
	Thread searchThread;

	public ChessClassicEngine () {
		Restart();
	}

	static int[][] NewBuffers (int length) {
		int[][] buffers = new int[64][];
		for (int i = 0; i < 64; i++) buffers[i] = new int[length];
		return buffers;
	}

	public void Restart () {
		// A computer playing white moves first.
		GameTurn = myColor == "computerWhite" ? myColor : "white";
		Reset(InitialPosition());
	}

	// A pawn on the last rank waits for PromotePlayerPawn (the board keeps it on its square meanwhile).
	public bool IsPromoting { get { return pendingPromotion != 0; } }

	/// <summary>
	/// File and rank count from 0 at a1. Returns 0 for an empty square, 1 to 6 for white pawn,
	/// rook, knight, bishop, queen and king, and 7 to 12 for black.
	/// </summary>
	public int GetPieceAt (int file, int rank) {
		int code = position[91 - 10 * rank + file];
		return code == 0 ? 0 : SetIndex[Math.Abs(code) / 10] + (code < 0 ? 6 : 0);
	}

	public bool IsSquareValid (string sq) {
		// True only on a person's turn and for a piece of the side to move.
		return IsPlayersTurn() && position[SquareIndex(sq)] * position[SideSlot] > 0;
	}

	public bool IsDestinationValid (string from, string to) {
		if (!IsPlayersTurn()) return false;
		// The key leaves out the promotion bits, so any of a pawn's four promotion moves matches.
		int key = SquareIndex(from) | SquareIndex(to) << 7;
		return LegalMoves().Any(move => (move & 16383) == key);
	}

	public bool IsPlayValid (string s) {
		string[] parts = s.Split('-');
		// s reads piece-colour-from-to, such as "pawn-white-e2-e4"; the colour must equal GameTurn
		// exactly.
		return parts[1] == GameTurn && PieceNames[Math.Abs(position[SquareIndex(parts[2])]) / 10] == parts[0] && IsDestinationValid(parts[2], parts[3]);
	}

	public void PutMove (string from, string to, string promotion, bool remote) {
		// Does nothing while a promotion waits or when no side is to move.
		if (pendingPromotion != 0 || SideToMove() == 0) return;
		position[SideSlot] = SideToMove();
		int key = SquareIndex(from) | SquareIndex(to) << 7, move = LegalMoves().FirstOrDefault(candidate => (candidate & 16383) == key);
		// FirstOrDefault gives 0 for an illegal move.
		if (move == 0) return;
		if (move >> 14 == 0) {
			Commit(move, false, true);
			return;
		}
		// A promotion: the pawn moves on the board view, the engine waits for the piece.
		Journal(move);
		// The pawn has already been journaled, so PromotePlayerPawn commits without journaling it
		// again.
		pendingPromotion = key;
		// An opponent's promotion keeps its piece word, or "queen" when none is given; for a local
		// player it stays null.
		remotePromotion = remote ? promotion ?? "queen" : null;
	}

	public void PromotePlayerPawn (string s) {
		if (pendingPromotion == 0) return;
		// The word after the first dash is looked up in PieceNames: "queen" becomes 8, shifted
		// into the promotion bits.
		int move = pendingPromotion | Array.IndexOf(PieceNames, s.Split('-')[1]) << 14;
		pendingPromotion = 0;
		remotePromotion = null;
		Commit(move, false, false);
	}

	public void CalculateMyMove () {
		// Runs only when no search is running, no promotion is waiting and it is the computer's
		// turn.
		if (!IsFinished || pendingPromotion != 0 || !GameTurn.StartsWith("computer")) return;
		IsFinished = false;
		stop = false;
		position[SideSlot] = SideToMove();
		// The search runs on a copy; the move is committed from the search thread.
		int[] snapshot = (int[])position.Clone();
		searchThread = new Thread(() => {
			int move = Think(snapshot);
			// A stopped search commits nothing, even if it found a move.
			if (!stop && move != 0) Commit(move, true, true);
			IsFinished = true;
		});
		searchThread.IsBackground = true;
		searchThread.Start();
	}

	public void StopThread () {
		stop = true;
		// Join returns once AlphaBeta sees stop, which it checks every 1024 nodes.
		if (searchThread != null) searchThread.Join();
	}

	public bool ValidateEnPassant (string from, string piece, string color, string to) {
		if (history.Count == 0) return false;
		int[] previous = history[history.Count - 1];
		int move = previous[MoveSlot], target = SquareIndex(to);
		// True when the last move in history was a pawn going from `from` to `to` and landing on
		// the en passant square of the position before it, which makes it an en passant capture.
		return (move & 127) == SquareIndex(from) && (move >> 7 & 127) == target && Math.Abs(previous[move & 127]) / 10 == 1 && target == previous[EnPassantSlot];
	}

	public void UndoHistoricMove (string entry, bool whiteToMove) {
		// An empty history is first rebuilt; if it is still empty, nothing is undone.
		if (history.Count == 0) Rebuild(entry);
		if (history.Count == 0) return;
		int[] previous = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		int move = previous[MoveSlot], from = move & 127, to = move >> 7 & 127, side = Math.Sign(previous[from]), type = Math.Abs(previous[from]) / 10, promotion = move >> 14;
		// A promoted piece is removed and its pawn comes back through restorePawnPiece.
		AddBoardMove(SquareName(to) + "-" + (promotion > 0 ? "" : SquareName(from)));
		// Puts the rook back: e1g1 journals "f1-h1" and e1c1 journals "d1-a1".
		if (IsCastling(type, from, to)) AddBoardMove(to > from ? SquareName(to - 1) + "-" + SquareName(to + 1) : SquareName(to + 1) + "-" + SquareName(to - 2));
		if (promotion > 0) restorePawnPiece = ColorName(side) + "-pawn-" + SquareName(from);
		if (previous[to] != 0) restorePiece = ColorName(-side) + "-" + PieceNames[Math.Abs(previous[to]) / 10] + "-" + SquareName(to);
		else if (type == 1 && to == previous[EnPassantSlot]) restorePawnPiece = ColorName(-side) + "-pawn-" + SquareName(to + 10 * side);
		// Restoring the saved array restores every state slot along with the squares.
		position = previous;
		pendingPromotion = 0;
		GameTurn = TurnOf(whiteToMove ? 1 : -1);
		Sync();
	}

	public void RedoHistoricMove (string entry, bool whiteToMove) {
		int move = EntryMove(entry), side = Math.Sign(position[move & 127]);
		// Side is read before the move; the move is journaled so the view replays it.
		ApplyMove(move, true);
		Finish(side);
	}

	public string GetStateAsString () {
		// The format is 120 comma-separated codes, then "*" and white's castling rights as
		// "True,False,True" (king, a-rook, h-rook), then "*" and black's rights.
		return string.Join(",", position.Take(120).Select(code => code.ToString(System.Globalization.CultureInfo.InvariantCulture))) + "*" + CastlingFlags(1) + "*" + CastlingFlags(8);
	}

	public void FillStateWithString (string board, string whiteCastling, string blackCastling, string passant, bool check, string turn, bool againstComputer) {
		int[] restored = new int[PositionSize];
		string[] codes = board.Split(','), castling = (whiteCastling + "," + blackCastling).Split(',');
		for (int i = 0; i < 120; i++) {
			restored[i] = int.Parse(codes[i], System.Globalization.CultureInfo.InvariantCulture);
			// Kings are found by their code of ±90; no other piece has type 9.
			if (restored[i] == 90) restored[WhiteKingSlot] = i;
			if (restored[i] == -90) restored[BlackKingSlot] = i;
		}
		// The six flags set bits 1 to 32 in the same order that CastlingFlags writes them.
		for (int i = 0; i < 6; i++) if (castling[i] == "True") restored[CastlingSlot] |= 1 << i;
		restored[EnPassantSlot] = sbyte.Parse(passant);
		// "White-Wins" gives black to move (the mated side), "Black-Wins" and "Draw" give white,
		// and so do other strings that don't end in "lack".
		restored[SideSlot] = turn.EndsWith("lack") || turn.StartsWith("White") ? -1 : 1;
		isAgainstComputer = againstComputer;
		// A colorSelection of 0 makes the computer play black.
		myColor = againstComputer ? (GUISettingss.colorSelection == 0 ? "computerBlack" : "computerWhite") : "";
		GameTurn = turn;
		Reset(restored);
	}

	public string[] UpdateBoardFromMoves (string[] sanMoves) {
		List<string> entries = new List<string>();
		foreach (string san in sanMoves) {
			int move = ParseSan(san), from = move & 127, to = move >> 7 & 127, side = Math.Sign(position[from]), type = Math.Abs(position[from]) / 10;
			bool enPassant = type == 1 && to == position[EnPassantSlot];
			ApplyMove(move, false);
			int result = Finish(side);
			// Entries follow EntryMove's format; a pawn move that mates gets "#" in place of a
			// promotion letter, and EntryMove then reads it as a queen.
			entries.Add(SquareName(from) + SquareName(to) + (IsCastling(type, from, to) ? (to > from ? "O-O" : "O-O-O")
				: type == 1 && !enPassant ? (result == 2 ? "#" : move >> 14 > 0 ? "=" + PieceLetters[move >> 14] : "") : ""));
		}
		return entries.ToArray();
	}

	int[] InitialPosition () {
		int[] start = new int[PositionSize];
		// Rows 0–1 and 10–11 and files 0 and 9 form the 99 border. Rank 8 is row 2 (21–28) and
		// rank 1 is row 9 (91–98).
		for (int i = 0; i < 120; i++) start[i] = i < 20 || i > 99 || i % 10 == 0 || i % 10 == 9 ? 99 : 0;
		for (int file = 0; file < 8; file++) {
			start[91 + file] = BackRankPieces[file];
			start[21 + file] = -BackRankPieces[file];
			// Pawn codes run from 11 to 18, so each pawn's units digit is its starting file.
			start[81 + file] = 11 + file;
			start[31 + file] = -11 - file;
		}
		// 63 sets all six castling bits.
		start[CastlingSlot] = 63;
		start[SideSlot] = 1;
		start[WhiteKingSlot] = 95;
		start[BlackKingSlot] = 25;
		return start;
	}

	void Reset (int[] newPosition) {
		position = newPosition;
		history.Clear();
		// boardMoves is always changed under its own lock, because a computer move journals into
		// it from the search thread.
		lock (boardMoves) boardMoves.Clear();
		pendingPromotion = 0;
		remotePromotion = null;
		restorePiece = restorePawnPiece = "";
		gameMove = myGameMove = null;
		Sync();
	}

	// With no history (a game restored at start), the moves so far are replayed from sanPlayList.
	void Rebuild (string entry) {
		int[] keep = position;
		try {
			position = InitialPosition();
			// Replays the stored SAN from the start, then the entry, to rebuild history.
			for (int i = 0; i < GUISettingss.sanPlayList.Count; i++) ApplyMove(ParseSan((string)GUISettingss.sanPlayList[i]), false);
			ApplyMove(EntryMove(entry), false);
			// The replay must reproduce the current squares. On a mismatch, or when a parse or
			// First throws, the position is kept and history stays empty.
			if (!position.Take(120).SequenceEqual(keep.Take(120))) throw new InvalidOperationException();
		} catch (Exception) {
			position = keep;
			history.Clear();
		}
	}

	// A move of a person or of the computer: SAN, board, end of game, the move array, the turn.
	void Commit (int move, bool computer, bool journal) {
		int from = move & 127, to = move >> 7 & 127, promotion = move >> 14, side = Math.Sign(position[from]), type = Math.Abs(position[from]) / 10;
		bool enPassant = type == 1 && to == position[EnPassantSlot];
		// SAN is built before the move because the capture test and disambiguation need the old
		// board.
		string san = San(move), fromName = SquareName(from), toName = SquareName(to), pieceName = PieceNames[type];
		ApplyMove(move, journal);
		int result = Finish(side);
		// A pawn's mate, promotion or not, gets its '#' from GameMonitor (but for en passant).
		GUISettingss.sanPlayList.Push(san + (result == 1 ? "+" : result == 2 && (type != 1 || enPassant) ? "#" : ""));
		// Holds from file, from rank, to file, to rank, castling, the promotion piece word, its
		// letter, the capitalised piece name, the colour, and "y".
		string[] moveArray = { fromName.Substring(0, 1), fromName.Substring(1), toName.Substring(0, 1), toName.Substring(1),
			IsCastling(type, from, to) ? (to > from ? "O-O" : "O-O-O") : "", promotion > 0 ? GUISettingss.kPiece : "",
			promotion > 0 ? PieceLetters[promotion].ToString() : "", char.ToUpper(pieceName[0]) + pieceName.Substring(1), ColorName(side), "y" };
		if (computer) myGameMove = moveArray;
		else gameMove = moveArray;
	}

	void ApplyMove (int move, bool journal) {
		if (journal) Journal(move);
		int[] next = new int[PositionSize];
		// MakeMove's legality result is ignored because the moves come from LegalMoves or SAN
		// already matched against it.
		MakeMove(position, move, next);
		position[MoveSlot] = move;
		history.Add(position);
		position = next;
		Sync();
	}

	// Sets GameTurn after side moved; returns 0, 1 check, 2 mate, 3 stalemate.
	int Finish (int side) {
		// After a legal move the mover's king is safe, so InCheck here describes the side now to
		// move.
		int result = LegalMoves().Count == 0 ? (InCheck ? 2 : 3) : InCheck ? 1 : 0;
		// An idle count of 100 half-moves is the fifty-move rule.
		GameTurn = result == 2 ? (side > 0 ? "White-Wins" : "Black-Wins") : result == 3 || position[IdleSlot] >= 100 ? "Draw" : TurnOf(-side);
		return result;
	}

	void Journal (int move) {
		int from = move & 127, to = move >> 7 & 127, side = Math.Sign(position[from]), type = Math.Abs(position[from]) / 10;
		// The captured square is `to`, or the pawn behind it for en passant; 0 means none.
		int captured = position[to] != 0 ? to : type == 1 && to == position[EnPassantSlot] ? to + 10 * side : 0;
		// The removal is journaled before the move, so the view clears the square before the piece
		// lands on it.
		if (captured != 0) AddBoardMove(SquareName(captured) + "-");
		AddBoardMove(SquareName(from) + "-" + SquareName(to));
		// Moves the rook: kingside h to f, queenside a to d.
		if (IsCastling(type, from, to)) AddBoardMove(to > from ? SquareName(to + 1) + "-" + SquareName(to - 1) : SquareName(to - 2) + "-" + SquareName(to + 1));
	}

	void AddBoardMove (string change) {
		lock (boardMoves) boardMoves.Add(change);
	}

	void Sync () {
		passantSquare = (sbyte)position[EnPassantSlot];
		IdleMoveCounter = position[IdleSlot];
		// The white king is checked first; after a legal move at most the side to move is in
		// check.
		int checkedKing = Attacked(position, position[WhiteKingSlot], -1) ? position[WhiteKingSlot] : Attacked(position, position[BlackKingSlot], 1) ? position[BlackKingSlot] : 0;
		InCheck = checkedKing > 0;
		checkedSquare = checkedKing > 0 ? SquareName(checkedKing) : "";
	}

	bool IsPlayersTurn () {
		if (pendingPromotion != 0 || GameTurn != "white" && GameTurn != "black") return false;
		// Checking a person's turn also sets SideSlot as a side effect.
		position[SideSlot] = SideToMove();
		return true;
	}

	int SideToMove () {
		return GameTurn.EndsWith("hite") ? 1 : GameTurn.EndsWith("lack") ? -1 : 0;
	}

	string TurnOf (int side) {
		// With myColor "computerBlack", side -1 gives "computerBlack" and side 1 gives "white".
		return myColor.Length > 0 && (side > 0) == myColor.EndsWith("hite") ? myColor : ColorName(side);
	}

	string CastlingFlags (int kingBit) {
		int castling = position[CastlingSlot];
		// For black, kingBit 8 tests bits 8, 16 and 32.
		return ((castling & kingBit) != 0) + "," + ((castling & kingBit * 2) != 0) + "," + ((castling & kingBit * 4) != 0);
	}

	static string ColorName (int side) {
		return side > 0 ? "white" : "black";
	}

	// A king moving two files castles.
	static bool IsCastling (int type, int from, int to) {
		return type == 9 && Math.Abs(to - from) == 2;
	}

	static string SquareName (int index) {
		// For example, 65 gives 'a' + 4 = 'e' and rank 10 - 6 = 4, so "e4".
		return "" + (char)(96 + index % 10) + (10 - index / 10);
	}

	static int SquareIndex (string name) {
		// For example, "e4" gives 91 + 4 - 30 = 65.
		return 91 + name[0] - 'a' - 10 * (name[1] - '1');
	}

	List<int> LegalMoves () {
		List<int> legal = new List<int>();
		int[] candidates = new int[256], next = new int[PositionSize];
		int count = GenerateMoves(position, candidates, false);
		// MakeMove into a scratch array filters out moves that leave the mover's own king
		// attacked.
		for (int i = 0; i < count; i++) if (MakeMove(position, candidates[i], next)) legal.Add(candidates[i]);
		return legal;
	}

	string San (int move) {
		int from = move & 127, to = move >> 7 & 127, promotion = move >> 14, type = Math.Abs(position[from]) / 10;
		if (IsCastling(type, from, to)) return to > from ? "O-O" : "O-O-O";
		bool capture = position[to] != 0 || type == 1 && to == position[EnPassantSlot];
		string fromName = SquareName(from);
		// Pawns name their file only when capturing, as in "exd5" or "e8=Q".
		if (type == 1) return (capture ? fromName.Substring(0, 1) + "x" : "") + SquareName(to) + (promotion > 0 ? "=" + PieceLetters[promotion] : "");
		bool any = false, file = false, rank = false;
		foreach (int other in LegalMoves()) {
			string otherName = SquareName(other & 127);
			// Another legal move of the same piece type to the same square, from a different
			// square.
			if ((other >> 7 & 127) == to && otherName != fromName && Math.Abs(position[other & 127]) / 10 == type) {
				any = true;
				file |= otherName[0] == fromName[0];
				rank |= otherName[1] == fromName[1];
			}
		}
		// For example, knights on b1 and f3 that can both reach d2 differ by file, so the move is
		// "Nbd2"; the rank is used only when the files match, and the full square only when both
		// match.
		return PieceLetters[type] + (!any ? "" : !file ? fromName.Substring(0, 1) : !rank ? fromName.Substring(1) : fromName) + (capture ? "x" : "") + SquareName(to);
	}

	int ParseSan (string san) {
		// Check marks and annotations are dropped, and '0' becomes 'O' so "0-0" reads as castling.
		san = san.TrimEnd('+', '#', '!', '?').Replace('0', 'O');
		List<int> legal = LegalMoves();
		if (san.StartsWith("O-O")) {
			int king = position[SideSlot] > 0 ? 95 : 25, kingTarget = san == "O-O-O" ? king - 2 : king + 2;
			// First throws when that castling move isn't legal.
			return legal.First(candidate => candidate == (king | kingTarget << 7));
		}
		int type = "KQRBN".IndexOf(san[0]) >= 0 ? PieceLetters.IndexOf(san[0]) : 1, promotion = 0, equalsSign = san.IndexOf('=');
		if (equalsSign > 0) {
			promotion = PieceLetters.IndexOf(san[equalsSign + 1]);
			san = san.Substring(0, equalsSign);
		} else if (type == 1 && "QRBN".IndexOf(san[san.Length - 1]) >= 0) {
			promotion = PieceLetters.IndexOf(san[san.Length - 1]);
			san = san.Substring(0, san.Length - 1);
		}
		int to = SquareIndex(san.Substring(san.Length - 2));
		// What lies between the piece letter and the target, without 'x': "Nbd2" gives "b", "exd5"
		// gives "e", "R1a3" gives "1".
		string disambiguation = san.Substring(type == 1 ? 0 : 1, san.Length - (type == 1 ? 2 : 3)).Replace("x", "");
		// First throws InvalidOperationException when no legal move fits.
		return legal.First(candidate => (candidate >> 7 & 127) == to && candidate >> 14 == promotion && Math.Abs(position[candidate & 127]) / 10 == type
			&& disambiguation.All(mark => SquareName(candidate & 127).IndexOf(mark) >= 0));
	}

	// "e2e4", "e1g1O-O", "e7e8=Q" (a trailing mark tolerated); a promotion without its letter is a queen.
	int EntryMove (string entry) {
		// With no '=', the promotion is a queen.
		int key = SquareIndex(entry.Substring(0, 2)) | SquareIndex(entry.Substring(2, 2)) << 7, equalsSign = entry.IndexOf('='), promotion = equalsSign > 0 ? PieceLetters.IndexOf(entry[equalsSign + 1]) : 8;
		return LegalMoves().First(candidate => (candidate & 16383) == key && (candidate >> 14 == 0 || candidate >> 14 == promotion));
	}

	// The piece type of code if it belongs to side, else 0.
	static int TypeOf (int code, int side) {
		// 99 is excluded because 99 / 10 would read as a king.
		return code != 99 && code * side > 0 ? code * side / 10 : 0;
	}

	static int CastlingMask (int square) {
		// Moving from or onto e1, a1, h1, e8, a8 or h8 clears the matching right; -1 keeps them
		// all.
		return square == 95 ? ~1 : square == 91 ? ~2 : square == 98 ? ~4 : square == 25 ? ~8 : square == 21 ? ~16 : square == 28 ? ~32 : -1;
	}

	// A move is from | to << 7 | promotion type << 14. Returns false if it leaves the mover's king attacked.
	static bool MakeMove (int[] board, int move, int[] next) {
		Array.Copy(board, next, PositionSize);
		int from = move & 127, to = move >> 7 & 127, promotion = move >> 14, piece = board[from], side = piece > 0 ? 1 : -1, type = piece * side / 10;
		next[IdleSlot] = type == 1 || board[to] != 0 ? 0 : board[IdleSlot] + 1;
		// An en passant capture removes the pawn behind the target square: white taking on d6 (44)
		// clears d5 (54).
		if (type == 1 && to == board[EnPassantSlot]) next[to + 10 * side] = 0;
		// Only a double step sets the square: e2 (85) to e4 (65) gives e3 (75).
		next[EnPassantSlot] = type == 1 && Math.Abs(to - from) == 20 ? (from + to) / 2 : 0;
		if (type == 9) {
			next[side > 0 ? WhiteKingSlot : BlackKingSlot] = to;
			// Kingside castling moves the h rook to f, and queenside castling moves the a rook to
			// d.
			if (to - from == 2) { next[from + 1] = next[to + 1]; next[to + 1] = 0; next[CastlingSlot] &= CastlingMask(to + 1); }
			if (from - to == 2) { next[from - 1] = next[to - 2]; next[to - 2] = 0; next[CastlingSlot] &= CastlingMask(to - 2); }
		}
		// A promoted piece keeps the pawn's units digit: pawn 15 becomes queen 85.
		next[to] = promotion > 0 ? side * (promotion * 10 + piece * side % 10) : piece;
		next[from] = 0;
		// This also clears the right for a rook captured on its home square.
		next[CastlingSlot] &= CastlingMask(from) & CastlingMask(to);
		next[SideSlot] = -side;
		return !Attacked(next, next[side > 0 ? WhiteKingSlot : BlackKingSlot], -side);
	}

	// Is square attacked by side.
	static bool Attacked (int[] board, int square, int side) {
		// A white pawn on p attacks p - 9 and p - 11, so an attacking pawn for side sits at square
		// + 9·side or square + 11·side.
		if (TypeOf(board[square + 9 * side], side) == 1 || TypeOf(board[square + 11 * side], side) == 1) return true;
		foreach (int offset in KnightOffsets) if (TypeOf(board[square + offset], side) == 2) return true;
		foreach (int offset in KingOffsets) {
			if (TypeOf(board[square + offset], side) == 9) return true;
			int target = square + offset, type;
			while (board[target] == 0) target += offset;
			type = TypeOf(board[target], side);
			// The blocker counts if it is a queen, a rook on a ±1/±10 line, or a bishop on a
			// diagonal.
			if (type == 8 || type == (offset == 1 || offset == -1 || offset == 10 || offset == -10 ? 4 : 3)) return true;
		}
		return false;
	}

	// Pseudo-legal moves of the side to move into moves; captures (and en passant) only when capturesOnly.
	static int GenerateMoves (int[] board, int[] moves, bool capturesOnly) {
		int count = 0, side = board[SideSlot];
		for (int from = 21; from < 99; from++) {
			int type = TypeOf(board[from], side);
			if (type == 0) continue;
			if (type == 1) {
				int ahead = from - 10 * side;
				if (!capturesOnly && board[ahead] == 0) {
					count = AddPawnMoves(moves, count, from, ahead);
					// Double step from the starting row: row 8 for white, row 3 for black.
					if (from / 10 == (side > 0 ? 8 : 3) && board[ahead - 10 * side] == 0) moves[count++] = from | ahead - 10 * side << 7;
				}
				for (int to = ahead - 1; to <= ahead + 1; to += 2)
					if (TypeOf(board[to], -side) > 0 || to == board[EnPassantSlot]) count = AddPawnMoves(moves, count, from, to);
				continue;
			}
			// The queen (type 8) falls through to the king offsets and slides; knights and kings
			// take single steps.
			foreach (int offset in type == 2 ? KnightOffsets : type == 3 ? BishopOffsets : type == 4 ? RookOffsets : KingOffsets)
				for (int to = from + offset; ; to += offset) {
					int occupant = board[to];
					if (occupant == 99 || occupant * side > 0) break;
					if (occupant != 0 || !capturesOnly) moves[count++] = from | to << 7;
					if (occupant != 0 || type == 2 || type == 9) break;
				}
			// Castling needs the king on its home square, the king's castling bit, and a king not
			// in check.
			if (type == 9 && !capturesOnly && from == (side > 0 ? 95 : 25) && (board[CastlingSlot] & (side > 0 ? 1 : 8)) != 0 && !Attacked(board, from, -side)) {
				int kingBit = side > 0 ? 1 : 8;
				// The king's landing square is tested later by MakeMove.
				if ((board[CastlingSlot] & kingBit * 4) != 0 && board[from + 1] == 0 && board[from + 2] == 0 && TypeOf(board[from + 3], side) == 4 && !Attacked(board, from + 1, -side))
					moves[count++] = from | from + 2 << 7;
				if ((board[CastlingSlot] & kingBit * 2) != 0 && board[from - 1] == 0 && board[from - 2] == 0 && board[from - 3] == 0 && TypeOf(board[from - 4], side) == 4 && !Attacked(board, from - 1, -side))
					moves[count++] = from | from - 2 << 7;
			}
		}
		return count;
	}

	static int AddPawnMoves (int[] moves, int count, int from, int to) {
		// Row 2 is rank 8 and row 9 is rank 1; a promotion adds four moves, queen first.
		if (to / 10 == 2 || to / 10 == 9) foreach (int promotion in PromotionTypes) moves[count++] = from | to << 7 | promotion << 14;
		else moves[count++] = from | to << 7;
		return count;
	}

	int Think (int[] root) {
		stopwatch = Stopwatch.StartNew();
		int best = 0;
		// Iterative deepening; past depth 1 a search longer than 4 s is dropped for the last finished one.
		for (int depth = 1; depth <= treeDepth; depth++) {
			abort = false;
			timeLimited = depth > 1;
			// The last finished iteration's move is searched first at the root.
			AlphaBeta(root, depth, -Infinity, Infinity, 0, best);
			if (abort) break;
			best = rootBestMove;
		}
		return best;
	}

	int AlphaBeta (int[] board, int depth, int alpha, int beta, int ply, int hint) {
		if (depth == 0) return Quiescence(board, alpha, beta, ply, 6);
		// Every 1024 nodes the search checks for a stop request and, when timeLimited, a limit of
		// 4000 ms.
		if ((++nodes & 1023) == 0 && (stop || timeLimited && stopwatch.ElapsedMilliseconds > 4000)) abort = true;
		if (abort) return 0;
		int[] next = searchBoards[ply + 1];
		int count = OrderMoves(board, ply, false, hint), legal = 0;
		for (int i = 0; i < count; i++) {
			int move = PickMove(ply, i, count);
			if (!MakeMove(board, move, next)) continue;
			legal++;
			// Negamax: the child's score is negated with the window swapped.
			int score = -AlphaBeta(next, depth - 1, -beta, -alpha, ply + 1, 0);
			if (abort) return 0;
			if (score > alpha) {
				alpha = score;
				if (ply == 0) rootBestMove = move;
				if (alpha >= beta) {
					// Only quiet moves, with an empty target, become killers.
					if (board[move >> 7 & 127] == 0) killerMoves[ply] = move;
					return alpha;
				}
			}
		}
		// No legal move: mated (sooner is worse) or stalemate.
		return legal > 0 ? alpha : Attacked(board, board[board[SideSlot] > 0 ? WhiteKingSlot : BlackKingSlot], -board[SideSlot]) ? ply - Mate : 0;
	}

	int Quiescence (int[] board, int alpha, int beta, int ply, int depth) {
		// Standing pat lets the side to move decline every capture.
		int standPat = Evaluate(board);
		if (standPat >= beta) return standPat;
		if (standPat > alpha) alpha = standPat;
		if (depth == 0) return alpha;
		int[] next = searchBoards[ply + 1];
		// Captures only, for at most six plies; quiescence does no mate or stalemate detection.
		int count = OrderMoves(board, ply, true, 0);
		for (int i = 0; i < count; i++) {
			int move = PickMove(ply, i, count);
			if (!MakeMove(board, move, next)) continue;
			int score = -Quiescence(next, -beta, -alpha, ply + 1, depth - 1);
			if (score >= beta) return score;
			if (score > alpha) alpha = score;
		}
		return alpha;
	}

	// Best move of the last iteration first, then captures by victim value less attacker value, promotions, the killer.
	int OrderMoves (int[] board, int ply, bool capturesOnly, int hint) {
		int[] moves = moveLists[ply], scores = moveScores[ply];
		int count = GenerateMoves(board, moves, capturesOnly);
		for (int i = 0; i < count; i++) {
			int move = moves[i], victim = Math.Abs(board[move >> 7 & 127]) / 10;
			// Example: pawn takes queen scores 100000 + 9000 - 10 = 108990, while queen takes pawn
			// scores 100000 + 1000 - 90 = 100910. A queen promotion adds 8000.
			scores[i] = (move == hint ? Infinity : victim > 0 ? 100000 + PieceValues[victim] * 10 - PieceValues[Math.Abs(board[move & 127]) / 10] / 10 : move == killerMoves[ply] ? 90000 : 0) + (move >> 14) * 1000;
		}
		return count;
	}

	int PickMove (int ply, int index, int count) {
		int[] moves = moveLists[ply], scores = moveScores[ply];
		int best = index;
		// One selection-sort step: the rest of the list is sorted only as far as the loop gets
		// before a cutoff.
		for (int j = index + 1; j < count; j++) if (scores[j] > scores[best]) best = j;
		int move = moves[best], score = scores[best];
		moves[best] = moves[index]; scores[best] = scores[index];
		moves[index] = move; scores[index] = score;
		return move;
	}

	// Material and small positional terms (centrality: 0 in a corner, 12 in the centre), for the side to move.
	static int Evaluate (int[] board) {
		int score = 0;
		for (int i = 21; i < 99; i++) {
			int piece = board[i];
			if (piece == 0 || piece == 99) continue;
			// Rank counts from 0 on each side's own back rank.
			int side = piece > 0 ? 1 : -1, type = piece * side / 10, file = i % 10 - 1, rank = side > 0 ? 9 - i / 10 : i / 10 - 2;
			// For example, a1 gives 14 - 7 - 7 = 0 and d4 gives 14 - 1 - 1 = 12.
			int centrality = 14 - Math.Abs(2 * file - 7) - Math.Abs(2 * rank - 7);
			// Pawns gain 2·rank² plus 4·rank on the d and e files (a white pawn on e4 scores 100 +
			// 18 + 12 = 130). Knights gain 5·centrality - 30, bishops 2·centrality, and rooks 20
			// on the seventh rank. Kings lose 20 off the back rank, gain 15 on the c or g file,
			// and lose centrality.
			score += side * (PieceValues[type] + (type == 1 ? rank * rank * 2 + (file == 3 || file == 4 ? rank * 4 : 0) : type == 2 ? centrality * 5 - 30 : type == 3 ? centrality * 2
				: type == 4 ? (rank == 6 ? 20 : 0) : type == 8 ? centrality : (rank > 0 ? -20 : 0) + (file == 6 || file == 2 ? 15 : 0) - centrality));
		}
		// The score is counted from white's side and turned to the side to move, as negamax needs.
		return score * board[SideSlot];
	}
}
