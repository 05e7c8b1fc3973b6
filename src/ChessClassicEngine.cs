using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

/// <summary>
/// The rules and the computer player. The position is a 10x12 mailbox (idx = 91 - 10*rank + file, 99 off the
/// board, white positive, type = |code|/10) followed by a few state slots; every move makes a new array, so the
/// history is the list of earlier arrays and the search works on its own copies.
/// </summary>
public class ChessClassicEngine {

	public string GameTurn = "white";
	public string myColor = "";
	public bool isAgainstComputer;
	public int treeDepth = 2;
	public volatile bool IsFinished = true;
	public bool InCheck;
	public string checkedSquare = "";
	public sbyte passantSquare;
	public int IdleMoveCounter;
	public string[] gameMove, myGameMove;
	public string restorePiece = "", restorePawnPiece = "";
	// The view's journal of board changes: "d5-" removes the piece on d5, "e4-d5" moves one.
	public readonly List<string> boardMoves = new List<string>();
	// The piece word of an opponent's promotion waiting for PromotePlayerPawn.
	public string remotePromotion;

	// State slots after the 120 squares: en passant square, castling bits (1 white king, 2 a1 rook, 4 h1 rook,
	// 8/16/32 the same for black), side to move, idle half-moves, the kings' squares, and (in history) the move made.
	const int EP = 120, CS = 121, SD = 122, ID = 123, WK = 124, BK = 125, MV = 126, N = 127;
	const int MATE = 100000, INF = 1000000;
	const string Lt = "  NBR   QK";
	static readonly string[] W = { "", "pawn", "knight", "bishop", "rook", "", "", "", "queen", "king" };
	static readonly int[] V = { 0, 100, 320, 330, 500, 0, 0, 0, 900, 0 };
	static readonly int[] SetIndex = { 0, 1, 3, 4, 2, 0, 0, 0, 5, 6 };
	static readonly int[] R0 = { 41, 21, 31, 80, 90, 32, 22, 42 };
	static readonly int[] NO = { -21, -19, -12, -8, 8, 12, 19, 21 }, KO = { -11, -10, -9, -1, 1, 9, 10, 11 };
	static readonly int[] BO = { -11, -9, 9, 11 }, RO = { -10, -1, 1, 10 }, PR = { 8, 4, 3, 2 };

	int[] pos;
	readonly List<int[]> hist = new List<int[]>();
	int pending;

	// Search state, used by the search thread only.
	readonly int[][] B = Bufs(N), ML = Bufs(256), SC = Bufs(256);
	readonly int[] killer = new int[64];
	Stopwatch sw;
	bool abort, lim;
	int nodes, rootBest;
	volatile bool stop;
	Thread th;

	public ChessClassicEngine () {
		Restart();
	}

	static int[][] Bufs (int n) {
		int[][] a = new int[64][];
		for (int i = 0; i < 64; i++) a[i] = new int[n];
		return a;
	}

	// ---- public interface

	public void Restart () {
		GameTurn = myColor == "computerWhite" ? myColor : "white";
		Reset(Initial());
	}

	// A pawn on the last rank waits for PromotePlayerPawn (the board keeps it on its square meanwhile).
	public bool IsPromoting { get { return pending != 0; } }

	public int GetPieceAt (int file, int rank) {
		int v = pos[91 - 10 * rank + file];
		return v == 0 ? 0 : SetIndex[Math.Abs(v) / 10] + (v < 0 ? 6 : 0);
	}

	public bool IsSquareValid (string sq) {
		return Mine() && pos[Idx(sq)] * pos[SD] > 0;
	}

	public bool IsDestinationValid (string from, string to) {
		if (!Mine()) return false;
		int k = Idx(from) | Idx(to) << 7;
		return Legal().Any(x => (x & 16383) == k);
	}

	public bool IsPlayValid (string s) {
		string[] a = s.Split('-');
		return a[1] == GameTurn && W[Math.Abs(pos[Idx(a[2])]) / 10] == a[0] && IsDestinationValid(a[2], a[3]);
	}

	public void PutMove (string from, string to, string promotion, bool remote) {
		if (pending != 0 || Side() == 0) return;
		pos[SD] = Side();
		int k = Idx(from) | Idx(to) << 7, m = Legal().FirstOrDefault(x => (x & 16383) == k);
		if (m == 0) return;
		if (m >> 14 == 0) {
			Commit(m, false, true);
			return;
		}
		// A promotion: the pawn moves on the board view, the engine waits for the piece.
		Journal(m);
		pending = k;
		remotePromotion = remote ? promotion ?? "queen" : null;
	}

