using Xunit;

/// <summary>
/// Passengers and money over time: boarding when a train leaves a platform, waiting there,
/// turning at a rail's end, and the day's counters at midnight.
/// </summary>
public class PassengerTests {
	/// <summary>
	/// Runs the game clock to t as the frame loop does: nextFrame, then a paint (which renews the
	/// trains' cells).
	/// </summary>
	static void runTo (MainCanvas c, long t) {
		while (c.m_la [0] < t) {
			c.nextFrame ((int) System.Math.Min (t - c.m_la [0], 1000));
			c.paint (c.m_g);
		}
	}

	/// <summary>
	/// The game screen (state 11, so paint draws the map) on an empty map: track along row 100,
	/// a platform at (100, 100), its station building at (101, 100), a one-car train (255 seats)
	/// placed two cells before the platform, heading +x.
	/// </summary>
	static MainCanvas line () {
		MainCanvas c = Game.canvas ();
		c.initData ();
		c.setFund (1000000);
		c.startGame ();
		c.addRail (0, 10050, 9500, 0, 10050, 10600);
		c.m_swa [4] = 101;
		c.m_swa [5] = 100;
		c.constructStation ();
		c.m_swa [4] = 100;
		c.constructFoBuild ();
		c.buyTrain ();
		Train.setRail (0, 0, 100, 98, c.getVY (0), c.getVX (0));
		return c;
	}

	/// <summary>
	/// The train stops at the platform and, leaving it (takeTrain), takes passengers from the
	/// buildings in rings around the station into its first slot: an office next to it (ring 1)
	/// gives 9..11 (its 75..93 eighths), a tower of homes (type 20) in ring 2 fills the rest of
	/// the 255 seats (each kind rounded down to whole passengers); both out-counts rise.
	/// </summary>
	[Fact]
	public void LeavingTrainBoardsUpToItsSeats () {
		MainCanvas c = line ();
		c.constructBuilding (101, 101, 21);
		c.constructBuilding (103, 100, 20);
		long t;
		for (t = 10000;Train.m_NF [0] != -2 && t < 300000;t += 10000) {
			runTo (c, t);
		}
		Assert.Equal (-2, Train.m_NF [0]);
		Assert.Equal (0, Train.m_aSS [0]);
		Assert.InRange (Train.m_aPaO [0], 9, 11);
		Assert.InRange (Train.m_aPaH [0] + Train.m_aPaO [0], 254, 255);
		Assert.InRange (c.getBuildingOut (101, 101), 76, 94);
		Assert.True (c.getBuildingOut (103, 100) > 0);
	}

	/// <summary>
	/// A platform whose timetable waits in every slot has no departure that day: the train
	/// arriving there waits until its slot comes round again, and the game goes on.
	/// </summary>
	[Fact]
	public void WaitWithoutADepartureHoldsTheTrainADay () {
		MainCanvas c = line ();
		for (int t = 0;t < 144;t++) {
			Form.m_DD [t] = 0;
		}
		System.Threading.Thread run = new System.Threading.Thread (() => runTo (c, c.m_la [0] + 120000));
		run.IsBackground = true;
		run.Start ();
		Assert.True (run.Join (20000));
		Assert.Equal (0, Train.m_NF [0]);
		Assert.InRange (Train.m_SP [0], -86400000, -85600000);
	}

	/// <summary>
	/// A train whose head ran past the end of its rail is pulled back to that end before it
	/// turns, so the head car keeps its length and ends within the rail.
	/// </summary>
	[Fact]
	public void TrainTurningPastItsRailEndStaysOnTheRail () {
		line ();
		int h = Train.m_rs [0];
		Train_rs.advance (Train.m_re [0], Train_rs.m_arp [h * 2] + 1000, 0);
		long car = Train_rs.m_arp [h * 2 + 1] - Train_rs.m_arp [h * 2];
		Train.reverse (0, 0);
		Assert.Equal (Rail.length_um (Train_rs.m_ari [h * 2 + 1] & 0xFFF), Train_rs.m_arp [h * 2 + 1]);
		Assert.Equal (car, Train_rs.m_arp [h * 2 + 1] - Train_rs.m_arp [h * 2]);
	}

	/// <summary>
	/// Crossing midnight clears today's income and expenses and the trains' income of the day,
	/// and keeps the month's.
	/// </summary>
	[Fact]
	public void MidnightClearsTheDay () {
		MainCanvas c = Game.canvas ();
		c.initData ();
		c.setFund (1000000);
		c.buyTrain ();
		c.m_la [0] = 7776000000L + 4 * 86400000L - 60000;
		c.putDT ();
		c.addFund (500);
		c.addFund (-200);
		// The train's income as trainGetOff books it (one fare unit).
		Train.m_IncomeD [0] = 300000;
		Train.m_IncomeM [0] = 300000;
		int[] a = (int[]) c.m_sdwa.Clone ();
		runTo (c, c.m_la [0] + 120000);
		Assert.Equal (0, c.m_sdwa [0]);
		Assert.Equal (0, c.m_sdwa [6]);
		Assert.Equal (a [1], c.m_sdwa [1]);
		Assert.Equal (a [7], c.m_sdwa [7]);
		Assert.Equal (a [2], c.m_sdwa [2]);
		Assert.Equal (0, Train.m_IncomeD [0]);
		Assert.Equal (300000, Train.m_IncomeM [0]);
	}
}
