using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

/// <summary>
/// Login, game end and ranking through the canvas against the stand-in server started here.
/// </summary>
public class ServerTests {
	/// <summary>
	/// A port nothing listens on now.
	/// </summary>
	static int freePort () {
		TcpListener l = new TcpListener (IPAddress.Loopback, 0);
		l.Start ();
		int p = ((IPEndPoint) l.LocalEndpoint).Port;
		l.Stop ();
		return p;
	}

	static void row (MainCanvas c, int wnd, int r) {
		while (TUWnd2.m_ia2Pos [wnd] != r) {
			Game.key (c, Play.Down);
		}
	}

	static void pick (MainCanvas c, int wnd, int r) {
		row (c, wnd, r);
		Game.key (c, Play.Ok);
	}

	/// <summary>
	/// Confirm on a text row asks for text; the input box's part (processIMEEvent) gives s.
	/// </summary>
	static unsafe void ask (MainCanvas c, string s) {
		c.m_iKey = Play.Ok;
		c.frame (16);
		c.m_iKey = 0;
		Assert.Equal (1, MainCanvas.m_b2IME);
		fixed (byte* p = Encoding.UTF8.GetBytes (s + "\0")) {
			c.processIMEEvent ((sbyte*) p);
		}
		c.frame (16);
		Assert.Equal (0, MainCanvas.m_b2IME);
	}

	static int m_iRepaints;

	/// <summary>
	/// Confirm on row r of wnd stays in state with the message msg and asks for a paint at once
	/// (the canvas gets a handle so that its repaints are counted).
	/// </summary>
	static void pickShowsMessage (MainCanvas c, int wnd, int r, int state, string msg) {
		row (c, wnd, r);
		if (!c.IsHandleCreated) {
			c.CreateControl ();
			c.Invalidated += (o, e) => m_iRepaints++;
		}
		int n = m_iRepaints;
		Game.key (c, Play.Ok);
		Assert.Equal (state, c.m_iState);
		Assert.Equal (msg, text (c.m_iWndMsg, 0));
		Assert.True (m_iRepaints > n);
	}

	static string text (int wnd, int i) {
		return TUW_Text.m_sa [TUWnd.getText (wnd, i)].ToString ().TrimEnd ();
	}

	/// <summary>
	/// Title > Other > Log in, ID typed when id is not null, then Yes.
	/// </summary>
	static void login (MainCanvas c, string id, string pass) {
		if (c.m_iState != 5) {
			pick (c, c.m_iWndTitleMenu, 1);
			pick (c, c.m_iWndTitleSonotaA, 0);
			Assert.Equal (5, c.m_iState);
		}
		if (id != null) {
			Game.key (c, Play.Up);
			Game.key (c, Play.Up);
			ask (c, id);
			Game.key (c, Play.Down);
			ask (c, pass);
			Game.key (c, Play.Down);
		}
		Game.key (c, Play.Ok);
	}

	/// <summary>
	/// A new game run to the end of the clock with the score above the bar by gain.
	/// </summary>
	static void gameEnd (MainCanvas c, long gain) {
		pick (c, c.m_iWndTitleMenu, 0);
		pick (c, c.m_iWndTitleHajime, 0);
		Assert.Equal (11, c.m_iState);
		c.m_la [1] += gain;
		c.m_la [0] = 165542400000L - 500;
		Game.key (c, 0);
		Assert.Equal (12, c.m_iState);
		c.paint (c.m_g);
	}

	[Fact]
	public void LoginEntryAndRanking () {
		GameServer s = new GameServer ();
		int port = freePort ();
		s.start (port);
		try {
			HttpConnection.m_sServer = "http://127.0.0.1:" + port + "/";
			MainCanvas c = Game.canvas ();
			login (c, "user1", "pw12");
			Assert.Equal (1, c.m_bLogin);
			Assert.Equal (7, c.m_iState);
			pick (c, c.m_iWndTitleSonotaB, 2);
			gameEnd (c, 5000);
			Assert.Equal (1, c.m_bYesNo);
			Game.key (c, Play.Ok);
			Assert.Equal (13, c.m_iState);
			row (c, c.m_iWndEntryCmd, 0);
			ask (c, "Nick");
			c.paint (c.m_g);
			Assert.Equal ("Nick", text (c.m_iWndEntryMain, 1));
			pick (c, c.m_iWndEntryCmd, 1);
			Assert.Equal (15, c.m_iState);
			Assert.Equal ("1. Nick 1005000", text (c.m_iWndRankResultMain, 1));
			c.paint (c.m_g);
			s.m_rank.Add (new System.Collections.Generic.KeyValuePair<string, long> ("Top", 2000000));
			pick (c, c.m_iWndRankResultCmd, 0);
			pick (c, c.m_iWndTitleMenu, 1);
			Assert.Equal (7, c.m_iState);
			pick (c, c.m_iWndTitleSonotaB, 0);
			Assert.Equal (15, c.m_iState);
			Assert.Equal ("1. Top 2000000", text (c.m_iWndRankResultMain, 1));
			Assert.Equal ("2. Nick 1005000", text (c.m_iWndRankResultMain, 2));
			// The server gone: Ranking stays on its menu and shows the message at once.
			HttpConnection.m_sServer = "http://127.0.0.1:" + freePort () + "/";
			pick (c, c.m_iWndRankResultCmd, 0);
			pick (c, c.m_iWndTitleMenu, 1);
			pickShowsMessage (c, c.m_iWndTitleSonotaB, 0, 7, "Cannot reach the server");
		} finally {
			s.stop ();
		}
	}