	public void PromotePlayerPawn (string s) {
		if (pending == 0) return;
		int m = pending | Array.IndexOf(W, s.Split('-')[1]) << 14;
		pending = 0;
		remotePromotion = null;
		Commit(m, false, false);
	}

	public void CalculateMyMove () {
		if (!IsFinished || pending != 0 || !GameTurn.StartsWith("computer")) return;
		IsFinished = false;
		stop = false;
		pos[SD] = Side();
		int[] p = (int[])pos.Clone();
		th = new Thread(() => {
			int m = Think(p);
			if (!stop && m != 0) Commit(m, true, true);
			IsFinished = true;
		});
		th.IsBackground = true;
		th.Start();
	}

	public void StopThread () {
		stop = true;
		if (th != null) th.Join();
	}

	public bool ValidateEnPassant (string from, string piece, string color, string to) {
		if (hist.Count == 0) return false;
		int[] h = hist[hist.Count - 1];
		int m = h[MV], t = Idx(to);
		return (m & 127) == Idx(from) && (m >> 7 & 127) == t && Math.Abs(h[m & 127]) / 10 == 1 && t == h[EP];
	}

	public void UndoHistoricMove (string entry, bool whiteToMove) {
		if (hist.Count == 0) Rebuild(entry);
		if (hist.Count == 0) return;
		int[] h = hist[hist.Count - 1];
		hist.RemoveAt(hist.Count - 1);
		int m = h[MV], f = m & 127, t = m >> 7 & 127, s = Math.Sign(h[f]), ty = Math.Abs(h[f]) / 10, pr = m >> 14;
		// A promoted piece is removed and its pawn comes back through restorePawnPiece.
		Add(Sq(t) + "-" + (pr > 0 ? "" : Sq(f)));
		if (ty == 9 && Math.Abs(t - f) == 2) Add(t > f ? Sq(t - 1) + "-" + Sq(t + 1) : Sq(t + 1) + "-" + Sq(t - 2));
		if (pr > 0) restorePawnPiece = Col(s) + "-pawn-" + Sq(f);
		if (h[t] != 0) restorePiece = Col(-s) + "-" + W[Math.Abs(h[t]) / 10] + "-" + Sq(t);
		else if (ty == 1 && t == h[EP]) restorePawnPiece = Col(-s) + "-pawn-" + Sq(t + 10 * s);
		pos = h;
		pending = 0;
		GameTurn = TurnOf(whiteToMove ? 1 : -1);
		Sync();
	}

	public void RedoHistoricMove (string entry, bool whiteToMove) {
		int m = EntryMove(entry), s = Math.Sign(pos[m & 127]);
		Do(m, true);
		Finish(s);
	}

	public string GetStateAsString () {
		return string.Join(",", pos.Take(120).Select(x => x.ToString(System.Globalization.CultureInfo.InvariantCulture))) + "*" + Flags(1) + "*" + Flags(8);
	}

	public void FillStateWithString (string board, string whiteCastling, string blackCastling, string passant, bool check, string turn, bool againstComputer) {
		int[] p = new int[N];
		string[] v = board.Split(','), c = (whiteCastling + "," + blackCastling).Split(',');
		for (int i = 0; i < 120; i++) {
			p[i] = int.Parse(v[i], System.Globalization.CultureInfo.InvariantCulture);
			if (p[i] == 90) p[WK] = i;
			if (p[i] == -90) p[BK] = i;
		}
		for (int i = 0; i < 6; i++) if (c[i] == "True") p[CS] |= 1 << i;
		p[EP] = sbyte.Parse(passant);
		p[SD] = turn.EndsWith("lack") || turn.StartsWith("White") ? -1 : 1;
		isAgainstComputer = againstComputer;
		myColor = againstComputer ? (GUISettingss.colorSelection == 0 ? "computerBlack" : "computerWhite") : "";
		GameTurn = turn;
		Reset(p);
	}

