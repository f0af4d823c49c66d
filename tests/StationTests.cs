using Xunit;
using static TrackTests;

/// <summary>
/// Stations and platforms through the canvas (Cmd > Station): building on the track of
/// TrackTests.layTrack, refusals, renaming through the text input, the platform timetable.
/// </summary>
public class StationTests {
	/// <summary>
	/// Track (TrackTests.layTrack), then Cmd > Station > Build platform on its cells (y, x + 1)
	/// and (y, x + 3): two platforms apart, so two forms (0 and 1) and two stations.
	/// </summary>
	static MainCanvas gameWithPlatforms (out int y, out int x) {
		MainCanvas c = newGame (out y, out x);
		layTrack (c);
		keys (c, Esc, Esc, Left, Left, Left, Enter, Down, Enter, Down, Enter, Enter, Right, Right, Enter);
		return c;
	}

	static int validStations () {
		int n = 0;
		for (int i = 0;i < Station.size ();i++) {
			n += Station.isValid (i);
		}
		return n;
	}

	[Fact]
	public void StationBetweenTwoPlatformsJoinsThemAsOneStation () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		layTrack (c);
		keys (c, Esc, Esc, Left, Left, Left, Enter, Down, Enter, Down, Enter);
		Assert.Equal (6, c.m_iCmdNow);
		long f = c.m_la [1];
		keys (c, Enter, Right, Right, Enter);
		Assert.Equal (f - 2 * 5000, c.m_la [1]);
		Assert.Equal (2, validStations ());
		// Cmd > Station > Build station at (y + 1, x + 2), next to both platforms.
		keys (c, Esc, Enter, Enter, Up, Enter, Up, Left);
		f = c.m_la [1] - 15000 - c.getLandValue (y + 1, x + 2);
		keys (c, Enter);
		Assert.Equal (f, c.m_la [1]);
		Assert.Equal (8, c.getMapTyp (y + 1, x + 2));
		Assert.Equal (1, validStations ());
		int st = c.searchStIndex ();
		Assert.Equal (1, Station.isValid (st));
		Assert.Equal (st, StBuild.m_st [0]);
		Assert.Equal (new int[] {st, st}, new int[] {Form.m_st [0], Form.m_st [1]});
	}

	[Fact]
	public void PlatformOffTrackIsRefusedWithAMessage () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		layTrack (c);
		long f = c.m_la [1];
		// Build platform on (y, x + 4), past the track's end.
		keys (c, Esc, Esc, Enter, Down, Enter, Down, Enter, Enter);
		Assert.True (c.m_iMsgWait > 0);
		Assert.Equal ("Cannot do that here", TUW_Text.m_sa [TUWnd.getText (c.m_iWndMsg, 0)].ToString ());
		Assert.Equal (f, c.m_la [1]);
		Assert.Equal (0, validStations ());
		Assert.Equal (0, FoBuild.size ());
	}

	[Fact]
	public void StationOnTrackOrOnAStationIsRefusedWithAMessage () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		layTrack (c);
		// Cmd > Station > Build station on the track's last cell (y, x + 3).
		keys (c, Esc, Esc, Enter, Down, Enter, Enter, Left);
		Assert.Equal (5, c.m_iCmdNow);
		long f = c.m_la [1];
		keys (c, Enter);
		Assert.Equal ("Cannot do that here", TUW_Text.m_sa [TUWnd.getText (c.m_iWndMsg, 0)].ToString ());
		Assert.Equal (f, c.m_la [1]);
		Assert.Equal (4, c.getMapTyp (y, x + 3));
		Assert.Equal (0, validStations ());
		// Past its end it builds; a second one on the same cell is refused.
		keys (c, Right, Enter);
		Assert.Equal (8, c.getMapTyp (y, x + 4));
		f = c.m_la [1];
		c.m_iMsgWait = 0;
		keys (c, Enter);
		Assert.True (c.m_iMsgWait > 0);
		Assert.Equal (f, c.m_la [1]);
		Assert.Equal (1, validStations ());
		Assert.Equal (1, StBuild.size ());
		// Removing a station building where none stands leaves the station.
		Station.removeStBuild (y + 1, x + 4);
		Assert.Equal (1, validStations ());
	}

	/// <summary>
	/// Platforms on the cells a diagonal track crosses: (100, 100), (100, 101), (101, 101) and
	/// (101, 102), each next to two or three of the others, join in one form; a point inside a
	/// cell finds that cell's platform only.
	/// </summary>
	[Fact]
	public void PlatformsAlongADiagonalJoinInOneForm () {
		MainCanvas c = Game.canvas ();
		c.initData ();
		c.addRail (0, 10000, 10050, 0, 10400, 10450);
		foreach (int[] m in new int[][] {new int[] {100, 100}, new int[] {100, 101}, new int[] {101, 101}, new int[] {101, 102}}) {
			c.m_swa [4] = (short) m [0];
			c.m_swa [5] = (short) m [1];
			Assert.NotEqual (-1, c.constructFoBuild ());
		}
		Assert.Equal (new short[] {0, 0, 0, 0}, FoBuild.m_fo);
		Assert.Equal (new int[] {3}, FoBuild.getAll_RYX (10150, 10250));
	}

	[Fact]
	public unsafe void RenameThroughTheTextInputStoresAndShowsTheName () {
		int y, x;
		MainCanvas c = newGame (out y, out x);
		// Cmd > Station > Build station at the cursor, then Station info on it.
		keys (c, Enter, Down, Enter, Enter, Enter, Esc, Enter, Enter, Down, Down, Down, Down, Enter, Enter);
		Assert.Equal (1, c.m_bStation);
		int st = c.searchStIndex ();
		// Rename asks for text: one frame with the key, the text comes back, the next frame takes it.
		c.m_iKey = Enter;
		c.frame (16);
		c.m_iKey = 0;
		Assert.Equal (1, MainCanvas.m_b2IME);
		byte[] b = System.Text.Encoding.ASCII.GetBytes ("Kita\0");
		fixed (byte* p = b) {
			c.processIMEEvent ((sbyte*) p);
		}
		c.frame (16);
		Assert.Equal (0, MainCanvas.m_b2IME);
		Assert.Equal ("Kita", Station.getName (st).ToString ());
		c.paint (c.m_g);
		Assert.Equal ("Kita", TUW_Text.m_sa [TUWnd.getText (c.m_iWndStationName, 0)].ToString ());
		keys (c, Down, Enter);
		Assert.Equal (0, c.m_bStation);
	}

	[Fact]
	public void PlatformTimetableChangesOnlyTheChosenSlotsOfThatForm () {
		int y, x;
		MainCanvas c = gameWithPlatforms (out y, out x);
		// Cmd > Station > Platform timetable on the second platform (y, x + 3), form 1.
		keys (c, Esc, Enter, Enter, Down, Down, Down, Down, Enter, Enter);
		Assert.Equal (1, c.m_bFormDia);
		// Pass from 06:00 (slot 36, by hours with '*') to 09:00 (slot 53 the last).
		keys (c, Star, Right, Right, Right, Right, Right, Right, Down, Down, Enter);
		keys (c, Right, Right, Right, Star, Left, Enter);
		for (int i = 0;i < 2 * 144;i++) {
			Assert.Equal (i >= 144 + 36 && i < 144 + 54 ? 4 : 2, Form.m_DD [i]);
		}
	}
}
