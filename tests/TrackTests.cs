using System.Collections.Generic;
using Xunit;

/// <summary>
/// Track through the canvas (Cmd > Rail): laying with the track-point cursor, points where a
/// branch joins, removal, the junction timetable and an elevated ramp. Coordinates are taken from
/// the cursor cell (y, x) the new game starts on: track points are in hundredths of a cell.
/// </summary>
public class TrackTests {
	internal const int Up = 0x20000, Down = 0x80000, Left = 0x10000, Right = 0x40000, Enter = 0x100000, Esc = 0x200000, Star = 1024;

	internal static void keys (MainCanvas c, params int[] k) {
		foreach (int b in k) {
			Game.key (c, b);
		}
	}

	/// <summary>
	/// Title > Start > New game; y, x = the cursor cell the game starts on.
	/// </summary>
	internal static MainCanvas newGame (out int y, out int x) {
		MainCanvas c = Game.canvas ();
		keys (c, Enter, Enter);
		y = c.m_swa [4];
		x = c.m_swa [5];
		return c;
	}

	/// <summary>
	/// Cmd > Rail > Lay track > Ground (menus fresh), then track along the middle of the cursor's
	/// row from (y * 100 + 50, x * 100) over four cells; the mode stays on, started at the end.
	/// </summary>
	internal static void layTrack (MainCanvas c) {
		keys (c, Enter, Enter, Enter, Enter, Up, Enter, Right, Right, Right, Right, Enter);
	}

	/// <summary>
	/// After layTrack: a branch from (y * 100 + 50, x * 100 + 100) rising one cell in two.
	/// </summary>
	static void layBranch (MainCanvas c) {
		keys (c, Esc, Left, Left, Left, Enter, Up, Up, Right, Right, Enter);
	}

	/// <summary>
	/// The valid segments as "fz/fy,fx-tz/ty,tx", in slot order.
	/// </summary>
	static List<string> rails () {
		List<string> l = new List<string> ();
		for (int i = 0;i < Rail.size ();i++) {
			if (Rail.isValid (i) != 0) {
				l.Add (Rail.m_iFZ [i] + "/" + Rail.m_iFY [i] + "," + Rail.m_iFX [i] + "-" + Rail.m_iTZ [i] + "/" + Rail.m_iTY [i] + "," + Rail.m_iTX [i]);
			}
		}
		return l;
	}

