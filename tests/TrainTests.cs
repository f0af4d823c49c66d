using Xunit;

/// <summary>
/// Keys, menus and a small line for the train, land and save tests. The screen is painted after
/// every key and frame, as the program's paint event does.
/// </summary>
internal static class Play {
	public const int Up = 0x20000, Down = 0x80000, Left = 0x10000, Right = 0x40000, Ok = 0x100000, Esc = 0x200000;

	public static void keys (MainCanvas c, params int[] k) {
		foreach (int b in k) {
			Game.key (c, b);
			c.paint (c.m_g);
		}
	}

	/// <summary>
	/// Title > Start > New game.
	/// </summary>
	public static MainCanvas newGame () {
		MainCanvas c = Game.canvas ();
		keys (c, Ok, Ok);
		return c;
	}

	/// <summary>
	/// Moves the highlight of menu w down to row r and confirms it.
	/// </summary>
	public static void menu (MainCanvas c, int w, int r) {
		while (TUWnd2.m_ia2Pos [w] != r) {
			keys (c, Down);
		}
		keys (c, Ok);
	}

	public static string row (int w, int i) {
		return TUW_Text.m_sa [TUWnd.getText (w, i)].ToString ();
	}

	/// <summary>
	/// The cursor (cell, or track point on the cell's corner) to cell y, x with the arrow keys.
	/// </summary>
	public static void moveTo (MainCanvas c, int y, int x) {
		bool r = c.m_bCursorR != 0;
		while ((r ? c.m_sdwa [15] : c.m_swa [4] * 100) != y * 100) {
			keys (c, (r ? c.m_sdwa [15] : c.m_swa [4] * 100) < y * 100 ? Up : Down);
		}
		while ((r ? c.m_sdwa [16] : c.m_swa [5] * 100) != x * 100) {
			keys (c, (r ? c.m_sdwa [16] : c.m_swa [5] * 100) < x * 100 ? Right : Left);
		}
	}

	/// <summary>
	/// From the map: Cmd > Train > Train list, confirm on row n, then row r of TrainCmd.
	/// </summary>
	public static void trainCmd (MainCanvas c, int n, int r) {
		keys (c, Ok);
		menu (c, c.m_iWndCmd, 2);
		menu (c, c.m_iWndCTrain, 0);
		while (c.m_iTrainC != n) {
			keys (c, c.m_iTrainC < n ? Down : Up);
		}
		keys (c, Ok);
		menu (c, c.m_iWndTrainCmd, r);
	}

	/// <summary>
	/// Buys train n + 1 (type 1, one car) and places it on cell y, x.
	/// </summary>
	public static void buyAndPlace (MainCanvas c, int n, int y, int x) {
		trainCmd (c, n, 0);
		keys (c, Ok, Ok);
		menu (c, c.m_iWndTrainCmd, 1);
		moveTo (c, y, x);
		keys (c, Ok, Ok);
	}

	/// <summary>
	/// Track along row y from x to x + 20; stations (0, 1) with platforms at x + 2 and x + 17,
	/// two cells below them a house by station 0 and an office by station 1.
	/// </summary>
	public static void line (MainCanvas c, int y, int x) {
		c.constructRail (0, y * 100 + 50, x * 100, 0, y * 100 + 50, (x + 20) * 100);
		for (int i = 2;i <= 17;i += 15) {
			c.m_swa [4] = (short) (y + 1);
			c.m_swa [5] = (short) (x + i);
			c.constructStation ();
			c.m_swa [4] = (short) y;
			c.constructFoBuild ();
			c.constructBuilding (y + 2, x + i, i == 2 ? 9 : 21);
		}
	}

	/// <summary>
	/// n frames of one game minute each.
	/// </summary>
	public static void run (MainCanvas c, int n) {
		for (int i = 0;i < n;i++) {
			c.frame (1000);
			c.paint (c.m_g);
		}
	}
}

/// <summary>
/// Trains through the canvas: the list, buying, placing, running with passengers, selling.
/// </summary>
public class TrainTests {
	[Fact]
	public void BuyFromListTakesPriceAndListsTrainNotPlaced () {
		MainCanvas c = Play.newGame ();
		Play.trainCmd (c, 0, 0);
		Assert.Equal (1, c.m_bBuyTrain);
		Assert.Equal ("Price 20000", Play.row (c.m_iWndBuyTrain, 3));
		Play.keys (c, Play.Ok);
		Assert.Equal (1000000 - 20000, c.m_la [1]);
		Assert.Equal (20000 * 8 / 10, c.m_la [3]);
		Assert.Equal ("1 not placed", Play.row (c.m_iWndTrainList, 0));
		Assert.Equal (0, c.m_bBuyTrain);
	}

