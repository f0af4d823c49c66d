using System.Drawing;
using Xunit;

/// <summary>
/// Cmd > Function through the canvas: the view cycle, the display toggles, balance, font and pause.
/// </summary>
public class FunctionTests {
	/// <summary>
	/// A new game through the title keys (Start, New game).
	/// </summary>
	static MainCanvas game () {
		MainCanvas c = Game.canvas ();
		Game.key (c, Play.Ok);
		Game.key (c, Play.Ok);
		Assert.Equal (11, c.m_iState);
		return c;
	}

	/// <summary>
	/// Moves the highlight of menu wnd down to row and confirms it.
	/// </summary>
	static void pick (MainCanvas c, int wnd, int row) {
		while (TUWnd2.m_ia2Pos [wnd] != row) {
			Game.key (c, Play.Down);
		}
		Game.key (c, Play.Ok);
	}

	/// <summary>
	/// Cmd > Function > sub (0 Display, 1 Balance, 2 Font, 3 Other) > row.
	/// </summary>
	static void func (MainCanvas c, int sub, int wnd, int row) {
		Game.key (c, Play.Ok);
		pick (c, c.m_iWndCmd, 4);
		pick (c, c.m_iWndCFunc, sub);
		pick (c, wnd, row);
		Assert.Equal (0, c.m_bCmd);
	}

	/// <summary>
	/// A paint that really draws (not skipped for a frame in progress).
	/// </summary>
	static void draw (MainCanvas c) {
		c.paint (c.m_g);
		Assert.Equal (0, c.m_bRepaint);
	}

	[Fact]
	public void ViewCyclesThroughQuarterView3DAnd2D () {
		MainCanvas c = game ();
		Assert.Null (c.m_tug.m_g3);
		func (c, 0, c.m_iWndCFCPut, 4);
		Assert.Equal (1, c.m_sba [5]);
		Graphics3D g3 = c.m_tug.m_g3;
		Assert.NotNull (g3);
		draw (c);
		Assert.Equal (2, g3.m_iView);
		Assert.Equal (1, g3.m_iFrames);
		func (c, 0, c.m_iWndCFCPut, 4);
		Assert.Equal (2, c.m_sba [5]);
		draw (c);
		Assert.Same (g3, c.m_tug.m_g3);
		Assert.Equal (1, g3.m_iView);
		Assert.Equal (2, g3.m_iFrames);
		func (c, 0, c.m_iWndCFCPut, 4);
		Assert.Equal (0, c.m_sba [5]);
		draw (c);
		Assert.Same (g3, c.m_tug.m_g3);
		Assert.Equal (2, g3.m_iFrames);
	}

	[Fact]
	public void DisplayTogglesAndFont () {
		MainCanvas c = game ();
		draw (c);
		Bitmap b = (Bitmap) c.m_g.m_bmp.Clone ();
		func (c, 0, c.m_iWndCFCPut, 0);
		Assert.Equal (1, c.m_sba [11]);
		draw (c);
		Assert.False (same (b, c.m_g.m_bmp));
		func (c, 0, c.m_iWndCFCPut, 0);
		Assert.Equal (0, c.m_sba [11]);
		draw (c);
		Assert.True (same (b, c.m_g.m_bmp));
		func (c, 0, c.m_iWndCFCPut, 1);
		func (c, 0, c.m_iWndCFCPut, 2);
		Assert.Equal (1, c.m_sba [9]);
		Assert.Equal (1, c.m_sba [12]);
		draw (c);
		int f = c.getFontSize ();
		int w = TUWnd.m_iaW [c.m_iWndCmd];
		func (c, 2, c.m_iWndCFCFont, 2);
		Assert.Equal (2, c.m_sba [14]);
		Assert.True (c.getFontSize () < f);
		Assert.True (TUWnd.m_iaW [c.m_iWndCmd] < w);
		draw (c);
		func (c, 2, c.m_iWndCFCFont, 0);
		Assert.Equal (f, c.getFontSize ());
		Assert.Equal (w, TUWnd.m_iaW [c.m_iWndCmd]);
	}

	static bool same (Bitmap a, Bitmap b) {
		for (int y = 0;y < a.Height;y += 2) {
			for (int x = 0;x < a.Width;x += 2) {
				if (a.GetPixel (x, y) != b.GetPixel (x, y)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Each balance row sizes the fund window to its lines, and paint puts it at the bottom.
	/// </summary>
	[Fact]
	public void BalanceSizesTheFundWindow () {
		MainCanvas c = game ();
		int n = c.m_iWndFund;
		int h = TUWnd.m_iaW [n];
		func (c, 1, c.m_iWndCFCBalance, 3);
		Assert.Equal (3, c.m_sba [4]);
		Assert.Equal (3 * h, TUWnd.m_iaW [n]);
		Assert.Equal ("Month in / out", TUW_Text.m_sa [TUWnd.getText (n, 4)].ToString ());
		draw (c);
		Assert.Equal (c.getHeight (), TUWnd.m_iaY [n] + TUWnd.m_iaW [n]);
		func (c, 1, c.m_iWndCFCBalance, 4);
		Assert.Equal (4, c.m_sba [4]);
		Assert.Equal (h, TUWnd.m_iaW [n]);
		Assert.Equal ("Year in / out", TUW_Text.m_sa [TUWnd.getText (n, 0)].ToString ());
		draw (c);
		Assert.Equal (c.getHeight (), TUWnd.m_iaY [n] + TUWnd.m_iaW [n]);
		func (c, 1, c.m_iWndCFCBalance, 0);
		Assert.Equal (0, c.m_sba [4]);
	}

	[Fact]
	public void PauseStopsTheClock () {
		MainCanvas c = game ();
		func (c, 3, c.m_iWndCFCEtc, 0);
		Assert.Equal (1, c.m_sba [2]);
		long t = c.m_la [0];
		Game.key (c, 0);
		Assert.Equal (t, c.m_la [0]);
		func (c, 3, c.m_iWndCFCEtc, 0);
		Assert.Equal (0, c.m_sba [2]);
		Assert.True (c.m_la [0] > t);
	}
}