	/// <summary>
	/// An empty ID is refused and a server nobody answers at gives a message; the login window stays.
	/// </summary>
	[Fact]
	public void RefusedOrUnreachableLoginGivesMessage () {
		GameServer s = new GameServer ();
		int port = freePort ();
		s.start (port);
		try {
			HttpConnection.m_sServer = "http://127.0.0.1:" + port + "/";
			MainCanvas c = Game.canvas ();
			login (c, null, null);
			Assert.Equal (5, c.m_iState);
			Assert.Equal (0, c.m_bLogin);
			Assert.NotEqual (0, c.m_iMsgWait);
			Assert.Equal ("Login refused", text (c.m_iWndMsg, 0));
			HttpConnection.m_sServer = "http://127.0.0.1:" + freePort () + "/";
			login (c, "user1", "pw");
			Assert.Equal (5, c.m_iState);
			Assert.Equal (0, c.m_bLogin);
			Assert.Equal ("Cannot reach the server", text (c.m_iWndMsg, 0));
			c.paint (c.m_g);
			Assert.Equal (0, c.m_bRepaint);
			Assert.Equal ("user1", text (c.m_iWndTitleLogin, 4));
			Assert.Equal ("**", text (c.m_iWndTitleLogin, 5));
		} finally {
			s.stop ();
		}
	}

	/// <summary>
	/// Game end: a record without login asks to log in first and Cancel goes by 14 to the title;
	/// a score at the bar is no record and goes by 14 to the title.
	/// </summary>
	[Fact]
	public void GameEndBranches () {
		MainCanvas c = Game.canvas ();
		gameEnd (c, 1);
		Game.key (c, Play.Ok);
		pickShowsMessage (c, c.m_iWndEntryCmd, 1, 13, "Log in first");
		// It shows on the entry screen, over a frame cleared white.
		System.Drawing.Graphics.FromImage (c.m_g.m_bmp).Clear (System.Drawing.Color.White);
		c.paint (c.m_g);
		Assert.Equal (0, c.m_g.m_bmp.GetPixel (1, TUWnd.m_iaY [c.m_iWndMsg] + 1).ToArgb () & 0xFFFFFF);
		pick (c, c.m_iWndEntryCmd, 2);
		Assert.Equal (14, c.m_iState);
		c.paint (c.m_g);
		Game.key (c, Play.Ok);
		Assert.Equal (2, c.m_iState);
		gameEnd (c, 0);
		Assert.Equal (0, c.m_bYesNo);
		Assert.Equal ("No record", text (c.m_iWndRank, 2));
		Game.key (c, Play.Ok);
		Assert.Equal (14, c.m_iState);
	}

	/// <summary>
	/// Cancel on the login window with the ID row highlighted takes that row's highlight off
	/// (checkYesNoKey swaps row m_iYesNoY + pn, pn 2 there).
	/// </summary>
	[Fact]
	public void LoginCancelRestoresHighlightedRow () {
		MainCanvas c = Game.canvas ();
		int w = c.m_iWndTitleLogin;
		pick (c, c.m_iWndTitleMenu, 1);
		pick (c, c.m_iWndTitleSonotaA, 0);
		int id = TUWnd.getText (w, 0), pw = TUWnd.getText (w, 1);
		int f0 = TUW_Text.m_iaFC [id], f1 = TUW_Text.m_iaFC [pw];
		Game.key (c, Play.Up);
		Game.key (c, Play.Up);
		Assert.NotEqual (f0, TUW_Text.m_iaFC [id]);
		Game.key (c, Play.Esc);
		Assert.Equal (4, c.m_iState);
		Assert.Equal (f0, TUW_Text.m_iaFC [id]);
		Assert.Equal (f1, TUW_Text.m_iaFC [pw]);
	}
}