	public string[] UpdateBoardFromMoves (string[] sanMoves) {
		List<string> r = new List<string>();
		foreach (string x in sanMoves) {
			int m = ParseSan(x), f = m & 127, t = m >> 7 & 127, s = Math.Sign(pos[f]), ty = Math.Abs(pos[f]) / 10;
			bool ep = ty == 1 && t == pos[EP];
			Do(m, false);
			int e = Finish(s);
			r.Add(Sq(f) + Sq(t) + (ty == 9 && Math.Abs(t - f) == 2 ? (t > f ? "O-O" : "O-O-O")
				: ty == 1 && !ep ? (e == 2 ? "#" : m >> 14 > 0 ? "=" + Lt[m >> 14] : "") : ""));
		}
		return r.ToArray();
	}

	// ---- game bookkeeping

	int[] Initial () {
		int[] p = new int[N];
		for (int i = 0; i < 120; i++) p[i] = i < 20 || i > 99 || i % 10 == 0 || i % 10 == 9 ? 99 : 0;
		for (int f = 0; f < 8; f++) {
			p[91 + f] = R0[f];
			p[21 + f] = -R0[f];
			p[81 + f] = 11 + f;
			p[31 + f] = -11 - f;
		}
		p[CS] = 63;
		p[SD] = 1;
		p[WK] = 95;
		p[BK] = 25;
		return p;
	}

	void Reset (int[] p) {
		pos = p;
		hist.Clear();
		lock (boardMoves) boardMoves.Clear();
		pending = 0;
		remotePromotion = null;
		restorePiece = restorePawnPiece = "";
		gameMove = myGameMove = null;
		Sync();
	}

	// With no history (a game restored at start), the moves so far are replayed from sanPlayList.
	void Rebuild (string entry) {
		int[] keep = pos;
		try {
			pos = Initial();
			for (int i = 0; i < GUISettingss.sanPlayList.Count; i++) Do(ParseSan((string)GUISettingss.sanPlayList[i]), false);
			Do(EntryMove(entry), false);
			if (!pos.Take(120).SequenceEqual(keep.Take(120))) throw new InvalidOperationException();
		} catch (Exception) {
			pos = keep;
			hist.Clear();
		}
	}

	// A move of a person or of the computer: SAN, board, end of game, the move array, the turn.
	void Commit (int m, bool computer, bool journal) {
		int f = m & 127, t = m >> 7 & 127, pr = m >> 14, s = Math.Sign(pos[f]), ty = Math.Abs(pos[f]) / 10;
		bool ep = ty == 1 && t == pos[EP];
		string san = San(m), a = Sq(f), b = Sq(t), w = W[ty];
		Do(m, journal);
		int r = Finish(s);
		// A pawn's mate, promotion or not, gets its '#' from GameMonitor (but for en passant).
		GUISettingss.sanPlayList.Push(san + (r == 1 ? "+" : r == 2 && (ty != 1 || ep) ? "#" : ""));
		string[] arr = { a.Substring(0, 1), a.Substring(1), b.Substring(0, 1), b.Substring(1),
			ty == 9 && Math.Abs(t - f) == 2 ? (t > f ? "O-O" : "O-O-O") : "", pr > 0 ? GUISettingss.kPiece : "",
			pr > 0 ? Lt[pr].ToString() : "", char.ToUpper(w[0]) + w.Substring(1), Col(s), "y" };
		if (computer) myGameMove = arr;
		else gameMove = arr;
	}

	void Do (int m, bool journal) {
		if (journal) Journal(m);
		int[] q = new int[N];
		Make(pos, m, q);
		pos[MV] = m;
		hist.Add(pos);
		pos = q;
		Sync();
	}

	// Sets GameTurn after side s moved; returns 0, 1 check, 2 mate, 3 stalemate.
	int Finish (int s) {
		int r = Legal().Count == 0 ? (InCheck ? 2 : 3) : InCheck ? 1 : 0;
		GameTurn = r == 2 ? (s > 0 ? "White-Wins" : "Black-Wins") : r == 3 || pos[ID] >= 100 ? "Draw" : TurnOf(-s);
		return r;
	}

	void Journal (int m) {
		int f = m & 127, t = m >> 7 & 127, s = Math.Sign(pos[f]), ty = Math.Abs(pos[f]) / 10;
		int c = pos[t] != 0 ? t : ty == 1 && t == pos[EP] ? t + 10 * s : 0;
		if (c != 0) Add(Sq(c) + "-");
		Add(Sq(f) + "-" + Sq(t));
		if (ty == 9 && Math.Abs(t - f) == 2) Add(t > f ? Sq(t + 1) + "-" + Sq(t - 1) : Sq(t - 2) + "-" + Sq(t + 1));
	}

