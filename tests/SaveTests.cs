using System.IO;
using Xunit;

/// <summary>
/// Function > Other > Save, then Title > Start > Continue in a newly started canvas, in a
/// temporary working folder.
/// </summary>
public class SaveTests {
	/// <summary>
	/// From the map: Cmd > Function > Other > row r (0 pause, 2 save).
	/// </summary>
	static void other (MainCanvas c, int r) {
		Play.keys (c, Play.Ok);
		Play.menu (c, c.m_iWndCmd, 4);
		Play.menu (c, c.m_iWndCFunc, 3);
		Play.menu (c, c.m_iWndCFCEtc, r);
	}

	static void inTempFolder (System.Action a) {
		string d = Directory.GetCurrentDirectory ();
		string t = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());
		Directory.CreateDirectory (t);
		Directory.SetCurrentDirectory (t);
		try {
			a ();
		} finally {
			Directory.SetCurrentDirectory (d);
			Directory.Delete (t, true);
		}
	}

	[Fact]
	public void SaveThenContinueGivesBackTheGame () {
		inTempFolder (() => {
			MainCanvas c = Play.newGame ();
			int y = c.m_swa [4] + 4, x = c.m_swa [5];
			Play.line (c, y, x);
			Play.buyAndPlace (c, 0, y, x + 8);
			Station.setName (1, new J_String ("Hill"));
			Play.run (c, 10);
			// Paused before saving, so the loaded game stands still until it is resumed.
			other (c, 0);
			other (c, 2);
			Assert.Equal ("Saved", Play.row (c.m_iWndMsg, 0));
			Assert.True (File.Exists ("save0.dat"));
			sbyte[] map = (sbyte[]) c.m_sbaMapTyp.Clone ();
			long[] la = (long[]) c.m_la.Clone ();
			int[] ry = (int[]) Rail.m_iTY.Clone (), rx = (int[]) Rail.m_iTX.Clone ();
			long[] arp = (long[]) Train_rs.m_arp.Clone ();
			short[] nf = (short[]) Train.m_NF.Clone ();
			MainCanvas d = Game.canvas ();
			Play.keys (d, Play.Ok, Play.Down, Play.Ok);
			Assert.Equal (11, d.m_iState);
			Assert.Equal (map, d.m_sbaMapTyp);
			Assert.Equal (la, d.m_la);
			Assert.Equal (ry, Rail.m_iTY);
			Assert.Equal (rx, Rail.m_iTX);
			Assert.Equal (arp, Train_rs.m_arp);
			Assert.Equal (nf, Train.m_NF);
			Assert.Equal ("Station 1", Station.getName (0).ToString ());
			Assert.Equal ("Hill", Station.getName (1).ToString ());
			other (d, 0);
			Play.run (d, 2);
			Assert.NotEqual (arp, Train_rs.m_arp);
			Assert.True (d.m_la [0] > la [0]);
		});
	}

	[Fact]
	public void ContinueWithoutGoodSaveGoesBackToTheTitleWithMessage () {
		inTempFolder (() => {
			MainCanvas c = Game.canvas ();
			Play.keys (c, Play.Ok, Play.Down, Play.Ok);
			Assert.Equal (2, c.m_iState);
			Assert.Equal ("No saved game", Play.row (c.m_iWndMsg, 0));
			// The message window (black) is on the screen.
			Assert.Equal (0, c.m_g.m_bmp.GetPixel (1, TUWnd.m_iaY [c.m_iWndMsg] + 1).ToArgb () & 0xFFFFFF);
			c.frame (3000);
			File.WriteAllText ("save0.dat", "not a save");
			Play.keys (c, Play.Ok, Play.Ok);
			Assert.Equal (2, c.m_iState);
			Assert.True (c.m_iMsgWait > 0);
		});
	}
}