	[Fact]
	public void LayingTrackChargesTheShownCostAndGoesOnFromTheEnd () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		int ry = y * 100 + 50, rx = x * 100;
		keys (c, Enter, Enter, Enter, Enter);
		Assert.Equal (1, c.m_iCmdNow);
		Assert.Equal (1, c.m_bCursorR);
		keys (c, Up, Enter, Right, Right, Right, Right);
		Assert.Equal (new int[] {ry, rx}, new int[] {c.m_iFY, c.m_iFX});
		c.paint (c.m_g);
		long cost = c.m_sqwCost, f = c.m_la [1];
		Assert.True (cost > 0);
		Assert.EndsWith ("Cost " + cost, TUW_Text.m_sa [TUWnd.getText (c.m_iWndCoordinateR, 0)].ToString ());
		keys (c, Enter);
		Assert.Equal (f - cost, c.m_la [1]);
		Assert.Equal (new string[] {$"0/{ry},{rx}-0/{ry},{rx + 400}"}, rails ());
		Assert.Equal (1, Heisoku.isValid (Rail.m_iHS [0]));
		Assert.Equal (4, c.getMapTyp (y, x + 3));
		// A confirm on the new start itself builds and charges nothing.
		keys (c, Enter);
		Assert.Equal (f - cost, c.m_la [1]);
		Assert.Equal (0, c.m_sqwCost);
		// The next confirm builds on from the end: a new segment in the same block, no point.
		keys (c, Up, Right, Right, Enter);
		Assert.Equal (new string[] {$"0/{ry},{rx}-0/{ry},{rx + 400}", $"0/{ry},{rx + 400}-0/{ry + 50},{rx + 500}"}, rails ());
		Assert.Equal (Rail.m_iHS [0], Rail.m_iHS [1]);
		Assert.Equal (0, Bunki.isValid (0));
		// Cancel clears the start, a second cancel leaves the mode.
		keys (c, Esc);
		Assert.Equal (-1, c.m_iFY);
		Assert.Equal (1, c.m_iCmdNow);
		keys (c, Esc);
		Assert.Equal (0, c.m_iCmdNow);
	}

	[Fact]
	public void BranchOffTrackMakesAPointWithSignalsAtTheBlockEnds () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		int ry = y * 100 + 50, rx = x * 100 + 100;
		layTrack (c);
		layBranch (c);
		Assert.Equal (3, rails ().Count);
		int n = Bunki.searchIndex (ry, rx);
		Assert.Equal (1, Bunki.isValid (n));
		Assert.Equal (new int[] {y, x + 1}, new int[] {Bunki.m_my [n], Bunki.m_mx [n]});
		int[] ends = Rail.getAll_StartEnd (0, ry, rx);
		Assert.Equal (3, ends.Length);
		HashSet<int> blocks = new HashSet<int> ();
		foreach (int e in ends) {
			blocks.Add (Rail.m_iHS [e & 0xFFF]);
			Assert.NotEqual (-1, Rail.getSignal (e));
		}
		Assert.Equal (3, blocks.Count);
		// A new game starts without it.
		c.newGame ();
		Assert.Equal (0, Bunki.isValid (n));
	}

	[Fact]
	public void RemovingTrackCutsTheSegmentsInTheMarkedCells () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		int ry = y * 100 + 50, rx = x * 100;
		layTrack (c);
		// Cmd > Rail > Remove track; the cell cursor is on (y, x + 4), past the track's end, where
		// nothing is cut and the land stays as it is.
		keys (c, Esc, Esc, Enter, Enter, Down, Enter);
		Assert.Equal (2, c.m_iCmdNow);
		int t = c.getMapTyp (y, x + 4);
		keys (c, Enter, Enter, Left, Left);
		Assert.Single (rails ());
		Assert.Equal (t, c.getMapTyp (y, x + 4));
		long f = c.m_la [1];
		keys (c, Enter, Enter);
		Assert.Equal (new string[] {$"0/{ry},{rx}-0/{ry},{rx + 200}", $"0/{ry},{rx + 300}-0/{ry},{rx + 400}"}, rails ());
		Assert.Equal (0, c.getMapTyp (y, x + 2));
		Assert.Equal (f - 20, c.m_la [1]);
		// A region from (y, x + 1) to (y, x + 3): each track cell in it is cut.
		keys (c, Left, Enter, Right, Right, Enter);
		Assert.Equal (new string[] {$"0/{ry},{rx}-0/{ry},{rx + 100}"}, rails ());
		Assert.Equal (f - 60, c.m_la [1]);
	}

	[Fact]
	public void JunctionTimetableWritesTheChosenSlotsOnly () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		layTrack (c);
		layBranch (c);
		// Cmd > Rail > Junction timetable; the cursor is at the branch's end cell (y + 1, x + 3).
		keys (c, Esc, Esc, Enter, Enter, Down, Down, Down, Enter, Enter);
		Assert.Equal (4, c.m_iCmdNow);
		Assert.Equal (0, c.m_bPointDia);
		Assert.True (c.m_iMsgWait > 0);
		keys (c, Down, Left, Left, Enter);
		Assert.Equal (1, c.m_bPointDia);
		// Diverge from 08:00 (slot 48, by hours with '*') to 10:00 (slot 59 the last).
		keys (c, Star, Right, Right, Right, Right, Right, Right, Right, Right, Down, Enter);
		keys (c, Right, Right, Star, Left);
		c.paint (c.m_g);
		Assert.Equal ("08:00 - 10:00", TUW_Text.m_sa [TUWnd.getText (c.m_iWndDiaTime, 0)].ToString ());
		keys (c, Enter);
		int n = Bunki.searchIndexM (y, x + 1);
		for (int t = 0;t < 144;t++) {
			Assert.Equal (t >= 48 && t < 60 ? 0 : 1, Bunki.isStraight (n, t));
		}
		keys (c, Esc);
		Assert.Equal (0, c.m_bPointDia);
		// Remove track on that cell takes the point: its timetable is gone too.
		keys (c, Esc, Enter, Enter, Up, Up, Enter, Enter, Enter);
		Assert.Equal (2, c.m_iCmdNow);
		Assert.Equal (0, Bunki.isValid (n));
		keys (c, Esc, Enter, Enter, Down, Down, Enter);
		Assert.Equal (4, c.m_iCmdNow);
		c.m_iMsgWait = 0;
		keys (c, Enter);
		Assert.Equal (0, c.m_bPointDia);
		Assert.Equal ("No junction here", TUW_Text.m_sa [TUWnd.getText (c.m_iWndMsg, 0)].ToString ().TrimEnd ());
	}

	[Fact]
	public void ElevatedRampRisesAndOnlyRemoveElevatedCutsIt () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		int ry = y * 100 + 50, rx = x * 100;
		// Cmd > Rail > Lay track > Elevated > Up
		keys (c, Enter, Enter, Enter, Down, Enter, Down, Enter);
		Assert.Equal (new int[] {1, 10, 1}, new int[] {c.m_iCmdNow, c.m_iFT, c.m_iCmdPrm});
		keys (c, Up, Enter, Right, Right, Right, Right, Enter);
		Assert.Equal (new string[] {$"0/{ry},{rx}-16/{ry},{rx + 400}"}, rails ());
		Assert.Equal (1, Rail.isElevated (0));
		// Remove track (ground) leaves it; Remove elevated cuts it.
		keys (c, Esc, Esc, Left, Left, Enter, Enter, Down, Enter, Enter, Enter);
		Assert.Single (rails ());
		keys (c, Esc, Enter, Enter, Down, Enter, Enter, Enter);
		Assert.Equal (3, c.m_iCmdNow);
		Assert.Equal (new string[] {$"0/{ry},{rx}-8/{ry},{rx + 200}", $"12/{ry},{rx + 300}-16/{ry},{rx + 400}"}, rails ());
	}
}
