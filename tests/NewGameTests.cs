using Xunit;

/// <summary>
/// A new game through the canvas: the map, clock and money it starts with, the map screen's
/// keys, a clean second game, and the town's hourly life.
/// </summary>
public class NewGameTests {
	const int Up = 0x20000, Down = 0x80000, Left = 0x10000, Right = 0x40000, Enter = 0x100000, One = 2, Three = 8;

	static string text (int wnd, int i) {
		return TUW_Text.m_sa [TUWnd.getText (wnd, i)].ToString ();
	}

	/// <summary>
	/// How many map cells of each type 0..32.
	/// </summary>
	static int[] types (MainCanvas c) {
		int[] n = new int [33];
		foreach (sbyte t in c.m_sbaMapTyp) {
			n [t]++;
		}
		return n;
	}

	static int count (int[] n, int f, int t) {
		int k = 0;
		for (int i = f;i <= t;i++) {
			k += n [i];
		}
		return k;
	}

	static void keys (MainCanvas c, params int[] k) {
		foreach (int b in k) {
			Game.key (c, b);
		}
	}

	/// <summary>
	/// Title > Start > New game: land, forest, homes and offices; 1 April 1970 (plus the one
	/// frame of 16 ms run since, 960 ms of game time), 1000000 in funds and as the ranking bar.
	/// Then the arrows move the cell cursor and '3' / '1' zoom in and out.
	/// </summary>
	[Fact]
	public void NewGameFromTheTitle () {
		MainCanvas c = Game.canvas ();
		keys (c, Enter, Enter);
		Assert.Equal (11, c.m_iState);
		int[] n = types (c);
		Assert.True (n [2] > 0 && n [3] > 0);
		Assert.True (count (n, 9, 20) > 0 && count (n, 21, 32) > 0);
		Assert.Equal (7776000000L + 960, c.m_la [0]);
		Assert.StartsWith ("1970/04/01", text (c.m_iWndDate, 0));
		Assert.Equal (1000000, c.m_la [1]);
		Assert.Equal (1000000, c.m_la [4]);
		Assert.Equal ("1000000", text (c.m_iWndFund, 1));
		int y = c.m_swa [4], x = c.m_swa [5];
		keys (c, Up, Up, Right);
		Assert.Equal (y + 2, c.m_swa [4]);
		Assert.Equal (x + 1, c.m_swa [5]);
		keys (c, Down, Left, Left);
		Assert.Equal (y + 1, c.m_swa [4]);
		Assert.Equal (x - 1, c.m_swa [5]);
		int bs = c.m_iBlockSize;
		keys (c, Three);
		Assert.True (c.m_iBlockSize > bs);
		keys (c, One, One);
		Assert.True (c.m_iBlockSize < bs);
	}

	/// <summary>
	/// After a game with track, a junction, a station, a platform and a running train, Function >
	/// Other > Title and a new game leave none of them.
	/// </summary>
	[Fact]
	public void SecondNewGameStartsClean () {
		MainCanvas c = Game.canvas ();
		c.newGame ();
		int y = c.m_swa [4], x = c.m_swa [5];
		c.addRail (0, y * 100 + 50, x * 100 - 500, 0, y * 100 + 50, x * 100 + 600);
		c.addRail (0, y * 100 + 50, x * 100 + 350, 0, y * 100 + 250, x * 100 + 750);
		c.m_swa [4]++;
		c.constructStation ();
		c.m_swa [4]--;
		c.constructFoBuild ();
		c.buyTrain ();
		Train.setRail (0, 0, y, x - 3, c.getVY (0), c.getVX (0));
		// Cmd > Function > Other > Title.
		keys (c, Enter, Down, Down, Down, Down, Enter, Down, Down, Down, Enter, Down, Down, Down, Down, Enter);
		Assert.Equal (2, c.m_iState);
		Assert.True (Rail.size () > 0 && Bunki.isValid (0) != 0 && Station.size () > 0 && Train.size () > 0);
		keys (c, Enter, Enter);
		Assert.Equal (11, c.m_iState);
		for (int i = 0;i < Rail.size ();i++) {
			Assert.Equal (0, Rail.isValid (i));
		}
		for (int i = 0;i < Bunki.size ();i++) {
			Assert.Equal (0, Bunki.isValid (i));
		}
		Assert.Equal (0, Station.size () + StBuild.size () + FoBuild.size () + Form.size () + Train.size ());
		int[] n = types (c);
		Assert.Equal (0, n [4] + n [8]);
		Assert.Equal (1000000, c.m_la [1]);
		Assert.Equal (0, c.m_sdwa [6]);
	}

	/// <summary>
	/// The hours of game time: within a day a station whose passengers want homes
	/// (Station.m_PDH) gets one home within 31 cells, which uses up the demand (the hour it
	/// comes in is up to chance); a home's occupancy from arriving passengers falls.
	/// </summary>
	[Fact]
	public void TheHoursBuildForDemandAndEmptyBuildings () {
		MainCanvas c = Game.canvas ();
		c.newGame ();
		int y = c.m_swa [4], x = c.m_swa [5];
		int st = c.constructStation ();
		// Demand as trainGetOff leaves it: passengers brought here who want homes.
		Station.m_PDH [st] = 100000;
		int hy = y, hx = x;
		while (c.getMapTyp (hy, hx) < 9 || c.getMapTyp (hy, hx) > 20) {
			hx++;
		}
		// Passengers getting off fill the first home east of the station.
		c.trainGetOff_main_main (hy, hx, 1, 1, 1000);
		int occ = c.getBuildingIn (hy, hx);
		sbyte[] before = (sbyte[]) c.m_sbaMapTyp.Clone ();
		long h = c.getHour ();
		for (long t = h + 1;Station.m_PDH [st] != 0 && t <= h + 24;t++) {
			while (c.getHour () < t) {
				c.nextFrame (3600000);
			}
		}
		Assert.Equal (0, Station.m_PDH [st]);
		int built = 0;
		for (int i = -31;i <= 31;i++) {
			for (int j = -31;j <= 31;j++) {
				int t = c.getMapTyp (y + i, x + j);
				if (t >= 9 && t <= 20 && t != before [(y + i) * c.m_swa [1] + x + j]) {
					built++;
				}
			}
		}
		Assert.Equal (1, built);
		Assert.True (occ > 0 && c.getBuildingIn (hy, hx) < occ);
	}
}