	[Fact]
	public void BuyRefusedWhenFundsShort () {
		MainCanvas c = Play.newGame ();
		Play.trainCmd (c, 0, 0);
		// Up to the type row, type 25: 20000 * 2^(24 / 4) = 1280000 against 1000000 and no assets.
		Play.keys (c, Play.Up, Play.Up, Play.Up);
		for (int i = 0;i < 24;i++) {
			Play.keys (c, Play.Right);
		}
		Assert.Equal ("Price 1280000", Play.row (c.m_iWndBuyTrain, 3));
		Play.keys (c, Play.Ok);
		Assert.Equal (1000000, c.m_la [1]);
		Assert.Equal ("1 not bought", Play.row (c.m_iWndTrainList, 0));
		Assert.Equal ("Not enough money", Play.row (c.m_iWndMsg, 0));
		Assert.True (c.m_iMsgWait > 0);
		// The next prompt lights Yes alone, as Enter takes it.
		Play.keys (c, Play.Ok);
		Play.menu (c, c.m_iWndTrainCmd, 0);
		int yes = TUWnd.getText (c.m_iWndYesNo, 0), no = TUWnd.getText (c.m_iWndYesNo, 1);
		Assert.Equal (new int[] {0xFFFFFF, 0x224466}, new int[] {TUW_Text.m_iaBC [yes], TUW_Text.m_iaBC [no]});
	}

	[Fact]
	public void PlacedTrainStopsCarriesPassengersAndEarnsFares () {
		MainCanvas c = Play.newGame ();
		int y = c.m_swa [4] + 4, x = c.m_swa [5];
		Play.line (c, y, x);
		Play.buyAndPlace (c, 0, y, x + 8);
		Assert.Equal (1, Train.isArrange (0));
		// It heads for station 1 first, turns at the track ends, and carries the office's
		// passengers to the house by station 0.
		int taken = 0;
		for (int i = 0;i < 300 && Station.m_PTM [0] == 0;i++) {
			Play.run (c, 1);
			taken = System.Math.Max (taken, Train.getTakeP (0));
		}
		// First log entry: platform 1, a 30 s stop (the default timetable).
		Assert.Equal (1, Train.getDiaFo (0, 0));
		Assert.Equal (30000, Train.getDiaLe (0, 0) - Train.getDiaAr (0, 0));
		Assert.True (taken > 0);
		Assert.True (Station.m_PTM [0] > 0);
		Assert.True (c.m_sdwa [0] > 0);
		// Info shows it; confirm follows it.
		Play.trainCmd (c, 0, 2);
		Assert.Equal (0, c.m_iTrainIdx);
		Assert.Equal ("Passengers " + Train.getTakeP (0) + "/255", Play.row (c.m_iWndTrainState, 2));
		Play.keys (c, Play.Ok);
		Assert.Equal (1, c.m_bTrainLock);
	}

	[Fact]
	public void SellRefundsSeventyPercentAndFreesTheTrack () {
		MainCanvas c = Play.newGame ();
		int y = c.m_swa [4] + 4, x = c.m_swa [5];
		Play.line (c, y, x);
		Play.buyAndPlace (c, 0, y, x + 8);
		Play.trainCmd (c, 1, 0);
		Play.keys (c, Play.Ok, Play.Esc, Play.Esc, Play.Esc);
		// Train 1 runs on meanwhile, so the refund is read from today's income.
		long f = c.m_sdwa [0], a = c.m_la [3];
		Play.trainCmd (c, 0, 3);
		Play.keys (c, Play.Ok);
		Assert.Equal (f + 20000 * 7 / 10, c.m_sdwa [0]);
		Assert.Equal (a - 20000 * 8 / 10, c.m_la [3]);
		Assert.Equal ("1 not bought", Play.row (c.m_iWndTrainList, 0));
		// Train 2 goes where train 1 ran, turned the other way: the track is free and it heads for
		// station 0.
		Play.keys (c, Play.Down, Play.Ok);
		Play.menu (c, c.m_iWndTrainCmd, 1);
		Play.moveTo (c, y, x + 8);
		Play.keys (c, Play.Ok, Play.Right, Play.Ok);
		Assert.Equal (1, Train.isArrange (1));
		Play.run (c, 10);
		Assert.Equal (0, Train.getDiaFo (1, 0));
	}
}
