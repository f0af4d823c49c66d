using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The library rules, through the game's own callers: track directions, cells
/// and costs (TUJLib geometry and arrays), the save stream (big-endian) and byte strings.
/// Track points are in hundredths of a cell; y = 10050 runs along the middle of cell row 100.
/// </summary>
public class LibraryTests {
	static MainCanvas empty () {
		MainCanvas c = Game.canvas ();
		c.initData ();
		return c;
	}

	static int valid (int n, System.Func<int, byte> v) {
		int k = 0;
		for (int i = 0;i < n;i++) {
			k += v (i);
		}
		return k;
	}

	static int rails () {
		return valid (Rail.size (), Rail.isValid);
	}

	static int points () {
		return valid (Bunki.size (), Bunki.isValid);
	}

	[Fact]
	public void TrackDirectionsAtACell () {
		MainCanvas c = empty ();
		Assert.Empty (Rail.getAllAngle16 (100, 100));
		c.addRail (0, 10050, 10600, 0, 10050, 9500);
		Assert.Equal (new int[] {8, 0}, Rail.getAllAngle16 (100, 100));
		c.addRail (0, 9500, 10050, 0, 10600, 10050);
		Assert.Equal (new int[] {0, 4, 8, 12}, Rail.getAllAngle16 (100, 100).OrderBy (d => d));
		c.initData ();
		c.addRail (0, 10000, 10000, 0, 10100, 10200);
		c.addRail (0, 12000, 12000, 0, 12200, 12100);
		c.addRail (0, 14000, 14000, 0, 14300, 14300);
		Assert.Equal (new int[] {1, 9}, Rail.getAllAngle16 (100, 100));
		Assert.Equal (new int[] {3, 11}, Rail.getAllAngle16 (120, 120));
		Assert.Equal (new int[] {2, 10}, Rail.getAllAngle16 (141, 141));
		// A rail that ends mid-cell, entering it through its lower y edge only, is found there.
		c.initData ();
		c.addRail (0, 9900, 10050, 0, 10050, 10050);
		Assert.Equal (new int[] {4, 12}, Rail.getAllAngle16 (100, 100).OrderBy (d => d));
	}

	/// <summary>
	/// Track laid on in the same reduced direction, after the rail's end or up to its start,
	/// lengthens the rail; a turn adds a rail.
	/// </summary>
	[Fact]
	public void CollinearTrackExtendsTheRail () {
		MainCanvas c = empty ();
		c.addRail (0, 10050, 9500, 0, 10050, 10000);
		c.addRail (0, 10050, 10000, 0, 10050, 10600);
		Assert.Equal (1, rails ());
		Assert.Equal (10600, Rail.m_iTX [0]);
		Assert.Equal (new int[] {0, 8}, Rail.getAllAngle16 (100, 100));
		c.addRail (0, 10050, 10600, 0, 10250, 11000);
		Assert.Equal (2, rails ());
		c.initData ();
		c.addRail (0, 10050, 10000, 0, 10050, 10600);
		c.addRail (0, 10050, 9500, 0, 10050, 10000);
		Assert.Equal (1, rails ());
		Assert.Equal (9500, Rail.m_iFX [0]);
		c.initData ();
		c.addRail (0, 10000, 10000, 0, 10100, 10200);
		c.addRail (0, 10100, 10200, 0, 10300, 10600);
		Assert.Equal (1, rails ());
		Assert.Equal (10600, Rail.m_iTX [0]);
	}

	/// <summary>
	/// A junction is set where new track leaves a straight at 30 degrees or less, forwards or
	/// back, at its start or its end, in the cell half a cell along the branch; not for a right
	/// angle, and not for track laid over the straight (the direction (0, 400) reduced by its
	/// GCD stays on it).
	/// </summary>
	[Fact]
	public void BranchFromTrackSetsAJunction () {
		MainCanvas c = empty ();
		c.addRail (0, 10050, 9500, 0, 10050, 10600);
		c.addRail (0, 10050, 10000, 0, 10250, 10400);
		Assert.Equal (1, points ());
		Assert.Equal (3, rails ());
		Assert.NotEqual (-1, Bunki.searchIndexM (100, 100));
		c.initData ();
		c.addRail (0, 10050, 9500, 0, 10050, 10600);
		c.addRail (0, 10050, 10050, 0, 10250, 9650);
		Assert.Equal (1, points ());
		Assert.Equal (new int[] {0, 7, 8, 15}, Rail.getAllAngle16 (100, 100).OrderBy (d => d));
		c.initData ();
		c.addRail (0, 10050, 9500, 0, 10050, 10600);
		c.addRail (0, 10250, 10400, 0, 10050, 10000);
		Assert.Equal (1, points ());
		foreach (int[] t in new int[][] {new int[] {10450, 10000}, new int[] {10050, 10400}}) {
			c.initData ();
			c.addRail (0, 10050, 9500, 0, 10050, 10600);
			c.addRail (0, 10050, 10000, 0, t [0], t [1]);
			Assert.Equal (0, points ());
		}
	}

