using Xunit;

/// <summary>
/// Land through the canvas: Cmd > Land > Buy land / Sell land over a region of cells.
/// </summary>
public class LandTests {
	/// <summary>
	/// From the map: Cmd > Land > row r (0 buy, 1 sell), then a region from the cursor's cell to
	/// y, x, confirmed up to the YesNo.
	/// </summary>
	static void region (MainCanvas c, int r, int y, int x) {
		Play.keys (c, Play.Ok);
		Play.menu (c, c.m_iWndCmd, 3);
		Play.menu (c, c.m_iWndCTochi, r);
		Play.keys (c, Play.Ok);
		Play.moveTo (c, y, x);
		Play.keys (c, Play.Ok);
	}

	[Fact]
	public void BuyRegionThenSellPartOfIt () {
		MainCanvas c = Play.newGame ();
		int y = c.m_swa [4], x = c.m_swa [5], i, j;
		// 3 x 3 cells from the cursor's town, with a house of tier 1 in it; the lower two rows sold.
		c.constructBuilding (y + 1, x + 1, 10);
		long cost = 0, value = 0, f = c.m_la [1], a = c.m_la [3];
		for (j = y;j <= y + 2;j++) {
			for (i = x;i <= x + 2;i++) {
				cost += c.getPrice (j, i);
				value += j < y + 2 ? c.getLandValue (j, i) : 0;
			}
		}
		region (c, 0, y + 2, x + 2);
		Assert.EndsWith ("Cost " + cost, Play.row (c.m_iWndCoordinateR, 0));
		Assert.Equal ("Buy for " + cost + "?", Play.row (c.m_iWndMsg, 0));
		Play.keys (c, Play.Ok);
		Assert.Equal (f - cost, c.m_la [1]);
		Assert.Equal (a + cost, c.m_la [3]);
		for (j = y;j <= y + 2;j++) {
			for (i = x;i <= x + 2;i++) {
				Assert.Equal (0, c.getMapTyp (j, i));
			}
		}
		// The same region again has nothing to buy.
		Play.keys (c, Play.Ok);
		Play.moveTo (c, y, x);
		Play.keys (c, Play.Ok);
		Assert.Equal ("Buy for 0?", Play.row (c.m_iWndMsg, 0));
		Play.keys (c, Play.Ok, Play.Esc);
		Assert.Equal (f - cost, c.m_la [1]);
		region (c, 1, y + 1, x + 2);
		Assert.Equal ("Sell for " + value * 95 / 100 + "?", Play.row (c.m_iWndMsg, 0));
		Play.keys (c, Play.Ok);
		Assert.Equal (f - cost + value * 95 / 100, c.m_la [1]);
		Assert.Equal (a + cost - value, c.m_la [3]);
		Assert.Equal (1, c.getMapTyp (y + 1, x + 2));
		Assert.Equal (0, c.getMapTyp (y + 2, x + 2));
	}

	[Fact]
	public void NoAndCancelLeaveTheLand () {
		MainCanvas c = Play.newGame ();
		int y = c.m_swa [4], x = c.m_swa [5], t = c.getMapTyp (y, x);
		long f = c.m_la [1];
		region (c, 0, y + 1, x + 1);
		// No, then a corner cancelled, then the mode left.
		Play.keys (c, Play.Right, Play.Ok);
		Assert.Equal (f, c.m_la [1]);
		Assert.Equal (t, c.getMapTyp (y, x));
		Assert.Equal (-1, c.m_iFY);
		Play.keys (c, Play.Ok, Play.Esc);
		Assert.Equal (-1, c.m_iFY);
		Assert.Equal (12, c.m_iCmdNow);
		Play.keys (c, Play.Esc);
		Assert.Equal (0, c.m_iCmdNow);
	}
}