	void Add (string s) {
		lock (boardMoves) boardMoves.Add(s);
	}

	void Sync () {
		passantSquare = (sbyte)pos[EP];
		IdleMoveCounter = pos[ID];
		int k = Attacked(pos, pos[WK], -1) ? pos[WK] : Attacked(pos, pos[BK], 1) ? pos[BK] : 0;
		InCheck = k > 0;
		checkedSquare = k > 0 ? Sq(k) : "";
	}

	bool Mine () {
		if (pending != 0 || GameTurn != "white" && GameTurn != "black") return false;
		pos[SD] = Side();
		return true;
	}

	int Side () {
		return GameTurn.EndsWith("hite") ? 1 : GameTurn.EndsWith("lack") ? -1 : 0;
	}

	string TurnOf (int s) {
		return myColor.Length > 0 && (s > 0) == myColor.EndsWith("hite") ? myColor : Col(s);
	}

	string Flags (int k) {
		int c = pos[CS];
		return ((c & k) != 0) + "," + ((c & k * 2) != 0) + "," + ((c & k * 4) != 0);
	}

	static string Col (int s) {
		return s > 0 ? "white" : "black";
	}

	static string Sq (int i) {
		return "" + (char)(96 + i % 10) + (10 - i / 10);
	}

	static int Idx (string s) {
		return 91 + s[0] - 'a' - 10 * (s[1] - '1');
	}

	List<int> Legal () {
		List<int> r = new List<int>();
		int[] a = new int[256], q = new int[N];
		int n = Gen(pos, a, false);
		for (int i = 0; i < n; i++) if (Make(pos, a[i], q)) r.Add(a[i]);
		return r;
	}

	string San (int m) {
		int f = m & 127, t = m >> 7 & 127, pr = m >> 14, ty = Math.Abs(pos[f]) / 10;
		if (ty == 9 && Math.Abs(t - f) == 2) return t > f ? "O-O" : "O-O-O";
		bool c = pos[t] != 0 || ty == 1 && t == pos[EP];
		string a = Sq(f);
		if (ty == 1) return (c ? a.Substring(0, 1) + "x" : "") + Sq(t) + (pr > 0 ? "=" + Lt[pr] : "");
		bool any = false, file = false, rank = false;
		foreach (int x in Legal()) {
			string g = Sq(x & 127);
			if ((x >> 7 & 127) == t && g != a && Math.Abs(pos[x & 127]) / 10 == ty) {
				any = true;
				file |= g[0] == a[0];
				rank |= g[1] == a[1];
			}
		}
		return Lt[ty] + (!any ? "" : !file ? a.Substring(0, 1) : !rank ? a.Substring(1) : a) + (c ? "x" : "") + Sq(t);
	}

	int ParseSan (string s) {
		s = s.TrimEnd('+', '#', '!', '?').Replace('0', 'O');
		List<int> l = Legal();
		if (s.StartsWith("O-O")) {
			int k = pos[SD] > 0 ? 95 : 25, to = s == "O-O-O" ? k - 2 : k + 2;
			return l.First(x => x == (k | to << 7));
		}
		int ty = "KQRBN".IndexOf(s[0]) >= 0 ? Lt.IndexOf(s[0]) : 1, pr = 0, e = s.IndexOf('=');
		if (e > 0) {
			pr = Lt.IndexOf(s[e + 1]);
			s = s.Substring(0, e);
		} else if (ty == 1 && "QRBN".IndexOf(s[s.Length - 1]) >= 0) {
			pr = Lt.IndexOf(s[s.Length - 1]);
			s = s.Substring(0, s.Length - 1);
		}
		int t = Idx(s.Substring(s.Length - 2));
		string d = s.Substring(ty == 1 ? 0 : 1, s.Length - (ty == 1 ? 2 : 3)).Replace("x", "");
		return l.First(x => (x >> 7 & 127) == t && x >> 14 == pr && Math.Abs(pos[x & 127]) / 10 == ty
			&& d.All(ch => Sq(x & 127).IndexOf(ch) >= 0));
	}

	// "e2e4", "e1g1O-O", "e7e8=Q" (a trailing mark tolerated); a promotion without its letter is a queen.
	int EntryMove (string e) {
		int k = Idx(e.Substring(0, 2)) | Idx(e.Substring(2, 2)) << 7, i = e.IndexOf('='), pr = i > 0 ? Lt.IndexOf(e[i + 1]) : 8;
		return Legal().First(x => (x & 16383) == k && (x >> 14 == 0 || x >> 14 == pr));
	}