	/// <summary>
	/// The cells a track buys, in laying order, and its building cost (length / 2 on the ground,
	/// length * 2 raised).
	/// </summary>
	[Fact]
	public void TrackCellsAndCost () {
		MainCanvas c = empty ();
		Assert.Equal (new int[] {100, 95, 100, 96, 100, 97, 100, 98, 100, 99, 100, 100, 100, 101, 100, 102, 100, 103, 100, 104, 100, 105},
			c.getUseMeshRail (10050, 9500, 10050, 10600));
		Assert.Equal (new int[] {100, 102, 100, 101, 100, 100}, c.getUseMeshRail (10050, 10300, 10050, 10000));
		Assert.Equal (new int[] {100, 100, 101, 101, 102, 102}, c.getUseMeshRail (10000, 10000, 10300, 10300));
		Assert.Equal (new int[] {100, 100, 101, 100}, c.getUseMeshRail (10000, 10000, 10200, 10100));
		Assert.Equal (250, c.getCostConstructRail (0, 0, 0, 0, 300, 400));
		Assert.Equal (1000, c.getCostConstructRail (0, 0, 0, 1, 300, 400));
	}

	/// <summary>
	/// Where a rail enters and leaves a cell, in the rail's direction; through a corner the
	/// corner is counted once.
	/// </summary>
	[Fact]
	public void RailEntryAndExitOfACell () {
		MainCanvas c = empty ();
		c.addRail (0, 10050, 10600, 0, 10050, 9500);
		c.addRail (0, 10000, 10300, 0, 10300, 10000);
		Assert.Equal (new int[] {0, 10050, 10100, 0, 10050, 10000}, Rail.getPosR_M (0, 100, 100));
		Assert.Equal (new int[] {0, 10000, 10300, 0, 10100, 10200}, Rail.getPosR_M (1, 100, 102));
		Assert.Equal (new int[] {0, 10100, 10200, 0, 10200, 10100}, Rail.getPosR_M (1, 101, 101));
	}

	/// <summary>
	/// Station distances are whole cells rounded down: 4 across and 4 up is 5, under the 6 a
	/// passenger needs to get off.
	/// </summary>
	[Fact]
	public void StationDistanceIsTheIntegerRoot () {
		MainCanvas c = empty ();
		int a = Station.add (10, 10);
		Assert.Equal (5, c.distance (a, Station.add (14, 14)));
		Assert.Equal (5, c.distance (a, Station.add (13, 14)));
		Assert.Equal (0, c.distance (a, a));
	}

	/// <summary>
	/// The save arrays: a length in bytes, then the values, big-endian; read back into an array
	/// of another length they come back whole; the end of the data is an EndOfStreamException.
	/// </summary>
	[Fact]
	public void SaveStreamRoundTrip () {
		MainCanvas c = empty ();
		MemoryStream m = new MemoryStream ();
		DataOutputStream dos = new DataOutputStream (m);
		c.writeDOSAry (dos, new short[] {0x1234, -2});
		c.writeDOSAry (dos, new int[] {-1, 0x01020304});
		c.writeDOSAry (dos, new long[] {-2, 7776000000L});
		c.writeDOSAry (dos, new sbyte[] {-128, 0, 5});
		c.SPWrite (dos, new MTP ("m_la", new long[] {1, 165542400000L}));
		byte[] b = m.ToArray ();
		Assert.Equal (new byte[] {0, 0, 0, 4, 0x12, 0x34, 0xFF, 0xFE, 0, 0, 0, 8, 0xFF, 0xFF, 0xFF, 0xFF, 1, 2, 3, 4},
			b.Take (20).ToArray ());
		Assert.Equal (new byte[] {0, 0, 0, 0x10, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFE, 0, 0, 0, 1, 0xCF, 0x7C, 0x58, 0},
			b.Skip (20).Take (20).ToArray ());
		DataInputStream dis = new DataInputStream (new MemoryStream (b));
		Assert.Equal (new short[] {0x1234, -2}, c.readDISAry (dis, new short [0]));
		Assert.Equal (new int[] {-1, 0x01020304}, c.readDISAry (dis, new int [5]));
		Assert.Equal (new long[] {-2, 7776000000L}, c.readDISAry (dis, new long [2]));
		Assert.Equal (new sbyte[] {-128, 0, 5}, c.readDISAry (dis, new sbyte [1]));
		MTP la = new MTP ("m_la", new long [0]);
		Assert.Equal (5 + 4 + 16, c.SPRead (dis, la));
		Assert.Equal (new long[] {1, 165542400000L}, la.sqw);
		Assert.Throws<EndOfStreamException> (() => c.readDISAry (dis, new int [0]));
	}

	/// <summary>
	/// Names in fixed byte fields: cut at the field, NUL-filled so a shorter name leaves no tail,
	/// UTF-8 kept whole; a station's 18 bytes do not run into the next station's.
	/// </summary>
	[Fact]
	public void NamesInByteFields () {
		MainCanvas c = empty ();
		int a = Station.add (10, 10);
		int b = Station.add (20, 20);
		Assert.Equal ("Station 1", Station.getName (a).ToString ());
		Station.setName (a, new J_String ("Central Station North"));
		Assert.Equal ("Central Station No", Station.getName (a).ToString ());
		Assert.Equal ("Station 2", Station.getName (b).ToString ());
		Station.setName (a, new J_String ("東京"));
		Assert.Equal ("東京", Station.getName (a).ToString ());
		Assert.Equal (6, Station.getName (a).getBytes ().Length);
		c.setSByteA (c.LoginID, 0, 14, new J_String ("abcdefghijklmnopqrst"));
		Assert.Equal ("abcdefghijklmn", c.toString (c.LoginID).ToString ());
		c.setSByteA (c.LoginID, 0, 14, new J_String ("xyz"));
		Assert.Equal ("xyz", c.toString (c.LoginID).ToString ());
	}
}
