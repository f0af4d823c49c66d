using System.Drawing;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Test helpers: a started canvas of 480 x 480 and key presses through its frames.
/// </summary>
internal static class Game {
	public static MainCanvas canvas () {
		System.Array.Clear (MainCanvas.m_sbaKey, 0, 19);
		System.Array.Clear (MainCanvas.m_swaKey, 0, 19);
		MainCanvas.m_b2IME = 0;
		MainCanvas c = new MainCanvas ();
		c.Size = new Size (480, 480);
		c.start ();
		return c;
	}

	/// <summary>
	/// Presses and releases a key: one frame with its bit held, one without.
	/// </summary>
	public static void key (MainCanvas c, int bit) {
		c.m_iKey = bit;
		c.frame (16);
		c.m_iKey = 0;
		c.frame (16);
	}
}