	// ---- rules on arrays (shared by the game and the search)

	// The piece type of v if it belongs to side s, else 0.
	static int T (int v, int s) {
		return v != 99 && v * s > 0 ? v * s / 10 : 0;
	}

	static int Cm (int x) {
		return x == 95 ? ~1 : x == 91 ? ~2 : x == 98 ? ~4 : x == 25 ? ~8 : x == 21 ? ~16 : x == 28 ? ~32 : -1;
	}

	// A move is from | to << 7 | promotion type << 14. Returns false if it leaves the mover's king attacked.
	static bool Make (int[] p, int m, int[] q) {
		Array.Copy(p, q, N);
		int f = m & 127, t = m >> 7 & 127, pr = m >> 14, v = p[f], s = v > 0 ? 1 : -1, ty = v * s / 10;
		q[ID] = ty == 1 || p[t] != 0 ? 0 : p[ID] + 1;
		if (ty == 1 && t == p[EP]) q[t + 10 * s] = 0;
		q[EP] = ty == 1 && Math.Abs(t - f) == 20 ? (f + t) / 2 : 0;
		if (ty == 9) {
			q[s > 0 ? WK : BK] = t;
			if (t - f == 2) { q[f + 1] = q[t + 1]; q[t + 1] = 0; q[CS] &= Cm(t + 1); }
			if (f - t == 2) { q[f - 1] = q[t - 2]; q[t - 2] = 0; q[CS] &= Cm(t - 2); }
		}
		q[t] = pr > 0 ? s * (pr * 10 + v * s % 10) : v;
		q[f] = 0;
		q[CS] &= Cm(f) & Cm(t);
		q[SD] = -s;
		return !Attacked(q, q[s > 0 ? WK : BK], -s);
	}

	// Is square sq attacked by side s.
	static bool Attacked (int[] p, int sq, int s) {
		if (T(p[sq + 9 * s], s) == 1 || T(p[sq + 11 * s], s) == 1) return true;
		foreach (int o in NO) if (T(p[sq + o], s) == 2) return true;
		foreach (int o in KO) {
			if (T(p[sq + o], s) == 9) return true;
			int x = sq + o, ty;
			while (p[x] == 0) x += o;
			ty = T(p[x], s);
			if (ty == 8 || ty == (o == 1 || o == -1 || o == 10 || o == -10 ? 4 : 3)) return true;
		}
		return false;
	}

	// Pseudo-legal moves of the side to move into a; captures (and en passant) only when caps.
	static int Gen (int[] p, int[] a, bool caps) {
		int n = 0, s = p[SD];
		for (int x = 21; x < 99; x++) {
			int ty = T(p[x], s);
			if (ty == 0) continue;
			if (ty == 1) {
				int u = x - 10 * s;
				if (!caps && p[u] == 0) {
					n = Pawn(a, n, x, u);
					if (x / 10 == (s > 0 ? 8 : 3) && p[u - 10 * s] == 0) a[n++] = x | u - 10 * s << 7;
				}
				for (int t = u - 1; t <= u + 1; t += 2)
					if (T(p[t], -s) > 0 || t == p[EP]) n = Pawn(a, n, x, t);
				continue;
			}
			foreach (int o in ty == 2 ? NO : ty == 3 ? BO : ty == 4 ? RO : KO)
				for (int t = x + o; ; t += o) {
					int w = p[t];
					if (w == 99 || w * s > 0) break;
					if (w != 0 || !caps) a[n++] = x | t << 7;
					if (w != 0 || ty == 2 || ty == 9) break;
				}
			if (ty == 9 && !caps && x == (s > 0 ? 95 : 25) && (p[CS] & (s > 0 ? 1 : 8)) != 0 && !Attacked(p, x, -s)) {
				int k = s > 0 ? 1 : 8;
				if ((p[CS] & k * 4) != 0 && p[x + 1] == 0 && p[x + 2] == 0 && T(p[x + 3], s) == 4 && !Attacked(p, x + 1, -s))
					a[n++] = x | x + 2 << 7;
				if ((p[CS] & k * 2) != 0 && p[x - 1] == 0 && p[x - 2] == 0 && p[x - 3] == 0 && T(p[x - 4], s) == 4 && !Attacked(p, x - 1, -s))
					a[n++] = x | x - 2 << 7;
			}
		}
		return n;
	}

