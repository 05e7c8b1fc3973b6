/*
 * Drives alice's game through the settings screens against a chat room server run in process on a
 * free loopback port, while a background thread polls the same room as bob. The Room constructor
 * points the room host names at that port through UNITY_WWW_HOSTS, so it must run before the game
 * starts. Dispose stops the server, restores the variable and clears static login flags. Tests
 * send bob's lines with Say and wait with Heard for alice's; each poll fetches new messages after
 * the marker kept from the last one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The stand-in room in process. Bob, the other side, polls every second on a thread of his own (so the room
/// keeps him) and posts a game's messages; what he hears is kept.</summary>
class Room : IDisposable
{
	readonly ChatRoom.ChatRoomServer server;
	readonly HttpClient http = new HttpClient();
	/// <summary>
	/// Read by the poll thread without the lock; Say checks it again under the lock.
	/// </summary>
	volatile bool gone;
	/// <summary>
	/// hosts keeps the variable's prior value for Dispose; bob holds the login reply, which is sent
	/// as ajx_user on each poll.
	/// </summary>
	readonly string url, bob, hosts = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS");
	readonly List<string> heard = new List<string>();
	/// <summary>
	/// Marker from the previous reply, sent back as ajx_last.
	/// </summary>
	string last = "0";
	public string users = "";

	/// <summary>
	/// major is the version handed to the server; the test that expects a download offer passes
	/// "13".
	/// </summary>
	public Room(string major = "12")
	{
		// Binding port 0 lets the system pick a free port, which is then released for the server
		// to take.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		server = new ChatRoom.ChatRoomServer(port, new Dictionary<string, string> { ["alice"] = "secret", ["bob"] = "secret" }, "5.1.0.0", major);
		server.Start();
		url = "http://127.0.0.1:" + port + "/";
		Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", "www.chessroom.example=127.0.0.1:" + port + ",www.quabetix.example=127.0.0.1:" + port);
		bob = Post("login.php", "blab_name", "bob", "blab_pass", "secret");
		// A background thread does not hold the test process open; the loop stops once gone is
		// set.
		new Thread(() => { while (!gone) { Say(null); Thread.Sleep(1000); } }) { IsBackground = true }.Start();
	}

	/// <summary>
	/// Pairs the arguments as field name then value, so ("a", "1", "b", "2") sends a=1 and b=2, and
	/// blocks until the reply is read.
	/// </summary>
	string Post(string page, params string[] f) => http.PostAsync(url + page, new FormUrlEncodedContent(
		Enumerable.Range(0, f.Length / 2).Select(i => new KeyValuePair<string, string>(f[2 * i], f[2 * i + 1])))).Result.Content.ReadAsStringAsync().Result;

	// One poll as bob, posting the line when given.
	public void Say(string line)
	{
		// The lock keeps bob's thread and the test thread from polling at once, so last and heard
		// stay in step.
		lock (heard)
		{
			if (gone) return;
			// The reply splits on '^' into the next marker, the messages joined by '|', and the
			// user list.
			string[] a = Post("aroom.php", new[] { "ajx_user", bob, "ajx_name", "bob", "ajx_last", last, "ajx_zone", "0", "rnd", "1" }
				.Concat(line == null ? new string[0] : new[] { "ajx_line", line, "ajx_lbiu", "000", "ajx_lclr", "0" }).ToArray()).Split('^');
			last = a[0];
			users = a[2];
			// Each message keeps what follows the first '*' after its first '#', so "3#bob*hi"
			// gives "hi".
			heard.AddRange(a[1].Split('|').Where(m => m != "").Select(m => m.Substring(m.IndexOf('*', m.IndexOf('#')) + 1)));
		}
	}

	public bool Heard(string text)
	{
		// Polls first so messages still waiting in the room are counted; the match must be a whole
		// message.
		Say(null);
		lock (heard) return heard.Contains(text);
	}

	// Holds the room's one handler on a request whose body has not come, so the replies wait until the socket sends it.
	public Socket Stall()
	{
		Socket s = new Socket(SocketType.Stream, ProtocolType.Tcp);
		s.Connect(new Uri(url).Host, new Uri(url).Port);
		// Content-Length 1 with no body leaves the handler waiting; one byte sent on the socket
		// releases it.
		s.Send(System.Text.Encoding.ASCII.GetBytes("POST /x HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: 1\r\n\r\n"));
		return s;
	}

	// Bob quits without a word.
	public void Leave() => gone = true;

	public void Dispose()
	{
		// Set under the lock so that a poll in flight ends before the server stops.
		lock (heard) gone = true;
		server.Stop();
		Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", hosts);
		// Static flags outlive the test; clearing them lets the next test start logged out.
		GUIQuabetix.loggedin = GUISettingss.disabled = GUINavegation.showchat = false;
	}
}

public class OnlineTests
{
	/// <summary>
	/// Prefix of invitation lines; moves, chat, surrender and stop lines are sent without it.
	/// </summary>
	const string P = "CHESSQBX ";

	/// <summary>
	/// 5 ms of real time per frame gives network replies time to arrive within the frame budget.
	/// </summary>
	static void Until(Func<bool> done, float seconds = 30) => Play.Until(done, seconds, 5);

	// A new start of alice's game with her saved credentials; Settings, Online, Check Login.
	static void Alice(string password = "secret")
	{
		Play.NewHome();
		PlayerPrefs.SetString("Username", "alice");
		PlayerPrefs.SetString("Password", password);
		GUIQuabetix.loggedin = GUIQuabetix.allTests = GUINavegation.gameStarted = false;
		GUIQuabetix.invited = GUIQuabetix.invitedby = GUIQuabetix.errorstring = "";
		GUIQuabetix.friendslist = new string[0];
		Play.Start();
		Play.Do("click Settings");
		Play.Do("click Online");
		Play.Do("click Check Login");
		Until(() => GUIQuabetix.loggedin || GUIQuabetix.errorstring != "");
	}

	// Alice invites bob, who accepts: both in the Game scene.
	static Room InGame()
	{
		// The room must exist before Alice starts so the game can reach it; on return alice is the
		// inviter, so she plays white.
		Room r = new Room();
		Alice();
		Until(() => GUIQuabetix.friendslist.Contains("bob"));
		Play.Do("click Invite");
		Until(() => r.Heard(P + "Invitation from alice to bob"));
		r.Say(P + "Invitation accepted from bob to alice");
		Until(() => Application.loadedLevelName == "Game" && GUISettingss.gameReady);
		Play.Frames(1);
		return r;
	}

	[Fact]
	public void LoginIsRefusedWithItsReasonThenAcceptedWithThePlayersListAndLogout()
	{
		// Created and disposed at once, the room leaves no server and the host variable restored,
		// so the login cannot reach a room.
		new Room().Dispose();
		Alice();
		Assert.StartsWith("Cannot reach the game room: ", GUIQuabetix.errorstring);
		using (Room r = new Room())
		{
			Alice("wrong");
			Assert.Contains("Label \"Error: wrong user name or password\"", Play.Look());
			Assert.False(GUIQuabetix.loggedin);
			GUIQuabetix.password = "secret";
			Play.Do("click Login");
			Until(() => Play.Look().Contains("Grid \"bob [x]\""));
			Assert.Contains("Grid \"online\"", Play.Look());
			Assert.Contains("Grid \"Practice\" (disabled)", Play.Look());
			Assert.DoesNotContain("Download New Version", Play.Look());
			r.Say(null);
			Assert.Contains("#alice*online", r.users);
			Play.Do("click Logout");
			Until(() => !GUIQuabetix.loggedin);
			r.Say(null);
			Assert.DoesNotContain("alice", r.users);
			Assert.Contains("Button \"Login\"", Play.Look());
			Play.Do("quit"); // the password typed is not saved
			Assert.DoesNotContain("secret", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "prefs")));
		}
	}

	[Fact]
	public void InvitationsAreDeclinedCancelledOrAcceptedAndTheInviterPlaysWhite()
	{
		using Room r = new Room();
		Alice();
		Until(() => GUIQuabetix.friendslist.Contains("bob"));
		r.Say(P + "Invitation from bob to alice");
		Until(() => Play.Look().Contains("bob invites you to play. Accept?"));
		Play.Do("click No");
		Until(() => r.Heard(P + "Invitation denied from alice to bob"));
		Until(() => GUIQuabetix.friendslist.Contains("bob"));
		Play.Do("click " + (Play.Index("Grid \"bob") - 1));
		Play.Do("click " + (Play.Index("Grid \"bob") - 1));
		Until(() => r.Heard(P + "Invitation from alice to bob"));
		Assert.Contains("Waiting for bob...", Play.Look());
		Play.Do("click Cancel");
		Until(() => r.Heard(P + "Invitation cancelled from alice to bob"));
		Assert.Contains("Button \"Invite\"", Play.Look());

		r.Say(P + "Invitation from bob to alice");
		Until(() => Play.Look().Contains("Button \"Yes\""));
		Play.Do("click Yes");
		Assert.Equal("Game", Application.loadedLevelName);
		Until(() => r.Heard(P + "Invitation accepted from alice to bob"));
		// bob invited, so bob is player1 with the white pieces and alice waits.
		Assert.Equal(("bob", "alice", false), (GUISettingss.player1, GUISettingss.player2, GUISettingss.isMyTurn));
		Assert.Contains("Button \"Surrender\"", Play.Look());
	}

	[Fact]
	public void MovesAndChatLinesTravelBothWaysAndTurnsAlternate()
	{
		using Room r = InGame();
		Assert.Equal(("alice", true), (GUISettingss.player1, GUISettingss.isMyTurn));
		Play.Do("drag e2 e4");
		Until(() => r.Heard("Game move from alice to bob move = e2-e4"));
		Play.Do("drag d2 d4");
		// A second drag while it is bob's turn leaves the pawn in place.
		Assert.Equal("WhitePawn", Play.On("d2"));
		r.Say("Game move from bob to alice move = e7-e5");
		Until(() => Play.On("e5") == "BlackPawn" && GUISettingss.isMyTurn);

		r.Say("Send Message from bob to alice :hello alice");
		// The room is slower than two polls: the line still shows once.
		using (Socket s = r.Stall())
		{
			Play.Frames(150, 5);
			// Sends the one body byte the stalled request declared, letting the room answer the
			// polls it held.
			s.Send(new byte[] { 61 });
		}
		Until(() => Play.Look().Contains("\nbob     : hello alice"));
		Play.Frames(30, 5);
		// Equal first and last positions mean the line was logged once.
		Assert.Equal(GUINavegation.chatLog.IndexOf("hello alice"), GUINavegation.chatLog.LastIndexOf("hello alice"));
		Play.Do("type " + Play.Index("TextField") + " hi bob");
		Play.Do("click Send");
		Until(() => r.Heard("Send Message from alice to bob :hi bob"));
		Assert.Contains("\nalice   : hi bob", GUINavegation.chatLog);
	}

	[Fact]
	public void APromotionTravelsWithItsPiece()
	{
		using Room r = InGame();
		// Even entries are alice's drags and odd ones are bob's moves; her g pawn captures on h5
		// and walks to h8.
		string[] m = "g2g4 h7h5 g4h5 h8h6 g1f3 h6g6 h5h6 b8c6 h6h7 c6d4 h7h8".Split(' ');
		for (int i = 0; i < m.Length; i++)
			if (i % 2 == 0)
			{
				Play.Do("drag " + m[i].Substring(0, 2) + " " + m[i].Substring(2));
				Play.Frames(30);
			}
			else
			{
				// The room form puts a dash between the squares, so "h7h5" becomes "h7-h5".
				r.Say("Game move from bob to alice move = " + m[i].Insert(2, "-"));
				Until(() => GUISettingss.isMyTurn);
			}
		Until(() => Play.Look().Contains("Promote Pawn"));
		Play.Frames(30);
		Play.Do("click Rook");
		// The chosen piece travels as a third dash-separated part.
		Until(() => r.Heard("Game move from alice to bob move = h7-h8-rook"));
		Assert.Equal("WhiteRook", Play.On("h8"));
		Assert.Empty(Player.errors);
	}

	[Fact]
	public void ASurrenderNamesTheSameWinnerOnBothSides()
	{
		using Room r = InGame();
		r.Say("Send Surrender message from bob to alice");
		Until(() => Play.Look().Contains("alice is the winner!"));
		Play.Do("click Yes");
		Assert.Equal(("bob", false), (GUISettingss.player1, GUISettingss.isMyTurn));
		Play.Do("click Surrender");
		Play.Do("click Yes");
		Until(() => r.Heard("Send Surrender message from alice to bob"));
		Assert.Contains("bob is the winner!", Play.Look());
	}

	[Fact]
	public void TheGameEndsWhenTheOpponentStopsItOrIsGone()
	{
		using (Room r = InGame())
		{
			r.Say("Stop Game from bob to alice");
			Until(() => GUINavegation.chatLog.Contains("Game terminated by bob"));
			Until(() => Application.loadedLevelName == "Settings" && !GUIQuabetix.loggedin);
		}
		using (Room r = InGame())
		{
			r.Leave();
			// Up to 200 s of game time is allowed for the game to report bob absent.
			Until(() => GUINavegation.chatLog.Contains("bob is not online. Disconnecting..."), 200);
			Until(() => Application.loadedLevelName == "Settings" && !GUIQuabetix.loggedin);
		}
	}

	[Fact]
	public void ANewMajorVersionIsOfferedInTheIntroAndSettings()
	{
		using Room r = new Room("13");
		Play.NewHome();
		// The intro is built directly instead of through Play.Start, so the offer can be checked
		// while the Intro scene is still loaded.
		Player.sceneBuilder = Scenes.Build;
		Player.Reset("Intro");
		Until(() => Play.Look().Contains("Download New Version"));
		Assert.Equal("Intro", Application.loadedLevelName);
		Until(() => Application.loadedLevelName == "Game");
		Play.Frames(2);
		Play.Do("click Settings");
		Assert.Contains("Download New Version", Play.Look());
	}
}
