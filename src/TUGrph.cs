using System;

/// <summary>
/// The drawing helper the window library and the game draw through: the 2D surface (m_g), the
/// 3D one (m_g3), thick lines and text in a box.
/// </summary>
internal class TUGrph {
	public Graphics m_g;
	public Graphics3D m_g3;
	private DJFont m_font;

	public void setColor (int c) {
		if (m_g != null) {
			m_g.setColor (c);
		}
	}

	public void setFont (DJFont f) {
		m_font = f;
		if (m_g != null) {
			m_g.setFont (f);
		}
	}

	/// <summary>
	/// A line d pixels thick: d one pixel lines side by side, shifted across the line's main
	/// direction.
	/// </summary>
	public void drawLineD (int x1, int y1, int x2, int y2, int d) {
		if (m_g == null) {
			return;
		}
		if (d <= 1) {
			m_g.drawLine (x1, y1, x2, y2);
			return;
		}
		int o = -(d - 1) / 2;
		bool flat = System.Math.Abs (x2 - x1) >= System.Math.Abs (y2 - y1);
		for (int i = 0;i < d;i++) {
			if (flat) {
				m_g.drawLine (x1, y1 + o + i, x2, y2 + o + i);
			} else {
				m_g.drawLine (x1 + o + i, y1, x2 + o + i, y2);
			}
		}
	}

	/// <summary>
	/// The width of a string in half-width characters (a wide character counts 2).
	/// </summary>
	private static int getHalfWidths (J_String s) {
		int n = 0;
		foreach (char c in s.ToString ()) {
			if (c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F)) {
				n += 1;
			} else if (!char.IsLowSurrogate (c)) {
				n += 2;
			}
		}
		return n;
	}

	/// <summary>
	/// The string in a box at x, y of w x h pixels (0xFFFF: fitted to the text, one pixel of
	/// margin on each side), filled with bc &amp; 0xFFFFFF when bc has bit 0x1000000; the text in
	/// colour fc, centred in the box.
	/// </summary>
	public void drawStringBox (J_String s, int x, int y, int w, int h, int fc, int bc) {
		if (m_g == null || s == null) {
			return;
		}
		int fh = 12;
		if (m_font != null) {
			fh = m_font.getHeight ();
		}
		int tw = getHalfWidths (s) * fh / 2;
		if (w == 0xFFFF) {
			w = tw + 2;
		}
		if (h == 0xFFFF) {
			h = fh + 2;
		}
		if ((bc & 0x1000000) != 0) {
			m_g.setColor (bc & 0xFFFFFF);
			m_g.fillRect (x, y, w, h);
		}
		m_g.setColor (fc & 0xFFFFFF);
		m_g.drawString (s, x + (w - tw) / 2, y + (h - fh) / 2);
	}
}