	static int Pawn (int[] a, int n, int x, int t) {
		if (t / 10 == 2 || t / 10 == 9) foreach (int pr in PR) a[n++] = x | t << 7 | pr << 14;
		else a[n++] = x | t << 7;
		return n;
	}

	// ---- search

	int Think (int[] p) {
		sw = Stopwatch.StartNew();
		int best = 0;
		// Iterative deepening; past depth 1 a search longer than 4 s is dropped for the last finished one.
		for (int d = 1; d <= treeDepth; d++) {
			abort = false;
			lim = d > 1;
			AB(p, d, -INF, INF, 0, best);
			if (abort) break;
			best = rootBest;
		}
		return best;
	}

	int AB (int[] p, int d, int a, int b, int ply, int hint) {
		if (d == 0) return Q(p, a, b, ply, 6);
		if ((++nodes & 1023) == 0 && (stop || lim && sw.ElapsedMilliseconds > 4000)) abort = true;
		if (abort) return 0;
		int[] q = B[ply + 1];
		int n = Order(p, ply, false, hint), legal = 0;
		for (int i = 0; i < n; i++) {
			int m = Pick(ply, i, n);
			if (!Make(p, m, q)) continue;
			legal++;
			int v = -AB(q, d - 1, -b, -a, ply + 1, 0);
			if (abort) return 0;
			if (v > a) {
				a = v;
				if (ply == 0) rootBest = m;
				if (a >= b) {
					if (p[m >> 7 & 127] == 0) killer[ply] = m;
					return a;
				}
			}
		}
		// No legal move: mated (sooner is worse) or stalemate.
		return legal > 0 ? a : Attacked(p, p[p[SD] > 0 ? WK : BK], -p[SD]) ? ply - MATE : 0;
	}

	int Q (int[] p, int a, int b, int ply, int qd) {
		int e = Eval(p);
		if (e >= b) return e;
		if (e > a) a = e;
		if (qd == 0) return a;
		int[] q = B[ply + 1];
		int n = Order(p, ply, true, 0);
		for (int i = 0; i < n; i++) {
			int m = Pick(ply, i, n);
			if (!Make(p, m, q)) continue;
			int v = -Q(q, -b, -a, ply + 1, qd - 1);
			if (v >= b) return v;
			if (v > a) a = v;
		}
		return a;
	}

	// Best move of the last iteration first, then captures by victim value less attacker value, promotions, the killer.
	int Order (int[] p, int ply, bool caps, int hint) {
		int[] mv = ML[ply], sc = SC[ply];
		int n = Gen(p, mv, caps);
		for (int i = 0; i < n; i++) {
			int m = mv[i], v = Math.Abs(p[m >> 7 & 127]) / 10;
			sc[i] = (m == hint ? INF : v > 0 ? 100000 + V[v] * 10 - V[Math.Abs(p[m & 127]) / 10] / 10 : m == killer[ply] ? 90000 : 0) + (m >> 14) * 1000;
		}
		return n;
	}

	int Pick (int ply, int i, int n) {
		int[] mv = ML[ply], sc = SC[ply];
		int b = i;
		for (int j = i + 1; j < n; j++) if (sc[j] > sc[b]) b = j;
		int m = mv[b], s = sc[b];
		mv[b] = mv[i]; sc[b] = sc[i];
		mv[i] = m; sc[i] = s;
		return m;
	}

	// Material and small positional terms (c: 0 in a corner, 12 in the centre), for the side to move.
	static int Eval (int[] p) {
		int e = 0;
		for (int i = 21; i < 99; i++) {
			int v = p[i];
			if (v == 0 || v == 99) continue;
			int s = v > 0 ? 1 : -1, ty = v * s / 10, f = i % 10 - 1, r = s > 0 ? 9 - i / 10 : i / 10 - 2;
			int c = 14 - Math.Abs(2 * f - 7) - Math.Abs(2 * r - 7);
			e += s * (V[ty] + (ty == 1 ? r * r * 2 + (f == 3 || f == 4 ? r * 4 : 0) : ty == 2 ? c * 5 - 30 : ty == 3 ? c * 2
				: ty == 4 ? (r == 6 ? 20 : 0) : ty == 8 ? c : (r > 0 ? -20 : 0) + (f == 6 || f == 2 ? 15 : 0) - c));
		}
		return e * p[SD];
	}
}
